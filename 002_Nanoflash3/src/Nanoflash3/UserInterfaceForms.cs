/*
 * Shows progress and questions from the flash process in Windows Forms: progress values go to a
 * progress bar, and questions go to a Yes/No/Cancel message box.
 */
using Lanbenia;
using System.Windows.Forms;

namespace Nanoflash3
{
    class UserInterfaceForms : UserInterface
    {
        private ProgressBar mProgressBar;

        public UserInterfaceForms(ProgressBar progressBar)
        {
            mProgressBar = progressBar;
        }

        public override void ProgressBarChanged(ushort val)
        {
            // When called from another thread, the update is marshalled to the bar's UI thread.
            if (mProgressBar.InvokeRequired)
                mProgressBar.Invoke(new MethodInvoker(delegate { mProgressBar.Value = val; }));
            else
                mProgressBar.Value = val;
        }

        public override void ProgramAsksForUserDecision(string text)
        {
            DialogResult result = MessageBox.Show(text, "NanoFlash3", MessageBoxButtons.YesNoCancel);
            // Only Yes counts as agreement; No and Cancel both pass false.
            if (result == DialogResult.Yes)
                SetUserDecision(true);
            else
                SetUserDecision(false);
        }
    }
}
