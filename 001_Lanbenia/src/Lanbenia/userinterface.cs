using System;

namespace Lanbenia
{
    /// <summary>
    /// UserInterfaceHolder holds an instance of the user interface. <br/>
    /// (Can later be replaced by static class.)
    /// </summary>
    internal class UserInterfaceHolder
    {
        /// <summary>
        /// Both fields are static, so every holder shares one user interface and one interrupt
        /// flag. Only the logger belongs to each instance.
        /// </summary>
        private static bool mInterruptThread = false; // set mInterruptThread to true if 'CTRL-C' was pressed
        private static UserInterface mUserInterface;
        private LoggerHolder logger = new LoggerHolder();


        /// <summary>
        /// Attaches a user interface object to the Prog.exe.
        /// </summary>
        /// <param name="userInterface">User interface instance.</param>
        public void AttachUserInterface(UserInterface userInterface)
        {
            mUserInterface = userInterface;
        }

        /// <summary>
        /// Clears a user interface object from console (when ending the program).
        /// </summary>
        public void ClearUserInterface()
        {
            mUserInterface = null;
            // Clearing the flag here keeps a pending interrupt from aborting the next run.
            mInterruptThread = false;
        }


        /// <summary>
        /// Set the value whether to interrupt the programm or not.
        /// <br/>Note: This function is called via Prog object by the attached user interface.
        /// </summary>
        public void InterruptThread(bool value)
        {
            mInterruptThread = value;
        }

        /// <summary>
        /// Gets the value whether to interrupt the programm or not.
        /// </summary>
        public bool IsThreadInterrupted()
        {
            return mInterruptThread;
        }


        /// <summary>
        /// Method to set the progress bar of a user interface.
        /// </summary>
        /// <param name="value">Value, which should be set within the progress bar.</param>
        public void SetProgressBar(UInt16 value)
        {
            if (mUserInterface != null)
            {
                mUserInterface.ProgressBarChanged(value);
            }
        }

        /// <summary>
        /// Ask user for decision (True or False) in a user interface.<br/>
        /// E.g. "Continue (in case of consistency error)? (y/n)"
        /// </summary>
        /// <param name="text">Information for user.</param>
        public bool AskUserForDecision(String text)
        {
            if (mUserInterface != null)
            {
                // The console writer reads the key inside this call, so its decision is already
                // set before the wait loop starts.
                mUserInterface.ProgramAsksForUserDecision(text);

                // Blocks as long as user has no decision for us
                while (!mUserInterface.UserHasDecided)
                {
                    // The wait spins without sleeping until SetUserDecision runs. An interrupt
                    // clears the flag and aborts the question with Interrupted.
                    if (mInterruptThread)
                    {
                        logger.Log("interrupted", Logger.DEBUG);
                        mInterruptThread = false;
                        throw new LanbeniaException("interrupted by user", 
                        LanbeniaException.ExceptionCause.Interrupted);
                    }
                }

                // Set decision of user, reset hasDecided
                mUserInterface.UserHasDecided = false;
                // UserHasDecided was reset first, so the next question waits for a fresh answer.
                return mUserInterface.UserDecision;
            }
            else
            {
                // With no interface attached, the answer is always no.
                return false;
            }
        }
    }

    /// <summary>
    /// Public abstract class pattern for a user interface class, which have to be attached to the Prog object of API.<br/>
    /// Example of an user interface class, which implements this UserInterface class: UserInterfaceConsoleWriter, in
    /// DMC.exe application.
    /// </summary>
    public abstract class UserInterface
    {
        #region Fields

        private bool mUserHasDecided;
        private bool mUserDecision;

        #endregion

        #region Properties

        /// <summary>
        /// Value whether user has already taken a decision.
        /// </summary>
        public bool UserHasDecided { get { return mUserHasDecided; } set { mUserHasDecided = value; } }

        /// <summary>
        /// Decision of the user when he was asked (for example: continue in case of error, Y/n).
        /// </summary>
        public bool UserDecision { get { return mUserDecision; } }
        #endregion

        #region Methods

        /// <summary>
        /// Abstract method which has to be declared for every user interface, which implements this class.<br/>
        /// Method is called from API every time, the progress bar needs to be updated.
        /// </summary>
        /// <param name="value">Progress value, which is always between 0 and 100</param>
        public abstract void ProgressBarChanged(UInt16 value);

        /// <summary>
        /// Abstract method which has to be declared for every user interface, which implements this class.<br/>
        /// Method is called from API every time, when a User decision is needed, for example: Continue in case of error, Y/n
        /// </summary>
        /// <param name="text">Text information for user, which shall be displayed</param>
        public abstract void ProgramAsksForUserDecision(string text);

        /// <summary>
        /// Sets user decision (only called from UserInterface object, which implements this class
        /// </summary>
        /// <param name="value">Decision of the user (for example: Continue in case of an error)</param>
        public void SetUserDecision(bool value)
        {
            // Setting mUserHasDecided is what releases the wait in AskUserForDecision.
            mUserHasDecided = true;
            mUserDecision = value;
        }

        #endregion
    }

    /// <summary>
    /// This class implements the User Interface for the dmconsole (either local or remote). 
    /// It handles all the displaying of the progress and all of the user interaction requests.
    /// </summary>
    public class UserInterfaceConsoleWriter : UserInterface
    {
        /// <summary>
        /// Method to display the progress bar on the console.
        /// </summary>
        /// <param name="value">Value, to be displayed.</param>
        public override void ProgressBarChanged(UInt16 value)
        {
            // "\r" redraws the same line. The line is ended only at exactly 100, so progress that
            // stops below 100 leaves the cursor on it.
            Console.Write("\r" + value.ToString() + "%");

            if (value == 100)
            {
                Console.WriteLine(); // new line to begin next percentage line so it won't begin from the actual position
            }
        }

        /// <summary>
        /// Display a message to and interact with the user.
        /// </summary>
        /// <param name="text">Information of the user displayed.</param>
        public override void ProgramAsksForUserDecision(string text)
        {
            Console.Write(text);
            Console.Write("\r\nY(es) / N(o): ");

            // The key is not echoed. Only y or Y counts as yes; any other key counts as no.
            if (Console.ReadKey(true).KeyChar.ToString().ToLower() == "y")
            {
                SetUserDecision(true);
            }
            else
            {
                SetUserDecision(false);
            }
            Console.Write("\r\n");
        }
    }
}
