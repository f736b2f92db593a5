/*
 * Windows Forms front end whose start-up picks one of three modes from a string, fills the
 * network-adapter, serial-port and USB-drive lists, and optionally loads two semicolon-separated
 * CSV tables into combo boxes and lookup hashtables. Init then registers a mode-specific set of
 * controls with UserSettings, restores them with LoadSettings, and copies the restored values into
 * plain fields such as mac, blcom, baud and nic. Tab pages are rebuilt by ArrangeTabs from the
 * current connection radio buttons, the mode flags and checkBoxExpert. The SPI, USB and Ethernet
 * radio handlers switch the visible settings panel, set blConnectionType, and call ArrangeTabs
 * again so the tabs follow the chosen connection.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Threading;
using System.Windows.Forms;

namespace Nanoflash3
{
    public partial class Form1 : Form
    {
        /// <summary>
        /// The mode must match "expert" or "evnedor" exactly; any other value, including the empty
        /// default, leaves both flags false. The flags are set before InitializeComponent and Init
        /// because Init reads them to decide what to show and what to persist.
        /// </summary>
        public Form1(string mode = "")
        {
            expert = mode == "expert";
            evnedor = mode == "evnedor";
            InitializeComponent();
            Init();
            Text = getVersionString();
        }
        /// <summary>
        /// Returns the file transposed into columns: csv[i] collects field i of every line. Each
        /// line first appends line.Length new lists, and the fields then go to csv[0] to
        /// csv[line.Length - 1]. For example, two lines of 4 fields give 8 lists, where csv[0..3]
        /// hold 2 entries each and csv[4..7] stay empty. A line with fewer fields adds nothing to
        /// the higher columns, so the same index no longer refers to the same row across columns.
        /// </summary>
        private List<List<String>> CsvRead(String file, char seperator)
        {
            try
            {
                // File.OpenRead throws if the file is missing or unreadable, and the catch below
                // passes the exception on. Init catches it and writes its message to textBox1.
                using (StreamReader sr = new StreamReader(File.OpenRead(file)))
                {
                    List<List<String>> csv = new List<List<string>>();
                    while (!sr.EndOfStream)
                    {
                        String primString = sr.ReadLine();
                        // A plain Split, so the separator inside quotes still splits the field,
                        // and quotes are kept as part of the text.
                        String[] line = primString.Split(seperator);
                        for (int i = 0; i < line.Length; i++)
                            csv.Add(new List<string>());
                        for (int i = 0; i < line.Length; i++)
                            csv[i].Add(line[i]);
                    }
                    return csv;
                }
            }
            catch (Exception e)
            {
                throw e;
            }
        }
        /// <summary>
        /// Builds a lookup from parallel columns: row i maps the display text to value[i]. With
        /// key2 given, a row with key "Motor" and key2 "A1" gets the key "Motor (A1)". If key[i] is
        /// empty the key is key2[i] alone. This is the same text FillComboBox puts in the combo
        /// box, so a selected item's text can be looked up here. Unlike FillComboBox, every row is
        /// used, including row 0.
        /// </summary>
        private Hashtable createHashFromCsvData(List<String> key, List<String> key2, List<String> value)
        {
            Hashtable ht = new Hashtable();
            try
            {
                for (int i = 0; i < key.Count; i++)
                {
                    String newKey = null;
                    if(key[i] != "")
                        newKey = key[i];
                    // key2 and value are indexed with key's row numbers, so a shorter column
                    // throws ArgumentOutOfRangeException.
                    if (key2 != null)
                    {
                        if(newKey != null)
                            newKey = newKey + " (" + key2[i] + ")";
                        else
                            newKey = key2[i];
                    }
                    // Hashtable.Add throws on a null key, which happens when key[i] is empty and
                    // key2 is null. It also throws on a duplicate key. Either exception ends the
                    // whole build and is passed on.
                    ht.Add(newKey, value[i]);
                }
                return ht;
            }
            catch (Exception e)
            {
                throw e;
            }
        }
        /// <summary>
        /// Adds one item per row, using the combined "key (key2)" text described above. When
        /// dataContainsHeadline is true, row 0 is skipped as a heading. When values[i] is empty and
        /// values2 is null, newItem stays null when it is added.
        /// </summary>
        private void FillComboBox(ref ComboBox comboBox, List<String> values, List<String> values2, Boolean dataContainsHeadline)
        {
            for(int i = dataContainsHeadline ? 1 : 0; i < values.Count; i++)
            {
                String newItem = null;
                if(values[i] != "")
                    newItem = values[i];
                if(values2 != null)
                {
                    if(newItem != null)
                        newItem = newItem + " (" + values2[i] + ")";
                    else
                        newItem = values2[i];
                }
                comboBox.Items.Add(newItem);
            }
        }
        /// <summary>
        /// Used as the MAC whenever radioButtonDefaultMac is checked when Init runs.
        /// </summary>
        private const string defaultMac = "44-AA-E8-00-00-00";
        /// <summary>
        /// Parallel to nicListBox: entry n holds the IPv4 interface index of list item n. With only
        /// 64 slots, a 65th address found by InitNic would throw IndexOutOfRangeException.
        /// </summary>
        private int[] m_IdxList = new int[64];
        /// <summary>
        /// Set to "SPI", "FAT" or "ETHERNET" by the connection radio handlers; stays "SPI" until
        /// one of them runs.
        /// </summary>
        private string blConnectionType = "SPI";
        /// <summary>
        /// Mode flags from the constructor. Init clears expert when evnedor is set.
        /// </summary>
        private bool expert = false;
        private bool evnedor = false;
        private string version = "";
        /// <summary>
        /// Interface index of the selected adapter as text, taken from m_IdxList in Init. Stays
        /// null when no adapter is listed.
        /// </summary>
        private string nic;
        private string mac;
        private string blcom;
        private string kccom;
        /// <summary>
        /// 0 for the first key option, 1 for the second, 2 otherwise; set in Init.
        /// </summary>
        private int subCmd;
        private int baud;
        private bool dontSaveSettings = false;
        private Hashtable backgroundWorkerArguments = new Hashtable();
        private string backgroundWorkerResult;
        private string backgroundWorkerAnswerStr = "";
        private List<byte> backgroundWorkerAnswer;
        /// <summary>
        /// Replaced by a fresh instance in Init before any parameters are registered.
        /// </summary>
        private UserSettings settings = new UserSettings();
        private NanoDll.NanoAPI nanoDll;
        private Lanbenia.LanbeniaException exception;
        /// <summary>
        /// Keyed by combo-box text and filled from the CSV files only in expert or evnedor mode;
        /// otherwise they stay empty.
        /// </summary>
        Hashtable deviceIds = new Hashtable();
        Hashtable hardwareIds = new Hashtable();

        private IContainer components;
        private TabControl tabControl;
        private TabPage tabPageUpload;
        private TabPage tabPageOtp;
        private TabPage tabPageKeychange;
        private TabPage tabPageDebug;
        private RadioButton buttonSpi;
        private RadioButton buttonUsb;
        private Panel panelUsb;
        private Panel panelSpi;
        private Panel panelEther;
        private Label label5;
        private Button buttonOpenFileDialog;
        private TextBox textBoxUploadFile;
        private OpenFileDialog openFileDialogUploadFile;
        private Button buttonStartUpload;
        private Button buttonStartKeychange;
        private Label label12;
        private MaskedTextBox macTextBox;
        private ListBox nicListBox;
        private Label label4;
        private Button buttonPortrefresh;
        private Label label13;
        private ComboBox comboBoxPorts;
        private ComboBox comboBoxBaudRate;
        private Label label14;
        private GroupBox groupBox1;
        private Button button9;
        private Label label1;
        private ComboBox driveTextbox;
        private TextBox textBox1;
        private Button buttonCheckConnection;
        private Button buttonKcPortRefresh;
        private ComboBox comboBoxKcPorts;
        private Label label15;
        private OpenFileDialog openFileDialogKeyFile;
        private Button button4;
        private MaskedTextBox textBoxNewMac;
        private Button buttonStartOtp;
        private ComboBox comboBoxVersion;
        private Label label6;
        private CheckBox checkBoxPresskey;
        private TextBox textBoxNewSerial;
        private RadioButton radioButtonBothKeys;
        private RadioButton radioButtonSecondKey;
        private RadioButton radioButtonFirstKey;
        private Label label2;
        private Button button2;
        private TextBox textBoxKey;
        private RadioButton radioButtonManualMac;
        private RadioButton radioButtonDefaultMac;
        private ProgressBar progressBar1;
        private PictureBox pictureBox1;
        private Label label3;
        private Button buttonStopKeychange;
        private Button buttonStopUpload;
        private Button button5;
        private TextBox textBoxLogfile;
        private CheckBox checkBoxLogfile;
        private Button button6;
        private Button buttonReboot;
        private Button buttonContinue;
        private CheckBox checkBoxExpert;
        private TabPage tabPageTiming;
        private TextBox textBoxThreadsleep;
        private Label label10;
        private Label label16;
        private TextBox textBoxBLTXTimeout;
        private Label label17;
        private TextBox textBoxBLRXTimeout;
        private Label label11;
        private TextBox textBoxKCTXTimeout;
        private Label label9;
        private TextBox textBoxKCRXTimeout;
        private TextBox textBox2;
        private Label label18;
        private TabPage tabPageSendAny;
        private Label label20;
        private Button button7;
        private TextBox textBoxSendAnyToKC;
        private OpenFileDialog openFileDialogAnyKC;
        private Button buttonStopAnyKC;
        private Button button8;
        private Button button11;
        private TextBox textBoxSpiBusyWaitingTime;
        private Label label21;
        private TabPage tabPageLogger;
        private CheckBox checkBoxLogBL;
        private CheckBox checkBoxLogTR;
        private CheckBox checkBoxLogHW;
        private CheckBox checkBoxLogLY;
        private CheckBox checkBoxLogST;
        private Button buttonStopOtp;
        private Button buttonCheckStop;
        private BackgroundWorker backgroundWorker1;
        private CheckBox checkBoxLogDB;
        private CheckBox checkBoxLogDBErr;
        private TabPage tabPageMasterkey;
        private ComboBox comboBoxIndex;
        private Label label25;
        private Button buttonMasterStart;
        private CheckBox checkBox2;
        private System.Windows.Forms.Timer timer1;
        private Label label26;
        private TabPage tabPageIP;
        private Label label28;
        private MaskedTextBox maskedTextBox1;
        private Label label27;
        private MaskedTextBox ipAddressTextBox;
        private Button buttonAssignIP;
        private Button buttonStopIP;
        private TextBox textBox5;
        private Label label29;
        private Button buttonContinueAndStartNanoIP;
        private RadioButton buttonEther;
        private MaskedTextBox maskedTextBoxDefaultMac;
        private RadioButton radioButtonCan;
        private Panel panelCan;
        private TextBox textBoxNodeId;
        private Label label30;
        private ComboBox comboBoxCanBitrate;
        private Label label31;
        private RadioButton radioButtonHWVersion;
        private RadioButton radioButtonDeviceName;
        private RadioButton radioButtonSerial;
        private RadioButton radioButtonMac;
        private ComboBox comboBoxHardwareVersion;
        private ComboBox comboBoxDeviceName;
        private CheckBox checkBoxLogCan;
        private TextBox textBoxHwId;
        private TextBox textBoxDeviceId;
        private TextBox textBoxLogfile2;
        private Button button3;
        private Button button12;
        private CheckBox checkBoxLogDisplay;
        private CheckBox checkBoxDisplay;
        private TabPage tabPageCan;
        private RadioButton radioButtonNewNodeId;
        private RadioButton radioButtonNewBitrate;
        private Button buttonStopCan;
        private Button buttonStartCan;
        private TextBox textBoxNewNodeId;
        private ComboBox comboBoxNewBitrate;
        private TabPage tabPageVMM;
        private Button buttonStopVmmUpload;
        private Button buttonStartVmmUpload;
        private Label label7;
        private Button button14;
        private TextBox textBoxVmm;
        private OpenFileDialog openFileDialogVmm;
        private CheckBox checkBoxInterceptor;
        private Button buttonGrabBootup;
        private Button buttonEraseVmm;
        private Button buttonReset;
        private Button buttonSimulateCustomer;
        private RadioButton radioButtonFirstTry;
        private RadioButton radioButtonThirdTry;
        private RadioButton radioButtonSecondTry;
        private Panel panel1;
        private CheckBox checkBoxShowErrorStack;
        private TabPage tabPageVersion;
        private Label label34;
        private TextBox textBoxTcVersion;
        private Label label33;
        private TextBox textBoxBlVersion;
        private Label label32;
        private TextBox textBoxHwVersion;
        private Button buttonStopVersion;
        private Button buttonStartVersion;
        private Label label35;
        private TextBox textBoxProductId;
        private Label labelVersion;
        private Button button10;
        private ComboBox comboBoxKcPort2;
        private Label label23;
        private Button buttonMasterStop;
        private Label label24;
        private TabPage tabPageOd;
        private Button button15;
        private Button button1;
        private Button button17;
        private Label label36;
        private TextBox textBoxValue;
        private Label label22;
        private Label label19;
        private TextBox textBoxSubindex;
        private TextBox textBoxIndex;
        private Button button13;
        private Label label37;
        private TextBox textBoxReadout;
        private Button buttonStartVmm;
        private Button buttonStopVmm;
        private Label label38;
        private MaskedTextBox ipAddressTextBox2;
        private TabPage tabPageRecover;
        private Button buttonRecoverStop;
        private Button buttonRecoverStart;
        private Label label40;
        private Label label41;
        private TextBox textBoxTXBL;
        private Label label42;
        private TextBox textBoxRXBL;
        private CheckBox checkBoxBootupDetection;
        private Label label39;
        private Label label43;
        private MaskedTextBox textBoxGatewayIp;
        private Label label45;
        private TextBox textBoxIxxatSerial;
        private Label label44;

        private void Init()
        {
            // Used as the version text when the query below fails, so the label reads
            // "NanoFieldbusAPI Version  may be incompatible".
            String fieldbusApiVersion = " may be incompatible";
            try
            {
                // A throwaway API instance is created only to read its version. Any failure gives
                // a warning box, and start-up continues.
                fieldbusApiVersion = new NanoDll.NanoAPI().nano.GetVersion(true);
            }
            catch (Exception)
            {
                MessageBox.Show("NanoFieldbusAPI version may be incompatible!", "NanoFlash 3", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
            if (expert)
            {
                labelVersion.Text = "NanoFieldbusAPI Version " + fieldbusApiVersion;
                labelVersion.Visible = true;
            }
            // The adapter, port and drive lists are filled before the default indexes and before
            // LoadSettings further down, so those selections have items to refer to.
            InitNic();
            InitSpi();
            InitUsb();
            InitKcPorts();
            
            // Fixed default selections that LoadSettings may later replace. They need the designer
            // lists to hold at least 2, 8, 1 and 8 items; otherwise setting SelectedIndex throws
            // ArgumentOutOfRangeException.
            comboBoxVersion.SelectedIndex = 1;
            comboBoxBaudRate.SelectedIndex = 7;
            comboBoxIndex.SelectedIndex = 0;
            comboBoxCanBitrate.SelectedIndex = 7;

            // In evnedor mode the timing fields and the serial-number option are hidden. Clearing
            // expert here makes the expert-only steps below behave as in normal mode.
            if (evnedor)
            {
                expert = false;
                textBoxThreadsleep.Visible = false;
                textBoxSpiBusyWaitingTime.Visible = false;
                label21.Visible = false;
                label10.Visible = false;
                radioButtonSerial.Visible = false;
                textBoxNewSerial.Visible = false;
            }

            // The KC timeout fields are only visible in expert mode. Init still registers them for
            // saving in every mode.
            if(!expert)
            {
                label9.Visible = false;
                label11.Visible = false;
                textBoxKCRXTimeout.Visible = false;
                textBoxKCTXTimeout.Visible = false;
            }

            // Only expert and evnedor modes load the tables. The file names are relative, so they
            // are looked up in the process's current directory. Device rows use column 0 for the
            // name, 3 for the suffix and 2 for the value; hardware rows use column 0 and 1. Any
            // failure is logged to textBox1 and Init carries on. A failure after the combo boxes
            // are filled leaves them filled while the hashtables stay as they were.
            if (expert || evnedor)
            {
                try
                {
                    List<List<String>> deviceIdData = CsvRead("DeviceIds.csv", ';');
                    List<List<String>> hardwareIdData = CsvRead("HardwareIds.csv", ';');
                    
                    // The device table's first row is treated as a heading in the combo box but
                    // still goes into deviceIds. The hardware table has no heading in either
                    // place.
                    FillComboBox(ref comboBoxDeviceName, deviceIdData[0], deviceIdData[3], true);
                    FillComboBox(ref comboBoxHardwareVersion, hardwareIdData[0], null, false);

                    deviceIds = createHashFromCsvData(deviceIdData[0], deviceIdData[3], deviceIdData[2]);
                    hardwareIds = createHashFromCsvData(hardwareIdData[0], null, hardwareIdData[1]);
                }
                catch (Exception e)
                {
                    textBox1.Text += e.Message + "\r\n";
                }
            }
            // Each branch lists the controls whose values UserSettings saves and restores in that
            // mode. File dialogs are passed their field name as the second argument; other
            // controls get an empty string.
            settings = new UserSettings();

            if (evnedor)
            {
                // The default branch's 28 controls plus the eight new-MAC, new-serial, device-name
                // and hardware-version controls.
                settings.AddParameter(textBoxUploadFile, "");
                settings.AddParameter(comboBoxPorts, "");
                settings.AddParameter(driveTextbox, "");
                settings.AddParameter(nicListBox, "");
                settings.AddParameter(macTextBox, "");
                settings.AddParameter(comboBoxBaudRate, "");
                settings.AddParameter(radioButtonDefaultMac, "");
                settings.AddParameter(radioButtonManualMac, "");
                settings.AddParameter(tabControl, "");
                settings.AddParameter(buttonSpi, "");
                settings.AddParameter(buttonEther, "");
                settings.AddParameter(buttonUsb, "");
                settings.AddParameter(radioButtonCan, "");
                settings.AddParameter(ipAddressTextBox, "");
                settings.AddParameter(ipAddressTextBox2, "");
                settings.AddParameter(maskedTextBox1, "");
                settings.AddParameter(textBoxGatewayIp, "");
                settings.AddParameter(textBoxKCRXTimeout, "");
                settings.AddParameter(textBoxKCTXTimeout, "");
                settings.AddParameter(textBoxBLRXTimeout, "");
                settings.AddParameter(textBoxBLTXTimeout, "");
                settings.AddParameter(textBoxThreadsleep, "");
                settings.AddParameter(textBoxSpiBusyWaitingTime, "");
                settings.AddParameter(comboBoxCanBitrate, "");
                settings.AddParameter(textBoxNodeId, "");
                settings.AddParameter(openFileDialogUploadFile, "openFileDialogUploadFile");
                settings.AddParameter(textBoxVmm, "");
                settings.AddParameter(openFileDialogVmm, "openFileDialogVmm");
                settings.AddParameter(textBoxNewMac, "");
                settings.AddParameter(textBoxNewSerial, "");
                settings.AddParameter(radioButtonDeviceName, "");
                settings.AddParameter(radioButtonHWVersion, "");
                settings.AddParameter(radioButtonMac, "");
                settings.AddParameter(radioButtonSerial, "");
                settings.AddParameter(comboBoxHardwareVersion, "");
                settings.AddParameter(comboBoxDeviceName, "");

            }
            else if (expert)
            {
                // The largest set. It also persists the key file, key-choice, logging, debug and
                // send-any controls that the other modes never restore.
                settings.AddParameter(checkBox2, "");
                settings.AddParameter(textBoxUploadFile, "");
                settings.AddParameter(textBoxKey, "");
                settings.AddParameter(comboBoxKcPorts, "");
                settings.AddParameter(comboBoxPorts, "");
                settings.AddParameter(driveTextbox, "");
                settings.AddParameter(nicListBox, "");
                settings.AddParameter(macTextBox, "");
                settings.AddParameter(radioButtonFirstKey, "");
                settings.AddParameter(radioButtonSecondKey, "");
                settings.AddParameter(radioButtonBothKeys, "");
                settings.AddParameter(textBoxNewMac, "");
                settings.AddParameter(textBoxNewSerial, "");
                settings.AddParameter(checkBoxPresskey, "");
                settings.AddParameter(checkBoxLogfile, "");
                settings.AddParameter(textBoxLogfile, "");
                settings.AddParameter(comboBoxVersion, "");
                settings.AddParameter(comboBoxBaudRate, "");
                settings.AddParameter(radioButtonDefaultMac, "");
                settings.AddParameter(radioButtonManualMac, "");
                settings.AddParameter(tabControl, "");
                settings.AddParameter(buttonSpi, "");
                settings.AddParameter(buttonEther, "");
                settings.AddParameter(buttonUsb, "");
                settings.AddParameter(radioButtonCan, "");
                settings.AddParameter(ipAddressTextBox, "");
                settings.AddParameter(ipAddressTextBox2, "");
                settings.AddParameter(maskedTextBox1, "");
                settings.AddParameter(textBoxGatewayIp, "");
                settings.AddParameter(textBox5, "");
                settings.AddParameter(textBox2, "");
                settings.AddParameter(checkBoxExpert, "");
                settings.AddParameter(textBoxKCRXTimeout, "");
                settings.AddParameter(textBoxKCTXTimeout, "");
                settings.AddParameter(textBoxBLRXTimeout, "");
                settings.AddParameter(textBoxBLTXTimeout, "");
                settings.AddParameter(textBoxThreadsleep, "");
                settings.AddParameter(textBoxSpiBusyWaitingTime, "");
                settings.AddParameter(checkBoxLogBL, "");
                settings.AddParameter(checkBoxLogST, "");
                settings.AddParameter(checkBoxLogLY, "");
                settings.AddParameter(checkBoxLogHW, "");
                settings.AddParameter(checkBoxLogTR, "");
                settings.AddParameter(checkBoxLogDB, "");
                settings.AddParameter(textBoxSendAnyToKC, "");
                settings.AddParameter(checkBoxLogDBErr, "");
                settings.AddParameter(comboBoxCanBitrate, "");
                settings.AddParameter(textBoxNodeId, "");
                settings.AddParameter(openFileDialogAnyKC, "openFileDialogAnyKC");
                settings.AddParameter(openFileDialogKeyFile, "openFileDialogKeyFile");
                settings.AddParameter(openFileDialogUploadFile, "openFileDialogUploadFile");
                settings.AddParameter(checkBoxLogCan, "");
                settings.AddParameter(radioButtonDeviceName, "");
                settings.AddParameter(radioButtonHWVersion, "");
                settings.AddParameter(radioButtonMac, "");
                settings.AddParameter(radioButtonSerial, "");
                settings.AddParameter(comboBoxHardwareVersion, "");
                settings.AddParameter(comboBoxDeviceName, "");
                settings.AddParameter(checkBoxDisplay, "");
                settings.AddParameter(checkBoxLogDisplay, "");
                settings.AddParameter(textBoxLogfile2, "");
                settings.AddParameter(textBoxVmm, "");
                settings.AddParameter(openFileDialogVmm, "openFileDialogVmm");
            }
            else
            {
                settings.AddParameter(textBoxUploadFile, "");
                settings.AddParameter(comboBoxPorts, "");
                settings.AddParameter(driveTextbox, "");
                settings.AddParameter(nicListBox, "");
                settings.AddParameter(macTextBox, "");
                settings.AddParameter(comboBoxBaudRate, "");
                settings.AddParameter(radioButtonDefaultMac, "");
                settings.AddParameter(radioButtonManualMac, "");
                settings.AddParameter(tabControl, "");
                settings.AddParameter(buttonSpi, "");
                settings.AddParameter(buttonEther, "");
                settings.AddParameter(buttonUsb, "");
                settings.AddParameter(radioButtonCan, "");
                settings.AddParameter(ipAddressTextBox, "");
                settings.AddParameter(ipAddressTextBox2, "");
                settings.AddParameter(maskedTextBox1, "");
                settings.AddParameter(textBoxGatewayIp, "");
                settings.AddParameter(textBoxKCRXTimeout, "");
                settings.AddParameter(textBoxKCTXTimeout, "");
                settings.AddParameter(textBoxBLRXTimeout, "");
                settings.AddParameter(textBoxBLTXTimeout, "");
                settings.AddParameter(textBoxThreadsleep, "");
                settings.AddParameter(textBoxSpiBusyWaitingTime, "");
                settings.AddParameter(comboBoxCanBitrate, "");
                settings.AddParameter(textBoxNodeId, "");
                settings.AddParameter(openFileDialogUploadFile, "openFileDialogUploadFile");
                settings.AddParameter(textBoxVmm, "");
                settings.AddParameter(openFileDialogVmm, "openFileDialogVmm");
            }

            // Called before LoadSettings, and only when InitNic listed at least one adapter
            // address; otherwise the selection is -1.
            if (nicListBox.SelectedIndex >= 0)
            {
                SetCurrentIpAddressFromCurrentNic();
            }
            try
            {
                // If loading fails, the controls keep the defaults set above and the error goes to
                // textBox1.
                LoadSettings();
            }
            catch (Exception e)
            {
                textBox1.Text += "Settings could not be loaded!" + e.Message + "\r\n";
            }
            // Read after LoadSettings, so a restored selection is the one used. For example, if
            // item 2 is selected and m_IdxList[2] is 12, nic becomes "12".
            if (nicListBox.SelectedIndex >= 0)
            {
                nic = m_IdxList[nicListBox.SelectedIndex].ToString();
            }
            // The fields below are snapshots of the controls as they stand after the settings are
            // restored.
            mac = radioButtonDefaultMac.Checked ? defaultMac : macTextBox.Text;
            macTextBox.Enabled = radioButtonManualMac.Checked;
            blcom = comboBoxPorts.Text;
            // Neither key option checked counts the same as the third option: 2.
            subCmd = radioButtonFirstKey.Checked ? 0 : radioButtonSecondKey.Checked ? 1 : 2;
            version = comboBoxVersion.Text;
            // This call is outside any try block. Baud-rate text that is not an integer, such as
            // an empty string, throws FormatException out of Init and the constructor.
            baud = Convert.ToInt32(comboBoxBaudRate.Text);

            // These two values are written after LoadSettings, so saved values for the subnet mask
            // and gateway are replaced at every start.
            maskedTextBox1.Text = "255.255.255.0";
            textBoxGatewayIp.Text = "127.0.0.1";

            // Runs after the settings are restored, so the restored connection radio buttons and
            // checkBoxExpert decide which tabs appear.
            ArrangeTabs();

            // Outside expert mode the checkbox is hidden. ArrangeTabs still reads its Checked
            // state.
            if (!expert)
            {
                checkBoxExpert.Visible = false;
            }

            // Ethernet is selected and all four connection radio buttons are hidden, so evnedor
            // users cannot pick another connection.
            if (evnedor)
            {
                buttonEther.Checked = true;
                radioButtonCan.Visible = false;
                buttonSpi.Visible = false;
                buttonEther.Visible = false;
                buttonUsb.Visible = false;
            }
        }
        /// <summary>
        /// Removes all 14 pages and adds the needed ones back in a fixed order. Repeated calls
        /// therefore never duplicate a page, and the order never depends on the previous layout.
        /// Removing a page that is not shown has no effect. Example: expert mode, Ethernet,
        /// checkBoxExpert unchecked gives Upload, VMM, IP, Keychange, Masterkey, Otp, Od, Recover,
        /// Timing.
        /// </summary>
        private void ArrangeTabs()
        {
            tabControl.TabPages.Remove(tabPageOtp);
            tabControl.TabPages.Remove(tabPageKeychange);
            tabControl.TabPages.Remove(tabPageUpload);
            tabControl.TabPages.Remove(tabPageMasterkey);
            tabControl.TabPages.Remove(tabPageIP);
            tabControl.TabPages.Remove(tabPageDebug);
            tabControl.TabPages.Remove(tabPageTiming);
            tabControl.TabPages.Remove(tabPageLogger);
            tabControl.TabPages.Remove(tabPageSendAny);
            tabControl.TabPages.Remove(tabPageCan);
            tabControl.TabPages.Remove(tabPageVMM);
            tabControl.TabPages.Remove(tabPageVersion);
            tabControl.TabPages.Remove(tabPageOd);
            tabControl.TabPages.Remove(tabPageRecover);

            tabControl.TabPages.Add(tabPageUpload);
            tabControl.TabPages.Add(tabPageVMM);

            if (radioButtonCan.Checked)
                tabControl.TabPages.Add(tabPageCan);

            if (buttonEther.Checked) tabControl.TabPages.Add(tabPageIP);

            // evnedor gets only the Otp page. Expert also gets the key-change and master-key
            // pages. Normal mode gets none of the three.
            if (evnedor)
                tabControl.TabPages.Add(tabPageOtp);
            else
                if (expert)
                {
                    tabControl.TabPages.Add(tabPageKeychange);
                    tabControl.TabPages.Add(tabPageMasterkey);
                    tabControl.TabPages.Add(tabPageOtp);
                }

            tabControl.TabPages.Add(tabPageOd);
            // The recovery page is offered for every connection except USB.
            if (!buttonUsb.Checked) tabControl.TabPages.Add(tabPageRecover);

            tabControl.TabPages.Add(tabPageTiming);
            // This depends on the checkbox, not on the expert field, so it is checked
            // independently of the mode.
            if (checkBoxExpert.Checked)
            {
                tabControl.TabPages.Add(tabPageDebug);
                tabControl.TabPages.Add(tabPageLogger);
                tabControl.TabPages.Add(tabPageVersion);
            }
        }
        /// <summary>
        /// Adds one list item per IPv4 unicast address of each IPv4-capable adapter, as "a.b.c.d -
        /// description (#index)". An adapter with two IPv4 addresses appears twice with the same
        /// interface index. m_IdxList records that index at the item's position.
        /// </summary>
        private void InitNic()
        {
            NetworkInterface[] adapters = NetworkInterface.GetAllNetworkInterfaces();
            IPGlobalProperties computerProperties = IPGlobalProperties.GetIPGlobalProperties();
            foreach (NetworkInterface adapter in adapters)
            {
                if (adapter.Supports(NetworkInterfaceComponent.IPv4))
                {
                    IPInterfaceProperties properties = adapter.GetIPProperties();
                    IPv4InterfaceProperties ipv4Properties = properties.GetIPv4Properties();
                    // Adapters without IPv4 properties are skipped entirely.
                    if (ipv4Properties != null)
                    {
                        int count = adapter.GetIPProperties().UnicastAddresses.Count;
                        for (int i = 0; i < count; i++)
                        {
                            // Only IPv4 addresses are listed; IPv6 entries of the same adapter are
                            // passed over.
                            if (adapter.GetIPProperties().UnicastAddresses[i].Address.AddressFamily == AddressFamily.InterNetwork)
                            {
                                byte[] ip = adapter.GetIPProperties().UnicastAddresses[i].Address.GetAddressBytes();
                                int idx = nicListBox.Items.Add(ip[0].ToString() + "." + ip[1].ToString() + "." +
                                                          ip[2].ToString() + "." + ip[3].ToString() + " - " +
                                                          adapter.Description + " (#" + ipv4Properties.Index + ")");
                                m_IdxList[idx] = ipv4Properties.Index;
                                // Runs after every added item, so the selection ends on item 0.
                                // With no IPv4 address found it is never set, and Init sees index
                                // -1.
                                nicListBox.SelectedIndex = 0;
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Clearing first lets this be called again without duplicating port names.
        /// </summary>
        private void InitSpi()
        {
            comboBoxPorts.Items.Clear();
            comboBoxPorts.Items.AddRange(System.IO.Ports.SerialPort.GetPortNames());
        }
        /// <summary>
        /// Both KC port boxes get the same, freshly read list of serial port names.
        /// </summary>
        private void InitKcPorts()
        {
            comboBoxKcPorts.Items.Clear();
            comboBoxKcPorts.Items.AddRange(System.IO.Ports.SerialPort.GetPortNames());
            comboBoxKcPort2.Items.Clear();
            comboBoxKcPort2.Items.AddRange(System.IO.Ports.SerialPort.GetPortNames());
        }
        private void InitUsb()
        {
            RefreshUsbDriveList();
        }
        /// <summary>
        /// CheckedChanged also fires when a button loses its check, so each handler acts only for
        /// the button that became checked. SPI and USB copy the configured bootloader timeouts into
        /// the recovery tab's fields, then disable and clear the MAC option.
        /// </summary>
        private void buttonSpi_CheckedChanged(object sender, EventArgs e)
        {
            if (buttonSpi.Checked)
            {
                panelEther.Visible = false;
                panelUsb.Visible = false;
                panelSpi.Visible = true;
                panelCan.Visible = false;
                blConnectionType = "SPI";
                radioButtonMac.Enabled = false;
                textBoxNewMac.Enabled = false;
                radioButtonMac.Checked = false;
                textBoxRXBL.Text = textBoxBLRXTimeout.Text;
                textBoxTXBL.Text = textBoxBLTXTimeout.Text;
                checkBoxBootupDetection.Visible = false;
                // Re-runs the tab layout so the IP and recovery tabs follow the new connection.
                ArrangeTabs();
            }
        }
        private void buttonUsb_CheckedChanged(object sender, EventArgs e)
        {
            if (buttonUsb.Checked)
            {
                panelEther.Visible = false;
                panelUsb.Visible = true;
                panelCan.Visible = false;
                panelSpi.Visible = false;
                // The USB connection is recorded as "FAT", not "USB".
                blConnectionType = "FAT";
                radioButtonMac.Enabled = false;
                textBoxNewMac.Enabled = false;
                radioButtonMac.Checked = false;
                textBoxRXBL.Text = textBoxBLRXTimeout.Text;
                textBoxTXBL.Text = textBoxBLTXTimeout.Text;
                checkBoxBootupDetection.Visible = false;
                ArrangeTabs();
            }
        }
        private void buttonEther_CheckedChanged(object sender, EventArgs e)
        {
            if (buttonEther.Checked)
            {
                panelEther.Visible = true;
                panelUsb.Visible = false;
                panelSpi.Visible = false;
                panelCan.Visible = false;
                blConnectionType = "ETHERNET";
                ArrangeTabs();
                // Ethernet re-enables the MAC option but leaves it unchecked.
                radioButtonMac.Enabled = true;
                textBoxNewMac.Enabled = true;
                // Ethernet uses a fixed value of 10 for both recovery timeouts instead of copying
                // the bootloader timeout fields.
                textBoxRXBL.Text = "10";
                textBoxTXBL.Text = "10";
                checkBoxBootupDetection.Visible = false;

            }
        }
    }
}
