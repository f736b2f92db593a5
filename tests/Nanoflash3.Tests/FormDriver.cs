using System;
using System.Diagnostics;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Nanoflash3.Tests
{
    /// <summary>
    /// Drives the program's own window: Form1 in a mode, on one UI thread kept for the whole run,
    /// with clicks and text entries as a user makes them. Settings are never saved by a test.
    /// </summary>
    public sealed class FormDriver : IDisposable
    {
        static readonly Control marshal = StartUiThread();

        static Control StartUiThread()
        {
            Control control = null;
            var ready = new ManualResetEvent(false);
            var thread = new Thread(() =>
            {
                control = new Control();
                control.CreateControl();
                ready.Set();
                Application.Run();
            }) { IsBackground = true };
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            ready.WaitOne();
            return control;
        }

        public static T Ui<T>(Func<T> f) { return (T)marshal.Invoke(f); }
        public static void Ui(Action a) { marshal.Invoke(a); }

        public readonly Form1 Form;

        public FormDriver(string mode = "expert")
        {
            Form = Ui(() =>
            {
                var form = new Form1(mode);
                Field<bool>(form, "dontSaveSettings", true);
                form.Show();
                return form;
            });
        }

        static T Field<T>(Form1 form, string name, object set = null)
        {
            FieldInfo field = typeof(Form1).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance);
            if (set != null) field.SetValue(form, set);
            return (T)field.GetValue(form);
        }

        public T Get<T>(string name) { return Field<T>(Form, name); }
        public void Set(string name, object value) { Field<object>(Form, name, value); }

        public string Log { get { return Ui(() => Get<TextBox>("textBox1").Text); } }

        public void Text(string control, string text) { Ui(() => Get<Control>(control).Text = text); }
        public void Check(string control) { Ui(() => { var b = Get<Control>(control); if (b is RadioButton) ((RadioButton)b).Checked = true; else ((CheckBox)b).Checked = true; }); }
        public void Uncheck(string control) { Ui(() => ((CheckBox)Get<Control>(control)).Checked = false); }
        /// <summary>Brings the button's tab to the front, as a user does, and clicks it; then does what the user does next, before the job can end.</summary>
        public void Click(string button, Action then = null)
        {
            Ui(() =>
            {
                Control b = Get<Button>(button);
                for (Control c = b; c != null; c = c.Parent)
                    if (c is TabPage) ((TabControl)c.Parent).SelectedTab = (TabPage)c;
                ((Button)b).PerformClick();
                if (then != null) then();
            });
        }

        /// <summary>Ethernet on the loopback adapter, with the device's address 127.0.0.2.</summary>
        public void SelectEthernet(string receiveTimeoutMs = "300")
        {
            Check("buttonEther");
            Ui(() =>
            {
                ListBox nics = Get<ListBox>("nicListBox");
                for (int i = 0; i < nics.Items.Count; i++)
                    if (nics.Items[i].ToString().StartsWith("127.0.0.1")) nics.SelectedIndex = i;
            });
            Check("radioButtonDefaultMac");
            Text("ipAddressTextBox2", "127.0.0.2");
            Text("textBoxBLRXTimeout", receiveTimeoutMs);
        }

        /// <summary>SPI via COM: the port picked from the refreshed list, the baud prescaler chosen.</summary>
        public void SelectSpi(string port, string prescaler = "256")
        {
            Check("buttonSpi");
            Click("buttonPortrefresh");
            Ui(() =>
            {
                Get<ComboBox>("comboBoxPorts").SelectedItem = port;
                Get<ComboBox>("comboBoxBaudRate").SelectedItem = prescaler;
            });
            Text("textBoxBLRXTimeout", "300");
        }

        /// <summary>CAN (IXXAT) at a bitrate and node id, with the adapter serial box as given.</summary>
        public void SelectCan(string bitrate, string nodeId, string adapterSerial = "")
        {
            Check("radioButtonCan");
            Text("comboBoxCanBitrate", bitrate);
            Text("textBoxNodeId", nodeId);
            Text("textBoxIxxatSerial", adapterSerial);
            Text("textBoxBLRXTimeout", "300");
        }

        /// <summary>USB: the drive letter typed into the drive box.</summary>
        public void SelectUsb(string letter)
        {
            Check("buttonUsb");
            Text("driveTextbox", letter);
        }

        /// <summary>Picks a port from a refreshed port list (the keychanger's boxes).</summary>
        public void PickPort(string refreshButton, string combo, string port)
        {
            Click(refreshButton);
            Ui(() => Get<ComboBox>(combo).SelectedItem = port);
        }

        /// <summary>Clicks a start button and waits until the worker is done; returns the log it wrote.</summary>
        public string Run(string button, int timeoutMs = 60000, Action then = null)
        {
            Ui(() => Get<TextBox>("textBox1").Text = "");
            Click(button, then);
            var watch = Stopwatch.StartNew();
            while (Ui(() => Get<System.ComponentModel.BackgroundWorker>("backgroundWorker1").IsBusy))
            {
                if (watch.ElapsedMilliseconds > timeoutMs) throw new TimeoutException(button + ": " + Log);
                Thread.Sleep(50);
            }
            Thread.Sleep(100); // RunWorkerCompleted is posted to the UI thread
            return Log;
        }

        /// <summary>Stops a job still running, as the Stop buttons do, and closes the window.</summary>
        public void Dispose()
        {
            var watch = Stopwatch.StartNew();
            while (Ui(() => Get<System.ComponentModel.BackgroundWorker>("backgroundWorker1").IsBusy) && watch.ElapsedMilliseconds < 10000)
            {
                Ui(() => Get<NanoDll.NanoAPI>("nanoDll").StopWork());
                Thread.Sleep(100);
            }
            Ui(() => Form.Close());
        }
    }
}
