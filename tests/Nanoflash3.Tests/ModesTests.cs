/*
 * Opens the window in customer, evnedor and expert modes and checks which tabs and controls each
 * mode shows, then drives the logger, the Timing tab and the settings file through real jobs. Some
 * tests read private state by reflection: Member walks base classes to reach fields of library
 * objects, and ReadFile of Form1 is invoked directly. Each test instance gets its own temporary
 * directory, and Dispose also deletes the settings file written to the working directory.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Windows.Forms;
using Controller;
using Lanbenia;
using Xunit;

namespace Nanoflash3.Tests
{
    /// <summary>The three modes, the logger, timing and settings jobs of the window.</summary>
    public sealed class ModesTests : IDisposable
    {
        readonly string dir = Path.Combine(Path.GetTempPath(), "modes-" + Guid.NewGuid().ToString("N"));

        public ModesTests() { Directory.CreateDirectory(dir); }

        public void Dispose()
        {
            File.Delete("Nanoflash3_Settings");
            Directory.Delete(dir, true);
        }

        /// <summary>
        /// Tab names are read on the UI thread, in the order the tab control holds them.
        /// </summary>
        static string[] Tabs(FormDriver ui)
        {
            return FormDriver.Ui(() => ui.Get<TabControl>("tabControl").TabPages.Cast<TabPage>().Select(p => p.Name).ToArray());
        }

        [Fact]
        public void EachModeGetsItsTabsAndSimulateCustomerTurnsExpertOff()
        {
            // An empty mode string gives the customer view, which shows exactly these five tabs in
            // this order once SPI is chosen.
            using (var customer = new FormDriver(""))
            {
                customer.Check("buttonSpi");
                Assert.Equal(new[] { "tabPageUpload", "tabPageVMM", "tabPageOd", "tabPageRecover", "tabPageTiming" }, Tabs(customer));
            }
            using (var evnedor = new FormDriver("evnedor"))
            {
                Assert.Contains("tabPageOtp", Tabs(evnedor));
                Assert.Contains("tabPageIP", Tabs(evnedor));
                // evnedor mode starts on Ethernet, hides SPI and lists two device names.
                Assert.True(evnedor.Get<RadioButton>("buttonEther").Checked);
                Assert.False(FormDriver.Ui(() => evnedor.Get<RadioButton>("buttonSpi").Visible));
                Assert.DoesNotContain("tabPageKeychange", Tabs(evnedor));
                Assert.Equal(2, FormDriver.Ui(() => evnedor.Get<ComboBox>("comboBoxDeviceName").Items.Count));
            }
            using (var expert = new FormDriver("expert"))
            {
                expert.Check("buttonSpi");
                expert.Check("checkBoxExpert");
                string[] tabs = Tabs(expert);
                foreach (string tab in new[] { "tabPageKeychange", "tabPageMasterkey", "tabPageOtp", "tabPageDebug", "tabPageLogger", "tabPageVersion" })
                    Assert.Contains(tab, tabs);
                // Simulate customer removes the expert tabs and clears the expert field.
                expert.Click("buttonSimulateCustomer");
                Assert.DoesNotContain("tabPageKeychange", Tabs(expert));
                Assert.DoesNotContain("tabPageDebug", Tabs(expert));
                Assert.False(expert.Get<bool>("expert"));
            }
        }

        [Fact]
        public void LoggerLevelsAndLogFiles()
        {
            var device = new Device(null, true) { Out = null };
            using (new EthernetLink(device, IPAddress.Parse("127.0.0.2")))
            using (var ui = new FormDriver("expert"))
            {
                ui.SelectEthernet();
                ui.Check("checkBoxExpert");
                ui.Check("checkBoxDisplay");
                ui.Check("checkBoxLogBL");
                ui.Uncheck("checkBoxLogDB");
                Assert.Contains("Application:  trying to connect", ui.Run("buttonCheckConnection"));
                // Switching from bootloader logging to transmission logging replaces the
                // Application lines with raw transmitted bytes.
                ui.Uncheck("checkBoxLogBL");
                ui.Check("checkBoxLogTR");
                string log = ui.Run("buttonCheckConnection");
                Assert.DoesNotContain("Application:", log);
                Assert.Contains("Transmit 00 08", log);

                // The test never creates the logs folder, so the later read of all.log also
                // requires the program to create that folder.
                string all = Path.Combine(dir, "logs", "all.log"), transmission = Path.Combine(dir, "tr.log");
                ui.Text("textBoxLogfile2", all);
                ui.Text("textBoxLogfile", transmission);
                ui.Check("checkBoxLogDisplay");
                ui.Check("checkBoxLogfile");
                // With display and file logging both on, the same transmission lines land in both
                // files.
                ui.Run("buttonCheckConnection");
                Assert.Contains("Transmit 00 08", File.ReadAllText(all));
                Assert.Contains("Transmit 00 08", File.ReadAllText(transmission));
                // button3 and button5 delete the two log files, and button12, run afterwards,
                // reports File not found.
                ui.Click("button3");
                ui.Click("button5");
                Assert.False(File.Exists(all) || File.Exists(transmission));
                ui.Run("button12");
                Assert.Contains("File not found", ui.Log);
            }
        }

        /// <summary>
        /// GetField does not return private fields declared in a base class, so each type up the
        /// chain is tried in turn; a name found nowhere throws MissingFieldException.
        /// </summary>
        static object Member(object o, string name)
        {
            for (Type t = o.GetType(); t != null; t = t.BaseType)
            {
                FieldInfo f = t.GetField(name, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance);
                if (f != null) return f.GetValue(o);
            }
            throw new MissingFieldException(name);
        }

        [Fact]
        public void TimingValuesReachTheBootloaderAndKeychanger()
        {
            // The Device has no directory, and the SPI link and the keychanger use the same port.
            var device = new Device(null, true) { Out = null };
            using (var spi = new SpiLink(device, "/dev/ttyUSB95"))
            using (var ui = new FormDriver("expert"))
            {
                ui.SelectSpi("/dev/ttyUSB95");
                ui.Text("textBoxBLRXTimeout", "1234");
                ui.Text("textBoxBLTXTimeout", "4321");
                ui.Text("textBox2", "3");
                ui.Text("textBoxThreadsleep", "7");
                ui.Text("textBoxSpiBusyWaitingTime", "99");
                ui.Text("textBoxKCRXTimeout", "555");
                ui.Text("textBox5", "2");
                ui.PickPort("buttonKcPortRefresh", "comboBoxKcPorts", "/dev/ttyUSB95");
                File.WriteAllBytes(Path.Combine(dir, "k.bin"), new byte[16]);
                ui.Text("textBoxKey", Path.Combine(dir, "k.bin"));
                // The keychange is run only so that the values are handed on; its log is not
                // checked, and the key is 16 zero bytes.
                ui.Run("buttonStartKeychange");
                // nano is reached directly and the rest through Member: the super module holds a
                // bootloader and a keychanger, each with its own configuration values.
                object superModule = Member(ui.Get<NanoDll.NanoAPI>("nanoDll").nano, "mSuperModule");
                var bootloader = (ConfigurationValues)Member(Member(superModule, "mBootloader"), "mConfig");
                Assert.Equal("1234", bootloader.GetAsString("Bootloader_Hardware_receiveTimeout"));
                Assert.Equal("4321", bootloader.GetAsString("Bootloader_Hardware_transmitTimeout"));
                Assert.Equal("3", bootloader.GetAsString("Bootloader_maximalSendingAttemptsBootloader"));
                Assert.Equal("7", bootloader.GetAsString("Bootloader_waitingTimeBetweenCmdAndDummy"));
                Assert.Equal("99", bootloader.GetAsString("Bootloader_waitingTimeIfBusy"));
                var keychanger = (ConfigurationValues)Member(Member(superModule, "mKeychanger"), "mConfig");
                Assert.Equal("555", keychanger.GetAsString("Keychanger_Hardware_receiveTimeout"));
                Assert.Equal("2", keychanger.GetAsString("Keychanger_maximalSendingAttemptsKeychanger"));
            }
        }

        [Fact]
        public void SettingsAreSavedOnCloseAndRestoredAtStart()
        {
            // Starts without a settings file, so the file checked below can only come from this
            // form.
            File.Delete("Nanoflash3_Settings");
            var first = new FormDriver("expert");
            // FormDriver turns saving off, so it is turned back on here to make closing this form
            // write the file.
            first.Set("dontSaveSettings", false);
            first.Check("buttonUsb");
            FormDriver.Ui(() => first.Get<ComboBox>("comboBoxCanBitrate").SelectedItem = "250");
            first.Text("textBoxUploadFile", "/tmp/x.fw");
            first.Text("textBoxBLRXTimeout", "777");
            first.Check("radioButtonSecondKey");
            // Dispose closes the form, which writes the settings file.
            first.Dispose();
            Assert.True(File.Exists("Nanoflash3_Settings"));
            // The second form restores the file on start and logs Settings loaded; because
            // FormDriver turns its saving off, it does not write the file again when closed.
            using (var second = new FormDriver("expert"))
            {
                Assert.Contains("Settings loaded", second.Log);
                Assert.True(second.Get<RadioButton>("buttonUsb").Checked);
                Assert.Equal("250", FormDriver.Ui(() => second.Get<ComboBox>("comboBoxCanBitrate").Text));
                Assert.Equal("/tmp/x.fw", FormDriver.Ui(() => second.Get<TextBox>("textBoxUploadFile").Text));
                Assert.Equal("777", FormDriver.Ui(() => second.Get<TextBox>("textBoxBLRXTimeout").Text));
                Assert.True(second.Get<RadioButton>("radioButtonSecondKey").Checked);
            }
        }

        [Fact]
        public void UserSettingsSaveAndRestoreEachControlType()
        {
            // Builds one control of each kind the settings support, saves them all, changes the
            // values and loads them back.
            string file = Path.Combine(dir, "settings");
            var text = new TextBox { Name = "t", Text = "a=b" };
            // The multiline text holds CRLF, an = and a backslash, and all of them must survive
            // saving and loading.
            var lines = new TextBox { Name = "ml", Multiline = true, Text = "one\r\ntwo=2 C:\\new" };
            var check = new CheckBox { Name = "c", Checked = true };
            var combo = new ComboBox { Name = "co" };
            combo.Items.AddRange(new object[] { "125", "500" });
            combo.SelectedIndex = 1; // a combo box is restored to an item of its list
            var radio = new RadioButton { Name = "r", Checked = true };
            var tabs = new TabControl { Name = "tc" };
            tabs.TabPages.Add("one"); tabs.TabPages.Add("two");
            tabs.SelectedIndex = 1;
            var masked = new MaskedTextBox { Name = "m", Text = "127.0.0.2" };
            var list = new ListBox { Name = "l" };
            list.Items.AddRange(new object[] { "x", "y", "z" });
            list.SelectedIndex = 2;
            // A dialog has no Name property, so it is registered under the explicit name dialog.
            var dialog = new OpenFileDialog { InitialDirectory = "/tmp/fw" };
            var panel = new Panel { Name = "p", Visible = false };
            var hidden = new Panel { Visible = false };
            var inner = new Panel { Name = "in" }; // shown, inside a hidden parent
            hidden.Controls.Add(inner);
            var settings = new UserSettings();
            settings.AddParameter(text); settings.AddParameter(check); settings.AddParameter(combo); settings.AddParameter(radio);
            settings.AddParameter(tabs); settings.AddParameter(masked); settings.AddParameter(list); settings.AddParameter(dialog, "dialog");
            settings.AddParameter(panel); settings.AddParameter(lines); settings.AddParameter(inner);
            settings.Save(file);

            // hidden and inner are left untouched, while every other control is moved away from
            // its saved value.
            text.Text = ""; check.Checked = false; combo.SelectedIndex = 0; radio.Checked = false; tabs.SelectedIndex = 0;
            masked.Text = ""; list.SelectedIndex = 0; dialog.InitialDirectory = ""; panel.Visible = true; lines.Text = "";
            settings.Load(file);
            Assert.Equal("a=b", text.Text);
            Assert.True(check.Checked);
            // The combo box comes back on item 500, which is index 1 of its list.
            Assert.Equal("500", combo.Text);
            Assert.True(radio.Checked);
            Assert.Equal(1, tabs.SelectedIndex);
            Assert.Equal("127.0.0.2", masked.Text);
            Assert.Equal(2, list.SelectedIndex);
            Assert.Equal("/tmp/fw", dialog.InitialDirectory);
            Assert.False(panel.Visible);
            Assert.Equal("one\r\ntwo=2 C:\\new", lines.Text);
            // inner reads as hidden while its parent is hidden; once the parent is shown it shows
            // again, so its own shown state was kept through save and load.
            hidden.Visible = true;
            Assert.True(inner.Visible);
        }

        [Fact]
        public void TxtKeyFilesAreReadAsHexPairs()
        {
            using (var ui = new FormDriver("expert"))
            {
                MethodInfo readFile = typeof(Form1).GetMethod("ReadFile", BindingFlags.NonPublic | BindingFlags.Instance);
                string txt = Path.Combine(dir, "key.txt");
                File.WriteAllText(txt, "0A ff\r\n1b-C2");
                // Hex pairs may be split by spaces, line breaks or dashes and may use either
                // letter case.
                Assert.Equal(new byte[] { 0x0A, 0xFF, 0x1B, 0xC2 }, (byte[])readFile.Invoke(ui.Form, new object[] { txt, -1L, 0, true }));
                File.WriteAllText(txt, "0A f");
                // An odd number of digits or a missing file gives null rather than an exception.
                Assert.Null(readFile.Invoke(ui.Form, new object[] { txt, -1L, 0, true }));
                Assert.Null(readFile.Invoke(ui.Form, new object[] { txt + ".missing", -1L, 0, true }));
            }
        }
    }
}
