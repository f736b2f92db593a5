/*
 * Carries one yes/no answer from a prompting side to a polling side: setting UserDecision marks a
 * decision as made, and reading it clears that mark, so UserHasDecided turns true once per answer.
 */
namespace NanoDll
{
    public abstract class AUserInterfaceListener
    {
        // attributes
        bool userDecision;
        bool userHasDecided;

        // methods
        public abstract void ProgressBarChanged(ushort val);
        public abstract void ProgramAsksForUserPermission(string text);

        public bool UserDecision
        {
            get 
            {
                userHasDecided = false;
                return userDecision;
            }
            set
            {
                userHasDecided = true;
                userDecision = value;
            }
        }

        public bool UserHasDecided
        {
            get
            {
                return userHasDecided;
            }
        }
    }
}
