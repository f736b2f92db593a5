/*
 * Appends each log line to a Windows Forms text box, and asks the base logger for log levels but
 * no timestamps.
 */
using Lanbenia;
using System.Windows.Forms;

namespace Nanoflash3
{
    class LoggerTextbox : Logger
    {
        // attributes
        private TextBox mTextBox;


        // constructors
        public LoggerTextbox(TextBox textBox, ushort filter)
            : base(filter, true, false)
        {
            mTextBox = textBox;
        }


        // methods
        public override void Log(string txt)
        {
            // When called from a worker thread, Invoke runs the append on the box's UI thread.
            if (mTextBox.InvokeRequired)
                mTextBox.Invoke(new MethodInvoker(delegate { mTextBox.Text += txt + "\r\n"; }));
            else
                mTextBox.Text += txt + "\r\n";
        }
    }
}
