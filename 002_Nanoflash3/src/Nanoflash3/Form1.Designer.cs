using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Windows.Forms;
using System.Threading;
using System.Diagnostics;
using System.IO;
using System.Net.NetworkInformation;
using System.Drawing.Printing;


namespace Nanoflash3
{
    public partial class Form1 : Form
    {
        /// <summary>
        /// Connection panels share one location, as do Connect and Stop; visibility picks which one
        /// shows.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Form1));
            this.tabControl = new System.Windows.Forms.TabControl();
            this.tabPageOtp = new System.Windows.Forms.TabPage();
            this.panel1 = new System.Windows.Forms.Panel();
            this.radioButtonFirstTry = new System.Windows.Forms.RadioButton();
            this.radioButtonThirdTry = new System.Windows.Forms.RadioButton();
            this.radioButtonSecondTry = new System.Windows.Forms.RadioButton();
            this.textBoxHwId = new System.Windows.Forms.TextBox();
            this.textBoxDeviceId = new System.Windows.Forms.TextBox();
            this.comboBoxHardwareVersion = new System.Windows.Forms.ComboBox();
            this.comboBoxDeviceName = new System.Windows.Forms.ComboBox();
            this.radioButtonHWVersion = new System.Windows.Forms.RadioButton();
            this.radioButtonDeviceName = new System.Windows.Forms.RadioButton();
            this.radioButtonSerial = new System.Windows.Forms.RadioButton();
            this.radioButtonMac = new System.Windows.Forms.RadioButton();
            this.buttonStopOtp = new System.Windows.Forms.Button();
            this.textBoxNewSerial = new System.Windows.Forms.TextBox();
            this.textBoxNewMac = new System.Windows.Forms.MaskedTextBox();
            this.buttonStartOtp = new System.Windows.Forms.Button();
            this.tabPageKeychange = new System.Windows.Forms.TabPage();
            this.buttonStopKeychange = new System.Windows.Forms.Button();
            this.label2 = new System.Windows.Forms.Label();
            this.button2 = new System.Windows.Forms.Button();
            this.textBoxKey = new System.Windows.Forms.TextBox();
            this.radioButtonBothKeys = new System.Windows.Forms.RadioButton();
            this.radioButtonSecondKey = new System.Windows.Forms.RadioButton();
            this.radioButtonFirstKey = new System.Windows.Forms.RadioButton();
            this.label12 = new System.Windows.Forms.Label();
            this.buttonKcPortRefresh = new System.Windows.Forms.Button();
            this.comboBoxKcPorts = new System.Windows.Forms.ComboBox();
            this.label15 = new System.Windows.Forms.Label();
            this.buttonStartKeychange = new System.Windows.Forms.Button();
            this.tabPageUpload = new System.Windows.Forms.TabPage();
            this.buttonReboot = new System.Windows.Forms.Button();
            this.buttonContinue = new System.Windows.Forms.Button();
            this.buttonStopUpload = new System.Windows.Forms.Button();
            this.buttonStartUpload = new System.Windows.Forms.Button();
            this.label5 = new System.Windows.Forms.Label();
            this.buttonOpenFileDialog = new System.Windows.Forms.Button();
            this.textBoxUploadFile = new System.Windows.Forms.TextBox();
            this.progressBar1 = new System.Windows.Forms.ProgressBar();
            this.tabPageMasterkey = new System.Windows.Forms.TabPage();
            this.button10 = new System.Windows.Forms.Button();
            this.comboBoxKcPort2 = new System.Windows.Forms.ComboBox();
            this.label23 = new System.Windows.Forms.Label();
            this.buttonMasterStop = new System.Windows.Forms.Button();
            this.label24 = new System.Windows.Forms.Label();
            this.comboBoxIndex = new System.Windows.Forms.ComboBox();
            this.label25 = new System.Windows.Forms.Label();
            this.buttonMasterStart = new System.Windows.Forms.Button();
            this.tabPageIP = new System.Windows.Forms.TabPage();
            this.label43 = new System.Windows.Forms.Label();
            this.textBoxGatewayIp = new System.Windows.Forms.MaskedTextBox();
            this.buttonContinueAndStartNanoIP = new System.Windows.Forms.Button();
            this.label28 = new System.Windows.Forms.Label();
            this.maskedTextBox1 = new System.Windows.Forms.MaskedTextBox();
            this.label27 = new System.Windows.Forms.Label();
            this.ipAddressTextBox = new System.Windows.Forms.MaskedTextBox();
            this.buttonAssignIP = new System.Windows.Forms.Button();
            this.buttonStopIP = new System.Windows.Forms.Button();
            this.tabPageDebug = new System.Windows.Forms.TabPage();
            this.checkBoxShowErrorStack = new System.Windows.Forms.CheckBox();
            this.buttonSimulateCustomer = new System.Windows.Forms.Button();
            this.buttonReset = new System.Windows.Forms.Button();
            this.checkBoxInterceptor = new System.Windows.Forms.CheckBox();
            this.textBox5 = new System.Windows.Forms.TextBox();
            this.label29 = new System.Windows.Forms.Label();
            this.checkBox2 = new System.Windows.Forms.CheckBox();
            this.textBox2 = new System.Windows.Forms.TextBox();
            this.label18 = new System.Windows.Forms.Label();
            this.comboBoxVersion = new System.Windows.Forms.ComboBox();
            this.label6 = new System.Windows.Forms.Label();
            this.checkBoxPresskey = new System.Windows.Forms.CheckBox();
            this.tabPageTiming = new System.Windows.Forms.TabPage();
            this.textBoxSpiBusyWaitingTime = new System.Windows.Forms.TextBox();
            this.label21 = new System.Windows.Forms.Label();
            this.label16 = new System.Windows.Forms.Label();
            this.textBoxBLTXTimeout = new System.Windows.Forms.TextBox();
            this.label17 = new System.Windows.Forms.Label();
            this.textBoxBLRXTimeout = new System.Windows.Forms.TextBox();
            this.label11 = new System.Windows.Forms.Label();
            this.textBoxKCTXTimeout = new System.Windows.Forms.TextBox();
            this.label9 = new System.Windows.Forms.Label();
            this.textBoxKCRXTimeout = new System.Windows.Forms.TextBox();
            this.textBoxThreadsleep = new System.Windows.Forms.TextBox();
            this.label10 = new System.Windows.Forms.Label();
            this.tabPageLogger = new System.Windows.Forms.TabPage();
            this.textBoxLogfile2 = new System.Windows.Forms.TextBox();
            this.button3 = new System.Windows.Forms.Button();
            this.button12 = new System.Windows.Forms.Button();
            this.checkBoxLogDisplay = new System.Windows.Forms.CheckBox();
            this.checkBoxDisplay = new System.Windows.Forms.CheckBox();
            this.checkBoxLogCan = new System.Windows.Forms.CheckBox();
            this.checkBoxLogDBErr = new System.Windows.Forms.CheckBox();
            this.checkBoxLogDB = new System.Windows.Forms.CheckBox();
            this.checkBoxLogTR = new System.Windows.Forms.CheckBox();
            this.checkBoxLogHW = new System.Windows.Forms.CheckBox();
            this.checkBoxLogLY = new System.Windows.Forms.CheckBox();
            this.checkBoxLogST = new System.Windows.Forms.CheckBox();
            this.checkBoxLogBL = new System.Windows.Forms.CheckBox();
            this.checkBoxLogfile = new System.Windows.Forms.CheckBox();
            this.textBoxLogfile = new System.Windows.Forms.TextBox();
            this.button5 = new System.Windows.Forms.Button();
            this.button6 = new System.Windows.Forms.Button();
            this.tabPageSendAny = new System.Windows.Forms.TabPage();
            this.label26 = new System.Windows.Forms.Label();
            this.button11 = new System.Windows.Forms.Button();
            this.buttonStopAnyKC = new System.Windows.Forms.Button();
            this.button8 = new System.Windows.Forms.Button();
            this.label20 = new System.Windows.Forms.Label();
            this.button7 = new System.Windows.Forms.Button();
            this.textBoxSendAnyToKC = new System.Windows.Forms.TextBox();
            this.tabPageCan = new System.Windows.Forms.TabPage();
            this.buttonGrabBootup = new System.Windows.Forms.Button();
            this.radioButtonNewNodeId = new System.Windows.Forms.RadioButton();
            this.radioButtonNewBitrate = new System.Windows.Forms.RadioButton();
            this.buttonStopCan = new System.Windows.Forms.Button();
            this.buttonStartCan = new System.Windows.Forms.Button();
            this.textBoxNewNodeId = new System.Windows.Forms.TextBox();
            this.comboBoxNewBitrate = new System.Windows.Forms.ComboBox();
            this.tabPageVMM = new System.Windows.Forms.TabPage();
            this.buttonStopVmm = new System.Windows.Forms.Button();
            this.buttonStartVmm = new System.Windows.Forms.Button();
            this.buttonEraseVmm = new System.Windows.Forms.Button();
            this.buttonStopVmmUpload = new System.Windows.Forms.Button();
            this.buttonStartVmmUpload = new System.Windows.Forms.Button();
            this.label7 = new System.Windows.Forms.Label();
            this.button14 = new System.Windows.Forms.Button();
            this.textBoxVmm = new System.Windows.Forms.TextBox();
            this.tabPageVersion = new System.Windows.Forms.TabPage();
            this.label35 = new System.Windows.Forms.Label();
            this.textBoxProductId = new System.Windows.Forms.TextBox();
            this.label34 = new System.Windows.Forms.Label();
            this.textBoxTcVersion = new System.Windows.Forms.TextBox();
            this.label33 = new System.Windows.Forms.Label();
            this.textBoxBlVersion = new System.Windows.Forms.TextBox();
            this.label32 = new System.Windows.Forms.Label();
            this.textBoxHwVersion = new System.Windows.Forms.TextBox();
            this.buttonStopVersion = new System.Windows.Forms.Button();
            this.buttonStartVersion = new System.Windows.Forms.Button();
            this.tabPageOd = new System.Windows.Forms.TabPage();
            this.label37 = new System.Windows.Forms.Label();
            this.textBoxReadout = new System.Windows.Forms.TextBox();
            this.button13 = new System.Windows.Forms.Button();
            this.button15 = new System.Windows.Forms.Button();
            this.button1 = new System.Windows.Forms.Button();
            this.button17 = new System.Windows.Forms.Button();
            this.label36 = new System.Windows.Forms.Label();
            this.textBoxValue = new System.Windows.Forms.TextBox();
            this.label22 = new System.Windows.Forms.Label();
            this.label19 = new System.Windows.Forms.Label();
            this.textBoxSubindex = new System.Windows.Forms.TextBox();
            this.textBoxIndex = new System.Windows.Forms.TextBox();
            this.tabPageRecover = new System.Windows.Forms.TabPage();
            this.checkBoxBootupDetection = new System.Windows.Forms.CheckBox();
            this.label41 = new System.Windows.Forms.Label();
            this.textBoxTXBL = new System.Windows.Forms.TextBox();
            this.label42 = new System.Windows.Forms.Label();
            this.textBoxRXBL = new System.Windows.Forms.TextBox();
            this.label40 = new System.Windows.Forms.Label();
            this.buttonRecoverStop = new System.Windows.Forms.Button();
            this.buttonRecoverStart = new System.Windows.Forms.Button();
            this.label39 = new System.Windows.Forms.Label();
            this.checkBoxExpert = new System.Windows.Forms.CheckBox();
            this.button4 = new System.Windows.Forms.Button();
            this.buttonSpi = new System.Windows.Forms.RadioButton();
            this.buttonUsb = new System.Windows.Forms.RadioButton();
            this.buttonEther = new System.Windows.Forms.RadioButton();
            this.panelUsb = new System.Windows.Forms.Panel();
            this.button9 = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.driveTextbox = new System.Windows.Forms.ComboBox();
            this.panelEther = new System.Windows.Forms.Panel();
            this.label38 = new System.Windows.Forms.Label();
            this.ipAddressTextBox2 = new System.Windows.Forms.MaskedTextBox();
            this.maskedTextBoxDefaultMac = new System.Windows.Forms.MaskedTextBox();
            this.radioButtonDefaultMac = new System.Windows.Forms.RadioButton();
            this.label4 = new System.Windows.Forms.Label();
            this.macTextBox = new System.Windows.Forms.MaskedTextBox();
            this.nicListBox = new System.Windows.Forms.ListBox();
            this.radioButtonManualMac = new System.Windows.Forms.RadioButton();
            this.panelSpi = new System.Windows.Forms.Panel();
            this.buttonPortrefresh = new System.Windows.Forms.Button();
            this.label13 = new System.Windows.Forms.Label();
            this.comboBoxPorts = new System.Windows.Forms.ComboBox();
            this.comboBoxBaudRate = new System.Windows.Forms.ComboBox();
            this.label14 = new System.Windows.Forms.Label();
            this.openFileDialogUploadFile = new System.Windows.Forms.OpenFileDialog();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.radioButtonCan = new System.Windows.Forms.RadioButton();
            this.buttonCheckConnection = new System.Windows.Forms.Button();
            this.buttonCheckStop = new System.Windows.Forms.Button();
            this.panelCan = new System.Windows.Forms.Panel();
            this.label45 = new System.Windows.Forms.Label();
            this.textBoxIxxatSerial = new System.Windows.Forms.TextBox();
            this.label44 = new System.Windows.Forms.Label();
            this.textBoxNodeId = new System.Windows.Forms.TextBox();
            this.label30 = new System.Windows.Forms.Label();
            this.comboBoxCanBitrate = new System.Windows.Forms.ComboBox();
            this.label31 = new System.Windows.Forms.Label();
            this.textBox1 = new System.Windows.Forms.TextBox();
            this.openFileDialogKeyFile = new System.Windows.Forms.OpenFileDialog();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.label3 = new System.Windows.Forms.Label();
            this.openFileDialogAnyKC = new System.Windows.Forms.OpenFileDialog();
            this.backgroundWorker1 = new System.ComponentModel.BackgroundWorker();
            this.timer1 = new System.Windows.Forms.Timer(this.components);
            this.openFileDialogVmm = new System.Windows.Forms.OpenFileDialog();
            this.labelVersion = new System.Windows.Forms.Label();
            this.tabControl.SuspendLayout();
            this.tabPageOtp.SuspendLayout();
            this.panel1.SuspendLayout();
            this.tabPageKeychange.SuspendLayout();
            this.tabPageUpload.SuspendLayout();
            this.tabPageMasterkey.SuspendLayout();
            this.tabPageIP.SuspendLayout();
            this.tabPageDebug.SuspendLayout();
            this.tabPageTiming.SuspendLayout();
            this.tabPageLogger.SuspendLayout();
            this.tabPageSendAny.SuspendLayout();
            this.tabPageCan.SuspendLayout();
            this.tabPageVMM.SuspendLayout();
            this.tabPageVersion.SuspendLayout();
            this.tabPageOd.SuspendLayout();
            this.tabPageRecover.SuspendLayout();
            this.panelUsb.SuspendLayout();
            this.panelEther.SuspendLayout();
            this.panelSpi.SuspendLayout();
            this.groupBox1.SuspendLayout();
            this.panelCan.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.SuspendLayout();
            // 
            // tabControl
            // 
            this.tabControl.Controls.Add(this.tabPageOtp);
            this.tabControl.Controls.Add(this.tabPageKeychange);
            this.tabControl.Controls.Add(this.tabPageUpload);
            this.tabControl.Controls.Add(this.tabPageMasterkey);
            this.tabControl.Controls.Add(this.tabPageIP);
            this.tabControl.Controls.Add(this.tabPageDebug);
            this.tabControl.Controls.Add(this.tabPageTiming);
            this.tabControl.Controls.Add(this.tabPageLogger);
            this.tabControl.Controls.Add(this.tabPageSendAny);
            this.tabControl.Controls.Add(this.tabPageCan);
            this.tabControl.Controls.Add(this.tabPageVMM);
            this.tabControl.Controls.Add(this.tabPageVersion);
            this.tabControl.Controls.Add(this.tabPageOd);
            this.tabControl.Controls.Add(this.tabPageRecover);
            this.tabControl.Location = new System.Drawing.Point(12, 319);
            this.tabControl.Name = "tabControl";
            this.tabControl.SelectedIndex = 0;
            this.tabControl.Size = new System.Drawing.Size(493, 192);
            this.tabControl.TabIndex = 0;
            // 
            // tabPageOtp
            // 
            this.tabPageOtp.Controls.Add(this.panel1);
            this.tabPageOtp.Controls.Add(this.textBoxHwId);
            this.tabPageOtp.Controls.Add(this.textBoxDeviceId);
            this.tabPageOtp.Controls.Add(this.comboBoxHardwareVersion);
            this.tabPageOtp.Controls.Add(this.comboBoxDeviceName);
            this.tabPageOtp.Controls.Add(this.radioButtonHWVersion);
            this.tabPageOtp.Controls.Add(this.radioButtonDeviceName);
            this.tabPageOtp.Controls.Add(this.radioButtonSerial);
            this.tabPageOtp.Controls.Add(this.radioButtonMac);
            this.tabPageOtp.Controls.Add(this.buttonStopOtp);
            this.tabPageOtp.Controls.Add(this.textBoxNewSerial);
            this.tabPageOtp.Controls.Add(this.textBoxNewMac);
            this.tabPageOtp.Controls.Add(this.buttonStartOtp);
            this.tabPageOtp.Location = new System.Drawing.Point(4, 22);
            this.tabPageOtp.Name = "tabPageOtp";
            this.tabPageOtp.Padding = new System.Windows.Forms.Padding(3);
            this.tabPageOtp.Size = new System.Drawing.Size(485, 166);
            this.tabPageOtp.TabIndex = 1;
            this.tabPageOtp.Text = "OTP";
            this.tabPageOtp.UseVisualStyleBackColor = true;
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.radioButtonFirstTry);
            this.panel1.Controls.Add(this.radioButtonThirdTry);
            this.panel1.Controls.Add(this.radioButtonSecondTry);
            this.panel1.Location = new System.Drawing.Point(267, 137);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(212, 23);
            this.panel1.TabIndex = 51;
            // 
            // radioButtonFirstTry
            // 
            this.radioButtonFirstTry.AutoSize = true;
            this.radioButtonFirstTry.Checked = true;
            this.radioButtonFirstTry.Location = new System.Drawing.Point(5, 3);
            this.radioButtonFirstTry.Name = "radioButtonFirstTry";
            this.radioButtonFirstTry.Size = new System.Drawing.Size(55, 17);
            this.radioButtonFirstTry.TabIndex = 48;
            this.radioButtonFirstTry.TabStop = true;
            this.radioButtonFirstTry.Text = "first try";
            this.radioButtonFirstTry.UseVisualStyleBackColor = true;
            // 
            // radioButtonThirdTry
            // 
            this.radioButtonThirdTry.AutoSize = true;
            this.radioButtonThirdTry.Location = new System.Drawing.Point(146, 3);
            this.radioButtonThirdTry.Name = "radioButtonThirdTry";
            this.radioButtonThirdTry.Size = new System.Drawing.Size(59, 17);
            this.radioButtonThirdTry.TabIndex = 50;
            this.radioButtonThirdTry.Text = "third try";
            this.radioButtonThirdTry.UseVisualStyleBackColor = true;
            // 
            // radioButtonSecondTry
            // 
            this.radioButtonSecondTry.AutoSize = true;
            this.radioButtonSecondTry.Location = new System.Drawing.Point(66, 3);
            this.radioButtonSecondTry.Name = "radioButtonSecondTry";
            this.radioButtonSecondTry.Size = new System.Drawing.Size(74, 17);
            this.radioButtonSecondTry.TabIndex = 49;
            this.radioButtonSecondTry.Text = "second try";
            this.radioButtonSecondTry.UseVisualStyleBackColor = true;
            // 
            // textBoxHwId
            // 
            this.textBoxHwId.Location = new System.Drawing.Point(396, 65);
            this.textBoxHwId.Name = "textBoxHwId";
            this.textBoxHwId.ReadOnly = true;
            this.textBoxHwId.Size = new System.Drawing.Size(74, 20);
            this.textBoxHwId.TabIndex = 47;
            // 
            // textBoxDeviceId
            // 
            this.textBoxDeviceId.Location = new System.Drawing.Point(396, 39);
            this.textBoxDeviceId.Name = "textBoxDeviceId";
            this.textBoxDeviceId.ReadOnly = true;
            this.textBoxDeviceId.Size = new System.Drawing.Size(74, 20);
            this.textBoxDeviceId.TabIndex = 46;
            // 
            // comboBoxHardwareVersion
            // 
            this.comboBoxHardwareVersion.FormattingEnabled = true;
            this.comboBoxHardwareVersion.Location = new System.Drawing.Point(101, 65);
            this.comboBoxHardwareVersion.Name = "comboBoxHardwareVersion";
            this.comboBoxHardwareVersion.Size = new System.Drawing.Size(286, 21);
            this.comboBoxHardwareVersion.TabIndex = 45;
            this.comboBoxHardwareVersion.SelectedIndexChanged += new System.EventHandler(this.comboBoxHardwareVersion_SelectedIndexChanged);
            // 
            // comboBoxDeviceName
            // 
            this.comboBoxDeviceName.FormattingEnabled = true;
            this.comboBoxDeviceName.Location = new System.Drawing.Point(101, 38);
            this.comboBoxDeviceName.Name = "comboBoxDeviceName";
            this.comboBoxDeviceName.Size = new System.Drawing.Size(286, 21);
            this.comboBoxDeviceName.TabIndex = 44;
            this.comboBoxDeviceName.SelectedIndexChanged += new System.EventHandler(this.comboBoxDeviceName_SelectedIndexChanged);
            // 
            // radioButtonHWVersion
            // 
            this.radioButtonHWVersion.AutoSize = true;
            this.radioButtonHWVersion.Location = new System.Drawing.Point(6, 66);
            this.radioButtonHWVersion.Name = "radioButtonHWVersion";
            this.radioButtonHWVersion.Size = new System.Drawing.Size(82, 17);
            this.radioButtonHWVersion.TabIndex = 43;
            this.radioButtonHWVersion.Text = "HW Version";
            this.radioButtonHWVersion.UseVisualStyleBackColor = true;
            this.radioButtonHWVersion.CheckedChanged += new System.EventHandler(this.radioButtonHWVersion_CheckedChanged);
            // 
            // radioButtonDeviceName
            // 
            this.radioButtonDeviceName.AutoSize = true;
            this.radioButtonDeviceName.Location = new System.Drawing.Point(6, 40);
            this.radioButtonDeviceName.Name = "radioButtonDeviceName";
            this.radioButtonDeviceName.Size = new System.Drawing.Size(90, 17);
            this.radioButtonDeviceName.TabIndex = 41;
            this.radioButtonDeviceName.Text = "Device Name";
            this.radioButtonDeviceName.UseVisualStyleBackColor = true;
            this.radioButtonDeviceName.CheckedChanged += new System.EventHandler(this.radioButtonDeviceName_CheckedChanged);
            // 
            // radioButtonSerial
            // 
            this.radioButtonSerial.AutoSize = true;
            this.radioButtonSerial.Location = new System.Drawing.Point(6, 93);
            this.radioButtonSerial.Name = "radioButtonSerial";
            this.radioButtonSerial.Size = new System.Drawing.Size(91, 17);
            this.radioButtonSerial.TabIndex = 39;
            this.radioButtonSerial.Text = "Serial Number";
            this.radioButtonSerial.UseVisualStyleBackColor = true;
            this.radioButtonSerial.CheckedChanged += new System.EventHandler(this.radioButtonSerial_CheckedChanged);
            // 
            // radioButtonMac
            // 
            this.radioButtonMac.AutoSize = true;
            this.radioButtonMac.Location = new System.Drawing.Point(6, 13);
            this.radioButtonMac.Name = "radioButtonMac";
            this.radioButtonMac.Size = new System.Drawing.Size(89, 17);
            this.radioButtonMac.TabIndex = 38;
            this.radioButtonMac.Text = "MAC Address";
            this.radioButtonMac.UseVisualStyleBackColor = true;
            this.radioButtonMac.CheckedChanged += new System.EventHandler(this.radioButtonMac_CheckedChanged);
            // 
            // buttonStopOtp
            // 
            this.buttonStopOtp.Enabled = false;
            this.buttonStopOtp.Location = new System.Drawing.Point(90, 137);
            this.buttonStopOtp.Name = "buttonStopOtp";
            this.buttonStopOtp.Size = new System.Drawing.Size(75, 23);
            this.buttonStopOtp.TabIndex = 33;
            this.buttonStopOtp.Text = "Stop";
            this.buttonStopOtp.UseVisualStyleBackColor = true;
            this.buttonStopOtp.Click += new System.EventHandler(this.buttonStopMac_Click);
            // 
            // textBoxNewSerial
            // 
            this.textBoxNewSerial.Location = new System.Drawing.Point(101, 92);
            this.textBoxNewSerial.Name = "textBoxNewSerial";
            this.textBoxNewSerial.Size = new System.Drawing.Size(286, 20);
            this.textBoxNewSerial.TabIndex = 37;
            this.textBoxNewSerial.TextChanged += new System.EventHandler(this.textBoxNewSerial_TextChanged);
            // 
            // textBoxNewMac
            // 
            this.textBoxNewMac.Location = new System.Drawing.Point(101, 12);
            this.textBoxNewMac.Mask = "AA-AA-AA-AA-AA-AA";
            this.textBoxNewMac.Name = "textBoxNewMac";
            this.textBoxNewMac.Size = new System.Drawing.Size(107, 20);
            this.textBoxNewMac.TabIndex = 32;
            this.textBoxNewMac.Text = "44AAE8";
            this.textBoxNewMac.TextMaskFormat = System.Windows.Forms.MaskFormat.IncludePromptAndLiterals;
            this.textBoxNewMac.MaskInputRejected += new System.Windows.Forms.MaskInputRejectedEventHandler(this.textBoxNewMac_MaskInputRejected);
            // 
            // buttonStartOtp
            // 
            this.buttonStartOtp.Location = new System.Drawing.Point(9, 137);
            this.buttonStartOtp.Name = "buttonStartOtp";
            this.buttonStartOtp.Size = new System.Drawing.Size(75, 23);
            this.buttonStartOtp.TabIndex = 28;
            this.buttonStartOtp.Text = "Start";
            this.buttonStartOtp.UseVisualStyleBackColor = true;
            this.buttonStartOtp.Click += new System.EventHandler(this.buttonStartMac_Click);
            // 
            // tabPageKeychange
            // 
            this.tabPageKeychange.Controls.Add(this.buttonStopKeychange);
            this.tabPageKeychange.Controls.Add(this.label2);
            this.tabPageKeychange.Controls.Add(this.button2);
            this.tabPageKeychange.Controls.Add(this.textBoxKey);
            this.tabPageKeychange.Controls.Add(this.radioButtonBothKeys);
            this.tabPageKeychange.Controls.Add(this.radioButtonSecondKey);
            this.tabPageKeychange.Controls.Add(this.radioButtonFirstKey);
            this.tabPageKeychange.Controls.Add(this.label12);
            this.tabPageKeychange.Controls.Add(this.buttonKcPortRefresh);
            this.tabPageKeychange.Controls.Add(this.comboBoxKcPorts);
            this.tabPageKeychange.Controls.Add(this.label15);
            this.tabPageKeychange.Controls.Add(this.buttonStartKeychange);
            this.tabPageKeychange.Location = new System.Drawing.Point(4, 22);
            this.tabPageKeychange.Name = "tabPageKeychange";
            this.tabPageKeychange.Padding = new System.Windows.Forms.Padding(3);
            this.tabPageKeychange.Size = new System.Drawing.Size(485, 166);
            this.tabPageKeychange.TabIndex = 3;
            this.tabPageKeychange.Text = "Keychange";
            this.tabPageKeychange.UseVisualStyleBackColor = true;
            // 
            // buttonStopKeychange
            // 
            this.buttonStopKeychange.Enabled = false;
            this.buttonStopKeychange.Location = new System.Drawing.Point(90, 137);
            this.buttonStopKeychange.Name = "buttonStopKeychange";
            this.buttonStopKeychange.Size = new System.Drawing.Size(75, 23);
            this.buttonStopKeychange.TabIndex = 34;
            this.buttonStopKeychange.Text = "Stop";
            this.buttonStopKeychange.UseVisualStyleBackColor = true;
            this.buttonStopKeychange.Click += new System.EventHandler(this.buttonStopKeychange_Click);
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(6, 44);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(77, 13);
            this.label2.TabIndex = 33;
            this.label2.Text = "Path to keyfile:";
            // 
            // button2
            // 
            this.button2.Location = new System.Drawing.Point(438, 41);
            this.button2.Name = "button2";
            this.button2.Size = new System.Drawing.Size(26, 20);
            this.button2.TabIndex = 32;
            this.button2.Text = "...";
            this.button2.UseVisualStyleBackColor = true;
            this.button2.Click += new System.EventHandler(this.button2_Click);
            // 
            // textBoxKey
            // 
            this.textBoxKey.BackColor = System.Drawing.SystemColors.Window;
            this.textBoxKey.Location = new System.Drawing.Point(117, 41);
            this.textBoxKey.Name = "textBoxKey";
            this.textBoxKey.Size = new System.Drawing.Size(315, 20);
            this.textBoxKey.TabIndex = 31;
            // 
            // radioButtonBothKeys
            // 
            this.radioButtonBothKeys.AutoSize = true;
            this.radioButtonBothKeys.Checked = true;
            this.radioButtonBothKeys.Location = new System.Drawing.Point(12, 77);
            this.radioButtonBothKeys.Name = "radioButtonBothKeys";
            this.radioButtonBothKeys.Size = new System.Drawing.Size(111, 17);
            this.radioButtonBothKeys.TabIndex = 30;
            this.radioButtonBothKeys.TabStop = true;
            this.radioButtonBothKeys.Text = "Change both keys";
            this.radioButtonBothKeys.UseVisualStyleBackColor = true;
            this.radioButtonBothKeys.CheckedChanged += new System.EventHandler(this.radioButtonBothKeys_CheckedChanged);
            // 
            // radioButtonSecondKey
            // 
            this.radioButtonSecondKey.AutoSize = true;
            this.radioButtonSecondKey.Location = new System.Drawing.Point(241, 77);
            this.radioButtonSecondKey.Name = "radioButtonSecondKey";
            this.radioButtonSecondKey.Size = new System.Drawing.Size(120, 17);
            this.radioButtonSecondKey.TabIndex = 29;
            this.radioButtonSecondKey.Text = "Change second key";
            this.radioButtonSecondKey.UseVisualStyleBackColor = true;
            this.radioButtonSecondKey.CheckedChanged += new System.EventHandler(this.radioButtonSecondKey_CheckedChanged);
            // 
            // radioButtonFirstKey
            // 
            this.radioButtonFirstKey.AutoSize = true;
            this.radioButtonFirstKey.Location = new System.Drawing.Point(134, 77);
            this.radioButtonFirstKey.Name = "radioButtonFirstKey";
            this.radioButtonFirstKey.Size = new System.Drawing.Size(101, 17);
            this.radioButtonFirstKey.TabIndex = 28;
            this.radioButtonFirstKey.Text = "Change first key";
            this.radioButtonFirstKey.UseVisualStyleBackColor = true;
            this.radioButtonFirstKey.CheckedChanged += new System.EventHandler(this.radioButtonFirstKey_CheckedChanged);
            // 
            // label12
            // 
            this.label12.AutoSize = true;
            this.label12.Location = new System.Drawing.Point(6, 77);
            this.label12.Name = "label12";
            this.label12.Size = new System.Drawing.Size(0, 13);
            this.label12.TabIndex = 22;
            // 
            // buttonKcPortRefresh
            // 
            this.buttonKcPortRefresh.Location = new System.Drawing.Point(189, 10);
            this.buttonKcPortRefresh.Name = "buttonKcPortRefresh";
            this.buttonKcPortRefresh.Size = new System.Drawing.Size(54, 23);
            this.buttonKcPortRefresh.TabIndex = 26;
            this.buttonKcPortRefresh.Text = "Refresh";
            this.buttonKcPortRefresh.UseVisualStyleBackColor = true;
            this.buttonKcPortRefresh.Click += new System.EventHandler(this.buttonKcPortRefresh_Click);
            // 
            // comboBoxKcPorts
            // 
            this.comboBoxKcPorts.FormattingEnabled = true;
            this.comboBoxKcPorts.Location = new System.Drawing.Point(117, 10);
            this.comboBoxKcPorts.Name = "comboBoxKcPorts";
            this.comboBoxKcPorts.Size = new System.Drawing.Size(66, 21);
            this.comboBoxKcPorts.TabIndex = 27;
            this.comboBoxKcPorts.SelectedIndexChanged += new System.EventHandler(this.comboBoxKcPorts_SelectedIndexChanged);
            // 
            // label15
            // 
            this.label15.AutoSize = true;
            this.label15.Location = new System.Drawing.Point(6, 13);
            this.label15.Name = "label15";
            this.label15.Size = new System.Drawing.Size(100, 13);
            this.label15.TabIndex = 25;
            this.label15.Text = "Port of keychanger:";
            // 
            // buttonStartKeychange
            // 
            this.buttonStartKeychange.Location = new System.Drawing.Point(9, 137);
            this.buttonStartKeychange.Name = "buttonStartKeychange";
            this.buttonStartKeychange.Size = new System.Drawing.Size(75, 23);
            this.buttonStartKeychange.TabIndex = 9;
            this.buttonStartKeychange.Text = "Start";
            this.buttonStartKeychange.UseVisualStyleBackColor = true;
            this.buttonStartKeychange.Click += new System.EventHandler(this.buttonStartKeychange_Click);
            // 
            // tabPageUpload
            // 
            this.tabPageUpload.Controls.Add(this.buttonReboot);
            this.tabPageUpload.Controls.Add(this.buttonContinue);
            this.tabPageUpload.Controls.Add(this.buttonStopUpload);
            this.tabPageUpload.Controls.Add(this.buttonStartUpload);
            this.tabPageUpload.Controls.Add(this.label5);
            this.tabPageUpload.Controls.Add(this.buttonOpenFileDialog);
            this.tabPageUpload.Controls.Add(this.textBoxUploadFile);
            this.tabPageUpload.Controls.Add(this.progressBar1);
            this.tabPageUpload.Location = new System.Drawing.Point(4, 22);
            this.tabPageUpload.Name = "tabPageUpload";
            this.tabPageUpload.Padding = new System.Windows.Forms.Padding(3);
            this.tabPageUpload.Size = new System.Drawing.Size(485, 166);
            this.tabPageUpload.TabIndex = 0;
            this.tabPageUpload.Text = "Upload";
            this.tabPageUpload.UseVisualStyleBackColor = true;
            // 
            // buttonReboot
            // 
            this.buttonReboot.Location = new System.Drawing.Point(9, 108);
            this.buttonReboot.Name = "buttonReboot";
            this.buttonReboot.Size = new System.Drawing.Size(75, 23);
            this.buttonReboot.TabIndex = 36;
            this.buttonReboot.Text = "Reboot";
            this.buttonReboot.UseVisualStyleBackColor = true;
            this.buttonReboot.Visible = false;
            this.buttonReboot.Click += new System.EventHandler(this.buttonReboot_Click);
            // 
            // buttonContinue
            // 
            this.buttonContinue.Location = new System.Drawing.Point(90, 108);
            this.buttonContinue.Name = "buttonContinue";
            this.buttonContinue.Size = new System.Drawing.Size(75, 23);
            this.buttonContinue.TabIndex = 35;
            this.buttonContinue.Text = "Continue";
            this.buttonContinue.UseVisualStyleBackColor = true;
            this.buttonContinue.Visible = false;
            this.buttonContinue.Click += new System.EventHandler(this.buttonContinue_Click);
            // 
            // buttonStopUpload
            // 
            this.buttonStopUpload.Enabled = false;
            this.buttonStopUpload.Location = new System.Drawing.Point(90, 137);
            this.buttonStopUpload.Name = "buttonStopUpload";
            this.buttonStopUpload.Size = new System.Drawing.Size(75, 23);
            this.buttonStopUpload.TabIndex = 34;
            this.buttonStopUpload.Text = "Stop";
            this.buttonStopUpload.UseVisualStyleBackColor = true;
            this.buttonStopUpload.Click += new System.EventHandler(this.buttonStopUpload_Click);
            // 
            // buttonStartUpload
            // 
            this.buttonStartUpload.Location = new System.Drawing.Point(9, 137);
            this.buttonStartUpload.Name = "buttonStartUpload";
            this.buttonStartUpload.Size = new System.Drawing.Size(75, 23);
            this.buttonStartUpload.TabIndex = 7;
            this.buttonStartUpload.Text = "Start";
            this.buttonStartUpload.UseVisualStyleBackColor = true;
            this.buttonStartUpload.Click += new System.EventHandler(this.buttonStartUpload_Click);
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(6, 13);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(102, 13);
            this.label5.TabIndex = 6;
            this.label5.Text = "Firmware to upload: ";
            // 
            // buttonOpenFileDialog
            // 
            this.buttonOpenFileDialog.Location = new System.Drawing.Point(435, 9);
            this.buttonOpenFileDialog.Name = "buttonOpenFileDialog";
            this.buttonOpenFileDialog.Size = new System.Drawing.Size(26, 20);
            this.buttonOpenFileDialog.TabIndex = 5;
            this.buttonOpenFileDialog.Text = "...";
            this.buttonOpenFileDialog.UseVisualStyleBackColor = true;
            this.buttonOpenFileDialog.Click += new System.EventHandler(this.buttonOpenFileDialog_Click);
            // 
            // textBoxUploadFile
            // 
            this.textBoxUploadFile.BackColor = System.Drawing.SystemColors.Window;
            this.textBoxUploadFile.Location = new System.Drawing.Point(114, 9);
            this.textBoxUploadFile.Name = "textBoxUploadFile";
            this.textBoxUploadFile.Size = new System.Drawing.Size(315, 20);
            this.textBoxUploadFile.TabIndex = 4;
            // 
            // progressBar1
            // 
            this.progressBar1.Location = new System.Drawing.Point(171, 137);
            this.progressBar1.Name = "progressBar1";
            this.progressBar1.Size = new System.Drawing.Size(301, 23);
            this.progressBar1.TabIndex = 14;
            this.progressBar1.Visible = false;
            // 
            // tabPageMasterkey
            // 
            this.tabPageMasterkey.Controls.Add(this.button10);
            this.tabPageMasterkey.Controls.Add(this.comboBoxKcPort2);
            this.tabPageMasterkey.Controls.Add(this.label23);
            this.tabPageMasterkey.Controls.Add(this.buttonMasterStop);
            this.tabPageMasterkey.Controls.Add(this.label24);
            this.tabPageMasterkey.Controls.Add(this.comboBoxIndex);
            this.tabPageMasterkey.Controls.Add(this.label25);
            this.tabPageMasterkey.Controls.Add(this.buttonMasterStart);
            this.tabPageMasterkey.Location = new System.Drawing.Point(4, 22);
            this.tabPageMasterkey.Name = "tabPageMasterkey";
            this.tabPageMasterkey.Padding = new System.Windows.Forms.Padding(3);
            this.tabPageMasterkey.Size = new System.Drawing.Size(485, 166);
            this.tabPageMasterkey.TabIndex = 8;
            this.tabPageMasterkey.Text = "MasterKey";
            this.tabPageMasterkey.UseVisualStyleBackColor = true;
            // 
            // button10
            // 
            this.button10.Location = new System.Drawing.Point(189, 10);
            this.button10.Name = "button10";
            this.button10.Size = new System.Drawing.Size(54, 23);
            this.button10.TabIndex = 48;
            this.button10.Text = "Refresh";
            this.button10.UseVisualStyleBackColor = true;
            this.button10.Click += new System.EventHandler(this.button10_Click);
            // 
            // comboBoxKcPort2
            // 
            this.comboBoxKcPort2.FormattingEnabled = true;
            this.comboBoxKcPort2.Location = new System.Drawing.Point(117, 10);
            this.comboBoxKcPort2.Name = "comboBoxKcPort2";
            this.comboBoxKcPort2.Size = new System.Drawing.Size(66, 21);
            this.comboBoxKcPort2.TabIndex = 49;
            // 
            // label23
            // 
            this.label23.AutoSize = true;
            this.label23.Location = new System.Drawing.Point(6, 13);
            this.label23.Name = "label23";
            this.label23.Size = new System.Drawing.Size(100, 13);
            this.label23.TabIndex = 47;
            this.label23.Text = "Port of keychanger:";
            // 
            // buttonMasterStop
            // 
            this.buttonMasterStop.Enabled = false;
            this.buttonMasterStop.Location = new System.Drawing.Point(90, 137);
            this.buttonMasterStop.Name = "buttonMasterStop";
            this.buttonMasterStop.Size = new System.Drawing.Size(75, 23);
            this.buttonMasterStop.TabIndex = 46;
            this.buttonMasterStop.Text = "Stop";
            this.buttonMasterStop.UseVisualStyleBackColor = true;
            this.buttonMasterStop.Click += new System.EventHandler(this.buttonMasterStop_Click);
            // 
            // label24
            // 
            this.label24.AutoSize = true;
            this.label24.Location = new System.Drawing.Point(13, 75);
            this.label24.Name = "label24";
            this.label24.Size = new System.Drawing.Size(0, 13);
            this.label24.TabIndex = 36;
            // 
            // comboBoxIndex
            // 
            this.comboBoxIndex.FormattingEnabled = true;
            this.comboBoxIndex.Items.AddRange(new object[] {
            "0",
            "1",
            "2",
            "3",
            "4",
            "5",
            "6",
            "7",
            "8",
            "9"});
            this.comboBoxIndex.Location = new System.Drawing.Point(117, 43);
            this.comboBoxIndex.Name = "comboBoxIndex";
            this.comboBoxIndex.Size = new System.Drawing.Size(66, 21);
            this.comboBoxIndex.TabIndex = 39;
            // 
            // label25
            // 
            this.label25.AutoSize = true;
            this.label25.Location = new System.Drawing.Point(6, 46);
            this.label25.Name = "label25";
            this.label25.Size = new System.Drawing.Size(89, 13);
            this.label25.TabIndex = 37;
            this.label25.Text = "MasterKey Index:";
            // 
            // buttonMasterStart
            // 
            this.buttonMasterStart.Location = new System.Drawing.Point(9, 137);
            this.buttonMasterStart.Name = "buttonMasterStart";
            this.buttonMasterStart.Size = new System.Drawing.Size(75, 23);
            this.buttonMasterStart.TabIndex = 35;
            this.buttonMasterStart.Text = "Start";
            this.buttonMasterStart.UseVisualStyleBackColor = true;
            this.buttonMasterStart.Click += new System.EventHandler(this.buttonMasterStart_Click);
            // 
            // tabPageIP
            // 
            this.tabPageIP.Controls.Add(this.label43);
            this.tabPageIP.Controls.Add(this.textBoxGatewayIp);
            this.tabPageIP.Controls.Add(this.buttonContinueAndStartNanoIP);
            this.tabPageIP.Controls.Add(this.label28);
            this.tabPageIP.Controls.Add(this.maskedTextBox1);
            this.tabPageIP.Controls.Add(this.label27);
            this.tabPageIP.Controls.Add(this.ipAddressTextBox);
            this.tabPageIP.Controls.Add(this.buttonAssignIP);
            this.tabPageIP.Controls.Add(this.buttonStopIP);
            this.tabPageIP.Location = new System.Drawing.Point(4, 22);
            this.tabPageIP.Name = "tabPageIP";
            this.tabPageIP.Padding = new System.Windows.Forms.Padding(3);
            this.tabPageIP.Size = new System.Drawing.Size(485, 166);
            this.tabPageIP.TabIndex = 9;
            this.tabPageIP.Text = "IP";
            this.tabPageIP.UseVisualStyleBackColor = true;
            // 
            // label43
            // 
            this.label43.AutoSize = true;
            this.label43.Location = new System.Drawing.Point(6, 65);
            this.label43.Name = "label43";
            this.label43.Size = new System.Drawing.Size(88, 13);
            this.label43.TabIndex = 31;
            this.label43.Text = "New gateway IP:";
            // 
            // textBoxGatewayIp
            // 
            this.textBoxGatewayIp.Location = new System.Drawing.Point(107, 62);
            this.textBoxGatewayIp.Name = "textBoxGatewayIp";
            this.textBoxGatewayIp.Size = new System.Drawing.Size(102, 20);
            this.textBoxGatewayIp.TabIndex = 30;
            this.textBoxGatewayIp.TextMaskFormat = System.Windows.Forms.MaskFormat.IncludePromptAndLiterals;
            // 
            // buttonContinueAndStartNanoIP
            // 
            this.buttonContinueAndStartNanoIP.Location = new System.Drawing.Point(338, 135);
            this.buttonContinueAndStartNanoIP.Name = "buttonContinueAndStartNanoIP";
            this.buttonContinueAndStartNanoIP.Size = new System.Drawing.Size(141, 25);
            this.buttonContinueAndStartNanoIP.TabIndex = 29;
            this.buttonContinueAndStartNanoIP.Text = "Continue and start NanoIP";
            this.buttonContinueAndStartNanoIP.UseVisualStyleBackColor = true;
            this.buttonContinueAndStartNanoIP.Click += new System.EventHandler(this.button12_Click);
            // 
            // label28
            // 
            this.label28.AutoSize = true;
            this.label28.Location = new System.Drawing.Point(6, 39);
            this.label28.Name = "label28";
            this.label28.Size = new System.Drawing.Size(95, 13);
            this.label28.TabIndex = 28;
            this.label28.Text = "New subnet mask:";
            // 
            // maskedTextBox1
            // 
            this.maskedTextBox1.Location = new System.Drawing.Point(107, 36);
            this.maskedTextBox1.Name = "maskedTextBox1";
            this.maskedTextBox1.Size = new System.Drawing.Size(102, 20);
            this.maskedTextBox1.TabIndex = 27;
            this.maskedTextBox1.TextMaskFormat = System.Windows.Forms.MaskFormat.IncludePromptAndLiterals;
            // 
            // label27
            // 
            this.label27.AutoSize = true;
            this.label27.Location = new System.Drawing.Point(6, 13);
            this.label27.Name = "label27";
            this.label27.Size = new System.Drawing.Size(85, 13);
            this.label27.TabIndex = 24;
            this.label27.Text = "New IP address:";
            // 
            // ipAddressTextBox
            // 
            this.ipAddressTextBox.Location = new System.Drawing.Point(107, 10);
            this.ipAddressTextBox.Name = "ipAddressTextBox";
            this.ipAddressTextBox.Size = new System.Drawing.Size(102, 20);
            this.ipAddressTextBox.TabIndex = 23;
            this.ipAddressTextBox.TextMaskFormat = System.Windows.Forms.MaskFormat.IncludePromptAndLiterals;
            // 
            // buttonAssignIP
            // 
            this.buttonAssignIP.Location = new System.Drawing.Point(9, 135);
            this.buttonAssignIP.Name = "buttonAssignIP";
            this.buttonAssignIP.Size = new System.Drawing.Size(109, 25);
            this.buttonAssignIP.TabIndex = 25;
            this.buttonAssignIP.Text = "Set new IP address";
            this.buttonAssignIP.UseVisualStyleBackColor = true;
            this.buttonAssignIP.Click += new System.EventHandler(this.buttonStartIP_Click);
            // 
            // buttonStopIP
            // 
            this.buttonStopIP.Enabled = false;
            this.buttonStopIP.Location = new System.Drawing.Point(124, 135);
            this.buttonStopIP.Name = "buttonStopIP";
            this.buttonStopIP.Size = new System.Drawing.Size(76, 25);
            this.buttonStopIP.TabIndex = 26;
            this.buttonStopIP.Text = "Stop";
            this.buttonStopIP.UseVisualStyleBackColor = true;
            this.buttonStopIP.Click += new System.EventHandler(this.buttonStopIP_Click);
            // 
            // tabPageDebug
            // 
            this.tabPageDebug.Controls.Add(this.checkBoxShowErrorStack);
            this.tabPageDebug.Controls.Add(this.buttonSimulateCustomer);
            this.tabPageDebug.Controls.Add(this.buttonReset);
            this.tabPageDebug.Controls.Add(this.checkBoxInterceptor);
            this.tabPageDebug.Controls.Add(this.textBox5);
            this.tabPageDebug.Controls.Add(this.label29);
            this.tabPageDebug.Controls.Add(this.checkBox2);
            this.tabPageDebug.Controls.Add(this.textBox2);
            this.tabPageDebug.Controls.Add(this.label18);
            this.tabPageDebug.Controls.Add(this.comboBoxVersion);
            this.tabPageDebug.Controls.Add(this.label6);
            this.tabPageDebug.Controls.Add(this.checkBoxPresskey);
            this.tabPageDebug.Location = new System.Drawing.Point(4, 22);
            this.tabPageDebug.Name = "tabPageDebug";
            this.tabPageDebug.Padding = new System.Windows.Forms.Padding(3);
            this.tabPageDebug.Size = new System.Drawing.Size(485, 166);
            this.tabPageDebug.TabIndex = 4;
            this.tabPageDebug.Text = "Debug";
            this.tabPageDebug.UseVisualStyleBackColor = true;
            // 
            // checkBoxShowErrorStack
            // 
            this.checkBoxShowErrorStack.AutoSize = true;
            this.checkBoxShowErrorStack.Location = new System.Drawing.Point(341, 12);
            this.checkBoxShowErrorStack.Name = "checkBoxShowErrorStack";
            this.checkBoxShowErrorStack.Size = new System.Drawing.Size(112, 17);
            this.checkBoxShowErrorStack.TabIndex = 45;
            this.checkBoxShowErrorStack.Text = "Show Error Stack ";
            this.checkBoxShowErrorStack.UseVisualStyleBackColor = true;
            // 
            // buttonSimulateCustomer
            // 
            this.buttonSimulateCustomer.Location = new System.Drawing.Point(132, 137);
            this.buttonSimulateCustomer.Name = "buttonSimulateCustomer";
            this.buttonSimulateCustomer.Size = new System.Drawing.Size(150, 23);
            this.buttonSimulateCustomer.TabIndex = 44;
            this.buttonSimulateCustomer.Text = "Simulate Customer Mode";
            this.buttonSimulateCustomer.UseVisualStyleBackColor = true;
            this.buttonSimulateCustomer.Click += new System.EventHandler(this.buttonSimulateCustomer_Click);
            // 
            // buttonReset
            // 
            this.buttonReset.Location = new System.Drawing.Point(11, 137);
            this.buttonReset.Name = "buttonReset";
            this.buttonReset.Size = new System.Drawing.Size(115, 23);
            this.buttonReset.TabIndex = 43;
            this.buttonReset.Text = "Reset Settings";
            this.buttonReset.UseVisualStyleBackColor = true;
            this.buttonReset.Click += new System.EventHandler(this.buttonReset_Click);
            // 
            // checkBoxInterceptor
            // 
            this.checkBoxInterceptor.AutoSize = true;
            this.checkBoxInterceptor.Location = new System.Drawing.Point(341, 58);
            this.checkBoxInterceptor.Name = "checkBoxInterceptor";
            this.checkBoxInterceptor.Size = new System.Drawing.Size(104, 17);
            this.checkBoxInterceptor.TabIndex = 42;
            this.checkBoxInterceptor.Text = "Fake Bootloader";
            this.checkBoxInterceptor.UseVisualStyleBackColor = true;
            this.checkBoxInterceptor.Visible = false;
            // 
            // textBox5
            // 
            this.textBox5.Location = new System.Drawing.Point(63, 66);
            this.textBox5.Name = "textBox5";
            this.textBox5.Size = new System.Drawing.Size(62, 20);
            this.textBox5.TabIndex = 41;
            this.textBox5.Text = "5";
            // 
            // label29
            // 
            this.label29.AutoSize = true;
            this.label29.Location = new System.Drawing.Point(6, 69);
            this.label29.Name = "label29";
            this.label29.Size = new System.Drawing.Size(57, 13);
            this.label29.TabIndex = 40;
            this.label29.Text = "Retries KC";
            // 
            // checkBox2
            // 
            this.checkBox2.AutoSize = true;
            this.checkBox2.Location = new System.Drawing.Point(341, 35);
            this.checkBox2.Name = "checkBox2";
            this.checkBox2.Size = new System.Drawing.Size(119, 17);
            this.checkBox2.TabIndex = 37;
            this.checkBox2.Text = "Start in admin-mode";
            this.checkBox2.UseVisualStyleBackColor = true;
            // 
            // textBox2
            // 
            this.textBox2.Location = new System.Drawing.Point(64, 40);
            this.textBox2.Name = "textBox2";
            this.textBox2.Size = new System.Drawing.Size(62, 20);
            this.textBox2.TabIndex = 34;
            this.textBox2.Text = "5";
            // 
            // label18
            // 
            this.label18.AutoSize = true;
            this.label18.Location = new System.Drawing.Point(6, 43);
            this.label18.Name = "label18";
            this.label18.Size = new System.Drawing.Size(56, 13);
            this.label18.TabIndex = 33;
            this.label18.Text = "Retries BL";
            // 
            // comboBoxVersion
            // 
            this.comboBoxVersion.DisplayMember = "8";
            this.comboBoxVersion.FormattingEnabled = true;
            this.comboBoxVersion.Items.AddRange(new object[] {
            "0x0100",
            "0x0200"});
            this.comboBoxVersion.Location = new System.Drawing.Point(64, 13);
            this.comboBoxVersion.Name = "comboBoxVersion";
            this.comboBoxVersion.Size = new System.Drawing.Size(61, 21);
            this.comboBoxVersion.TabIndex = 15;
            this.comboBoxVersion.SelectedIndexChanged += new System.EventHandler(this.comboBoxVersion_SelectedIndexChanged);
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Location = new System.Drawing.Point(7, 16);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(42, 13);
            this.label6.TabIndex = 6;
            this.label6.Text = "Version";
            // 
            // checkBoxPresskey
            // 
            this.checkBoxPresskey.AutoSize = true;
            this.checkBoxPresskey.Location = new System.Drawing.Point(341, 81);
            this.checkBoxPresskey.Name = "checkBoxPresskey";
            this.checkBoxPresskey.Size = new System.Drawing.Size(99, 17);
            this.checkBoxPresskey.TabIndex = 2;
            this.checkBoxPresskey.Text = "Presskey Mode";
            this.checkBoxPresskey.UseVisualStyleBackColor = true;
            this.checkBoxPresskey.Visible = false;
            // 
            // tabPageTiming
            // 
            this.tabPageTiming.Controls.Add(this.textBoxSpiBusyWaitingTime);
            this.tabPageTiming.Controls.Add(this.label21);
            this.tabPageTiming.Controls.Add(this.label16);
            this.tabPageTiming.Controls.Add(this.textBoxBLTXTimeout);
            this.tabPageTiming.Controls.Add(this.label17);
            this.tabPageTiming.Controls.Add(this.textBoxBLRXTimeout);
            this.tabPageTiming.Controls.Add(this.label11);
            this.tabPageTiming.Controls.Add(this.textBoxKCTXTimeout);
            this.tabPageTiming.Controls.Add(this.label9);
            this.tabPageTiming.Controls.Add(this.textBoxKCRXTimeout);
            this.tabPageTiming.Controls.Add(this.textBoxThreadsleep);
            this.tabPageTiming.Controls.Add(this.label10);
            this.tabPageTiming.Location = new System.Drawing.Point(4, 22);
            this.tabPageTiming.Name = "tabPageTiming";
            this.tabPageTiming.Size = new System.Drawing.Size(485, 166);
            this.tabPageTiming.TabIndex = 5;
            this.tabPageTiming.Text = "Timing";
            this.tabPageTiming.UseVisualStyleBackColor = true;
            // 
            // textBoxSpiBusyWaitingTime
            // 
            this.textBoxSpiBusyWaitingTime.Location = new System.Drawing.Point(244, 85);
            this.textBoxSpiBusyWaitingTime.Name = "textBoxSpiBusyWaitingTime";
            this.textBoxSpiBusyWaitingTime.Size = new System.Drawing.Size(47, 20);
            this.textBoxSpiBusyWaitingTime.TabIndex = 42;
            this.textBoxSpiBusyWaitingTime.Text = "3000";
            // 
            // label21
            // 
            this.label21.AutoSize = true;
            this.label21.Location = new System.Drawing.Point(6, 88);
            this.label21.Name = "label21";
            this.label21.Size = new System.Drawing.Size(226, 13);
            this.label21.TabIndex = 41;
            this.label21.Text = "SPI: waiting time if Bootloader is \"BUSY\" in ms";
            // 
            // label16
            // 
            this.label16.AutoSize = true;
            this.label16.Location = new System.Drawing.Point(6, 37);
            this.label16.Name = "label16";
            this.label16.Size = new System.Drawing.Size(143, 13);
            this.label16.TabIndex = 40;
            this.label16.Text = "TX-Timeout Bootloader in ms";
            // 
            // textBoxBLTXTimeout
            // 
            this.textBoxBLTXTimeout.Location = new System.Drawing.Point(169, 34);
            this.textBoxBLTXTimeout.Name = "textBoxBLTXTimeout";
            this.textBoxBLTXTimeout.Size = new System.Drawing.Size(122, 20);
            this.textBoxBLTXTimeout.TabIndex = 39;
            this.textBoxBLTXTimeout.Text = "2000";
            // 
            // label17
            // 
            this.label17.AutoSize = true;
            this.label17.Location = new System.Drawing.Point(6, 13);
            this.label17.Name = "label17";
            this.label17.Size = new System.Drawing.Size(144, 13);
            this.label17.TabIndex = 38;
            this.label17.Text = "RX-Timeout Bootloader in ms";
            // 
            // textBoxBLRXTimeout
            // 
            this.textBoxBLRXTimeout.Location = new System.Drawing.Point(169, 8);
            this.textBoxBLRXTimeout.Name = "textBoxBLRXTimeout";
            this.textBoxBLRXTimeout.Size = new System.Drawing.Size(122, 20);
            this.textBoxBLRXTimeout.TabIndex = 37;
            this.textBoxBLRXTimeout.Text = "2000";
            // 
            // label11
            // 
            this.label11.AutoSize = true;
            this.label11.Location = new System.Drawing.Point(7, 140);
            this.label11.Name = "label11";
            this.label11.Size = new System.Drawing.Size(149, 13);
            this.label11.TabIndex = 36;
            this.label11.Text = "TX-Timeout Keychanger in ms";
            // 
            // textBoxKCTXTimeout
            // 
            this.textBoxKCTXTimeout.Location = new System.Drawing.Point(169, 137);
            this.textBoxKCTXTimeout.Name = "textBoxKCTXTimeout";
            this.textBoxKCTXTimeout.Size = new System.Drawing.Size(122, 20);
            this.textBoxKCTXTimeout.TabIndex = 35;
            this.textBoxKCTXTimeout.Text = "2000";
            // 
            // label9
            // 
            this.label9.AutoSize = true;
            this.label9.Location = new System.Drawing.Point(7, 114);
            this.label9.Name = "label9";
            this.label9.Size = new System.Drawing.Size(150, 13);
            this.label9.TabIndex = 34;
            this.label9.Text = "RX-Timeout Keychanger in ms";
            // 
            // textBoxKCRXTimeout
            // 
            this.textBoxKCRXTimeout.Location = new System.Drawing.Point(169, 111);
            this.textBoxKCRXTimeout.Name = "textBoxKCRXTimeout";
            this.textBoxKCRXTimeout.Size = new System.Drawing.Size(122, 20);
            this.textBoxKCRXTimeout.TabIndex = 33;
            this.textBoxKCRXTimeout.Text = "2000";
            // 
            // textBoxThreadsleep
            // 
            this.textBoxThreadsleep.Location = new System.Drawing.Point(244, 60);
            this.textBoxThreadsleep.Name = "textBoxThreadsleep";
            this.textBoxThreadsleep.Size = new System.Drawing.Size(47, 20);
            this.textBoxThreadsleep.TabIndex = 32;
            this.textBoxThreadsleep.Text = "5";
            // 
            // label10
            // 
            this.label10.AutoSize = true;
            this.label10.Location = new System.Drawing.Point(6, 63);
            this.label10.Name = "label10";
            this.label10.Size = new System.Drawing.Size(204, 13);
            this.label10.TabIndex = 31;
            this.label10.Text = "SPI: time between dummy and CMD in ms";
            // 
            // tabPageLogger
            // 
            this.tabPageLogger.Controls.Add(this.textBoxLogfile2);
            this.tabPageLogger.Controls.Add(this.button3);
            this.tabPageLogger.Controls.Add(this.button12);
            this.tabPageLogger.Controls.Add(this.checkBoxLogDisplay);
            this.tabPageLogger.Controls.Add(this.checkBoxDisplay);
            this.tabPageLogger.Controls.Add(this.checkBoxLogCan);
            this.tabPageLogger.Controls.Add(this.checkBoxLogDBErr);
            this.tabPageLogger.Controls.Add(this.checkBoxLogDB);
            this.tabPageLogger.Controls.Add(this.checkBoxLogTR);
            this.tabPageLogger.Controls.Add(this.checkBoxLogHW);
            this.tabPageLogger.Controls.Add(this.checkBoxLogLY);
            this.tabPageLogger.Controls.Add(this.checkBoxLogST);
            this.tabPageLogger.Controls.Add(this.checkBoxLogBL);
            this.tabPageLogger.Controls.Add(this.checkBoxLogfile);
            this.tabPageLogger.Controls.Add(this.textBoxLogfile);
            this.tabPageLogger.Controls.Add(this.button5);
            this.tabPageLogger.Controls.Add(this.button6);
            this.tabPageLogger.Location = new System.Drawing.Point(4, 22);
            this.tabPageLogger.Name = "tabPageLogger";
            this.tabPageLogger.Padding = new System.Windows.Forms.Padding(3);
            this.tabPageLogger.Size = new System.Drawing.Size(485, 166);
            this.tabPageLogger.TabIndex = 7;
            this.tabPageLogger.Text = "Logger";
            this.tabPageLogger.UseVisualStyleBackColor = true;
            // 
            // textBoxLogfile2
            // 
            this.textBoxLogfile2.Location = new System.Drawing.Point(122, 115);
            this.textBoxLogfile2.Name = "textBoxLogfile2";
            this.textBoxLogfile2.Size = new System.Drawing.Size(200, 20);
            this.textBoxLogfile2.TabIndex = 39;
            this.textBoxLogfile2.Text = "C:\\data\\Logfile.txt";
            // 
            // button3
            // 
            this.button3.Location = new System.Drawing.Point(328, 115);
            this.button3.Name = "button3";
            this.button3.Size = new System.Drawing.Size(61, 20);
            this.button3.TabIndex = 40;
            this.button3.Text = "delete file";
            this.button3.UseVisualStyleBackColor = true;
            this.button3.Click += new System.EventHandler(this.button3_Click);
            // 
            // button12
            // 
            this.button12.Location = new System.Drawing.Point(395, 115);
            this.button12.Name = "button12";
            this.button12.Size = new System.Drawing.Size(61, 20);
            this.button12.TabIndex = 41;
            this.button12.Text = "open file";
            this.button12.UseVisualStyleBackColor = true;
            this.button12.Click += new System.EventHandler(this.button12_Click_1);
            // 
            // checkBoxLogDisplay
            // 
            this.checkBoxLogDisplay.AutoSize = true;
            this.checkBoxLogDisplay.Location = new System.Drawing.Point(16, 120);
            this.checkBoxLogDisplay.Name = "checkBoxLogDisplay";
            this.checkBoxLogDisplay.Size = new System.Drawing.Size(75, 17);
            this.checkBoxLogDisplay.TabIndex = 38;
            this.checkBoxLogDisplay.Text = "log display";
            this.checkBoxLogDisplay.UseVisualStyleBackColor = true;
            // 
            // checkBoxDisplay
            // 
            this.checkBoxDisplay.AutoSize = true;
            this.checkBoxDisplay.Checked = true;
            this.checkBoxDisplay.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBoxDisplay.Location = new System.Drawing.Point(367, 19);
            this.checkBoxDisplay.Name = "checkBoxDisplay";
            this.checkBoxDisplay.Size = new System.Drawing.Size(58, 17);
            this.checkBoxDisplay.TabIndex = 37;
            this.checkBoxDisplay.Text = "display";
            this.checkBoxDisplay.UseVisualStyleBackColor = true;
            // 
            // checkBoxLogCan
            // 
            this.checkBoxLogCan.AutoSize = true;
            this.checkBoxLogCan.Location = new System.Drawing.Point(195, 88);
            this.checkBoxLogCan.Name = "checkBoxLogCan";
            this.checkBoxLogCan.Size = new System.Drawing.Size(141, 17);
            this.checkBoxLogCan.TabIndex = 30;
            this.checkBoxLogCan.Text = "Show CAN Transfer Log";
            this.checkBoxLogCan.UseVisualStyleBackColor = true;
            this.checkBoxLogCan.CheckedChanged += new System.EventHandler(this.checkBoxLogCan_CheckedChanged);
            // 
            // checkBoxLogDBErr
            // 
            this.checkBoxLogDBErr.AutoSize = true;
            this.checkBoxLogDBErr.Location = new System.Drawing.Point(195, 65);
            this.checkBoxLogDBErr.Name = "checkBoxLogDBErr";
            this.checkBoxLogDBErr.Size = new System.Drawing.Size(134, 17);
            this.checkBoxLogDBErr.TabIndex = 8;
            this.checkBoxLogDBErr.Text = "Show Debug Error Log";
            this.checkBoxLogDBErr.UseVisualStyleBackColor = true;
            this.checkBoxLogDBErr.CheckedChanged += new System.EventHandler(this.checkBoxLogDBErr_CheckedChanged);
            // 
            // checkBoxLogDB
            // 
            this.checkBoxLogDB.AutoSize = true;
            this.checkBoxLogDB.Location = new System.Drawing.Point(195, 42);
            this.checkBoxLogDB.Name = "checkBoxLogDB";
            this.checkBoxLogDB.Size = new System.Drawing.Size(109, 17);
            this.checkBoxLogDB.TabIndex = 7;
            this.checkBoxLogDB.Text = "Show Debug Log";
            this.checkBoxLogDB.UseVisualStyleBackColor = true;
            this.checkBoxLogDB.CheckedChanged += new System.EventHandler(this.checkBoxLogDB_CheckedChanged);
            // 
            // checkBoxLogTR
            // 
            this.checkBoxLogTR.AutoSize = true;
            this.checkBoxLogTR.Location = new System.Drawing.Point(16, 65);
            this.checkBoxLogTR.Name = "checkBoxLogTR";
            this.checkBoxLogTR.Size = new System.Drawing.Size(138, 17);
            this.checkBoxLogTR.TabIndex = 5;
            this.checkBoxLogTR.Text = "Show Transmission Log";
            this.checkBoxLogTR.UseVisualStyleBackColor = true;
            this.checkBoxLogTR.CheckedChanged += new System.EventHandler(this.checkBoxLogTR_CheckedChanged);
            // 
            // checkBoxLogHW
            // 
            this.checkBoxLogHW.AutoSize = true;
            this.checkBoxLogHW.Location = new System.Drawing.Point(16, 42);
            this.checkBoxLogHW.Name = "checkBoxLogHW";
            this.checkBoxLogHW.Size = new System.Drawing.Size(123, 17);
            this.checkBoxLogHW.TabIndex = 3;
            this.checkBoxLogHW.Text = "Show Hardware Log";
            this.checkBoxLogHW.UseVisualStyleBackColor = true;
            this.checkBoxLogHW.CheckedChanged += new System.EventHandler(this.checkBoxLogHW_CheckedChanged);
            // 
            // checkBoxLogLY
            // 
            this.checkBoxLogLY.AutoSize = true;
            this.checkBoxLogLY.Location = new System.Drawing.Point(195, 19);
            this.checkBoxLogLY.Name = "checkBoxLogLY";
            this.checkBoxLogLY.Size = new System.Drawing.Size(103, 17);
            this.checkBoxLogLY.TabIndex = 2;
            this.checkBoxLogLY.Text = "Show Layer Log";
            this.checkBoxLogLY.UseVisualStyleBackColor = true;
            this.checkBoxLogLY.CheckedChanged += new System.EventHandler(this.checkBoxLogLY_CheckedChanged);
            // 
            // checkBoxLogST
            // 
            this.checkBoxLogST.AutoSize = true;
            this.checkBoxLogST.Location = new System.Drawing.Point(16, 88);
            this.checkBoxLogST.Name = "checkBoxLogST";
            this.checkBoxLogST.Size = new System.Drawing.Size(105, 17);
            this.checkBoxLogST.TabIndex = 1;
            this.checkBoxLogST.Text = "Show Stack Log";
            this.checkBoxLogST.UseVisualStyleBackColor = true;
            this.checkBoxLogST.CheckedChanged += new System.EventHandler(this.checkBoxLogST_CheckedChanged);
            // 
            // checkBoxLogBL
            // 
            this.checkBoxLogBL.AutoSize = true;
            this.checkBoxLogBL.Checked = true;
            this.checkBoxLogBL.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBoxLogBL.Location = new System.Drawing.Point(16, 19);
            this.checkBoxLogBL.Name = "checkBoxLogBL";
            this.checkBoxLogBL.Size = new System.Drawing.Size(129, 17);
            this.checkBoxLogBL.TabIndex = 0;
            this.checkBoxLogBL.Text = "Show Application Log";
            this.checkBoxLogBL.UseVisualStyleBackColor = true;
            this.checkBoxLogBL.CheckedChanged += new System.EventHandler(this.checkBoxLogBL_CheckedChanged);
            // 
            // checkBoxLogfile
            // 
            this.checkBoxLogfile.AutoSize = true;
            this.checkBoxLogfile.Location = new System.Drawing.Point(16, 143);
            this.checkBoxLogfile.Name = "checkBoxLogfile";
            this.checkBoxLogfile.Size = new System.Drawing.Size(100, 17);
            this.checkBoxLogfile.TabIndex = 21;
            this.checkBoxLogfile.Text = "log transmission";
            this.checkBoxLogfile.UseVisualStyleBackColor = true;
            // 
            // textBoxLogfile
            // 
            this.textBoxLogfile.Location = new System.Drawing.Point(122, 141);
            this.textBoxLogfile.Name = "textBoxLogfile";
            this.textBoxLogfile.Size = new System.Drawing.Size(200, 20);
            this.textBoxLogfile.TabIndex = 22;
            this.textBoxLogfile.Text = "C:\\data\\Logfile.txt";
            // 
            // button5
            // 
            this.button5.Location = new System.Drawing.Point(328, 141);
            this.button5.Name = "button5";
            this.button5.Size = new System.Drawing.Size(61, 20);
            this.button5.TabIndex = 23;
            this.button5.Text = "delete file";
            this.button5.UseVisualStyleBackColor = true;
            this.button5.Click += new System.EventHandler(this.button5_Click_1);
            // 
            // button6
            // 
            this.button6.Location = new System.Drawing.Point(395, 141);
            this.button6.Name = "button6";
            this.button6.Size = new System.Drawing.Size(61, 20);
            this.button6.TabIndex = 29;
            this.button6.Text = "open file";
            this.button6.UseVisualStyleBackColor = true;
            this.button6.Click += new System.EventHandler(this.button6_Click);
            // 
            // tabPageSendAny
            // 
            this.tabPageSendAny.Controls.Add(this.label26);
            this.tabPageSendAny.Controls.Add(this.button11);
            this.tabPageSendAny.Controls.Add(this.buttonStopAnyKC);
            this.tabPageSendAny.Controls.Add(this.button8);
            this.tabPageSendAny.Controls.Add(this.label20);
            this.tabPageSendAny.Controls.Add(this.button7);
            this.tabPageSendAny.Controls.Add(this.textBoxSendAnyToKC);
            this.tabPageSendAny.Location = new System.Drawing.Point(4, 22);
            this.tabPageSendAny.Name = "tabPageSendAny";
            this.tabPageSendAny.Padding = new System.Windows.Forms.Padding(3);
            this.tabPageSendAny.Size = new System.Drawing.Size(485, 166);
            this.tabPageSendAny.TabIndex = 6;
            this.tabPageSendAny.Text = "Send Any";
            this.tabPageSendAny.UseVisualStyleBackColor = true;
            // 
            // label26
            // 
            this.label26.AutoSize = true;
            this.label26.Location = new System.Drawing.Point(6, 53);
            this.label26.Name = "label26";
            this.label26.Size = new System.Drawing.Size(452, 13);
            this.label26.TabIndex = 41;
            this.label26.Text = "Note: if you want to send to Keychanger you can chose the COMPort in the Tab \"Keyc" +
    "hange\"";
            // 
            // button11
            // 
            this.button11.Location = new System.Drawing.Point(129, 137);
            this.button11.Name = "button11";
            this.button11.Size = new System.Drawing.Size(114, 23);
            this.button11.TabIndex = 40;
            this.button11.Text = "Send to Bootloader";
            this.button11.UseVisualStyleBackColor = true;
            this.button11.Click += new System.EventHandler(this.button11_Click);
            // 
            // buttonStopAnyKC
            // 
            this.buttonStopAnyKC.Enabled = false;
            this.buttonStopAnyKC.Location = new System.Drawing.Point(397, 137);
            this.buttonStopAnyKC.Name = "buttonStopAnyKC";
            this.buttonStopAnyKC.Size = new System.Drawing.Size(75, 23);
            this.buttonStopAnyKC.TabIndex = 39;
            this.buttonStopAnyKC.Text = "Stop";
            this.buttonStopAnyKC.UseVisualStyleBackColor = true;
            this.buttonStopAnyKC.Click += new System.EventHandler(this.buttonStopAnyKC_Click);
            // 
            // button8
            // 
            this.button8.Location = new System.Drawing.Point(9, 137);
            this.button8.Name = "button8";
            this.button8.Size = new System.Drawing.Size(114, 23);
            this.button8.TabIndex = 10;
            this.button8.Text = "Send to Keychanger";
            this.button8.UseVisualStyleBackColor = true;
            this.button8.Click += new System.EventHandler(this.button8_Click);
            // 
            // label20
            // 
            this.label20.AutoSize = true;
            this.label20.Location = new System.Drawing.Point(6, 12);
            this.label20.Name = "label20";
            this.label20.Size = new System.Drawing.Size(129, 13);
            this.label20.TabIndex = 9;
            this.label20.Text = "File or Hexvalues to send:";
            // 
            // button7
            // 
            this.button7.Location = new System.Drawing.Point(446, 9);
            this.button7.Name = "button7";
            this.button7.Size = new System.Drawing.Size(26, 20);
            this.button7.TabIndex = 8;
            this.button7.Text = "...";
            this.button7.UseVisualStyleBackColor = true;
            this.button7.Click += new System.EventHandler(this.button7_Click);
            // 
            // textBoxSendAnyToKC
            // 
            this.textBoxSendAnyToKC.BackColor = System.Drawing.SystemColors.Window;
            this.textBoxSendAnyToKC.Location = new System.Drawing.Point(141, 9);
            this.textBoxSendAnyToKC.Name = "textBoxSendAnyToKC";
            this.textBoxSendAnyToKC.Size = new System.Drawing.Size(299, 20);
            this.textBoxSendAnyToKC.TabIndex = 7;
            // 
            // tabPageCan
            // 
            this.tabPageCan.Controls.Add(this.buttonGrabBootup);
            this.tabPageCan.Controls.Add(this.radioButtonNewNodeId);
            this.tabPageCan.Controls.Add(this.radioButtonNewBitrate);
            this.tabPageCan.Controls.Add(this.buttonStopCan);
            this.tabPageCan.Controls.Add(this.buttonStartCan);
            this.tabPageCan.Controls.Add(this.textBoxNewNodeId);
            this.tabPageCan.Controls.Add(this.comboBoxNewBitrate);
            this.tabPageCan.Location = new System.Drawing.Point(4, 22);
            this.tabPageCan.Name = "tabPageCan";
            this.tabPageCan.Padding = new System.Windows.Forms.Padding(3);
            this.tabPageCan.Size = new System.Drawing.Size(485, 166);
            this.tabPageCan.TabIndex = 10;
            this.tabPageCan.Text = "CAN";
            this.tabPageCan.UseVisualStyleBackColor = true;
            // 
            // buttonGrabBootup
            // 
            this.buttonGrabBootup.Location = new System.Drawing.Point(315, 137);
            this.buttonGrabBootup.Name = "buttonGrabBootup";
            this.buttonGrabBootup.Size = new System.Drawing.Size(157, 23);
            this.buttonGrabBootup.TabIndex = 51;
            this.buttonGrabBootup.Text = "Grab Bootup Message";
            this.buttonGrabBootup.UseVisualStyleBackColor = true;
            this.buttonGrabBootup.Click += new System.EventHandler(this.button1_Click_1);
            // 
            // radioButtonNewNodeId
            // 
            this.radioButtonNewNodeId.AutoSize = true;
            this.radioButtonNewNodeId.Location = new System.Drawing.Point(6, 40);
            this.radioButtonNewNodeId.Name = "radioButtonNewNodeId";
            this.radioButtonNewNodeId.Size = new System.Drawing.Size(88, 17);
            this.radioButtonNewNodeId.TabIndex = 50;
            this.radioButtonNewNodeId.TabStop = true;
            this.radioButtonNewNodeId.Text = "New node ID";
            this.radioButtonNewNodeId.UseVisualStyleBackColor = true;
            // 
            // radioButtonNewBitrate
            // 
            this.radioButtonNewBitrate.AutoSize = true;
            this.radioButtonNewBitrate.Location = new System.Drawing.Point(6, 13);
            this.radioButtonNewBitrate.Name = "radioButtonNewBitrate";
            this.radioButtonNewBitrate.Size = new System.Drawing.Size(138, 17);
            this.radioButtonNewBitrate.TabIndex = 49;
            this.radioButtonNewBitrate.TabStop = true;
            this.radioButtonNewBitrate.Text = "New baudrate in kbits/s";
            this.radioButtonNewBitrate.UseVisualStyleBackColor = true;
            // 
            // buttonStopCan
            // 
            this.buttonStopCan.Enabled = false;
            this.buttonStopCan.Location = new System.Drawing.Point(90, 137);
            this.buttonStopCan.Name = "buttonStopCan";
            this.buttonStopCan.Size = new System.Drawing.Size(75, 23);
            this.buttonStopCan.TabIndex = 48;
            this.buttonStopCan.Text = "Stop";
            this.buttonStopCan.UseVisualStyleBackColor = true;
            this.buttonStopCan.Click += new System.EventHandler(this.buttonStopCan_Click);
            // 
            // buttonStartCan
            // 
            this.buttonStartCan.Location = new System.Drawing.Point(9, 137);
            this.buttonStartCan.Name = "buttonStartCan";
            this.buttonStartCan.Size = new System.Drawing.Size(75, 23);
            this.buttonStartCan.TabIndex = 47;
            this.buttonStartCan.Text = "Start";
            this.buttonStartCan.UseVisualStyleBackColor = true;
            this.buttonStartCan.Click += new System.EventHandler(this.buttonStartCan_Click);
            // 
            // textBoxNewNodeId
            // 
            this.textBoxNewNodeId.Location = new System.Drawing.Point(150, 39);
            this.textBoxNewNodeId.Name = "textBoxNewNodeId";
            this.textBoxNewNodeId.Size = new System.Drawing.Size(84, 20);
            this.textBoxNewNodeId.TabIndex = 18;
            this.textBoxNewNodeId.Text = "1";
            // 
            // comboBoxNewBitrate
            // 
            this.comboBoxNewBitrate.DisplayMember = "8";
            this.comboBoxNewBitrate.FormattingEnabled = true;
            this.comboBoxNewBitrate.Items.AddRange(new object[] {
            "10",
            "20",
            "50",
            "125",
            "250",
            "500",
            "800",
            "1000"});
            this.comboBoxNewBitrate.Location = new System.Drawing.Point(150, 12);
            this.comboBoxNewBitrate.Name = "comboBoxNewBitrate";
            this.comboBoxNewBitrate.Size = new System.Drawing.Size(84, 21);
            this.comboBoxNewBitrate.TabIndex = 16;
            this.comboBoxNewBitrate.Text = "1000";
            // 
            // tabPageVMM
            // 
            this.tabPageVMM.Controls.Add(this.buttonStopVmm);
            this.tabPageVMM.Controls.Add(this.buttonStartVmm);
            this.tabPageVMM.Controls.Add(this.buttonEraseVmm);
            this.tabPageVMM.Controls.Add(this.buttonStopVmmUpload);
            this.tabPageVMM.Controls.Add(this.buttonStartVmmUpload);
            this.tabPageVMM.Controls.Add(this.label7);
            this.tabPageVMM.Controls.Add(this.button14);
            this.tabPageVMM.Controls.Add(this.textBoxVmm);
            this.tabPageVMM.Location = new System.Drawing.Point(4, 22);
            this.tabPageVMM.Name = "tabPageVMM";
            this.tabPageVMM.Padding = new System.Windows.Forms.Padding(3);
            this.tabPageVMM.Size = new System.Drawing.Size(485, 166);
            this.tabPageVMM.TabIndex = 11;
            this.tabPageVMM.Text = "NanoJ";
            this.tabPageVMM.UseVisualStyleBackColor = true;
            // 
            // buttonStopVmm
            // 
            this.buttonStopVmm.Location = new System.Drawing.Point(352, 108);
            this.buttonStopVmm.Name = "buttonStopVmm";
            this.buttonStopVmm.Size = new System.Drawing.Size(127, 23);
            this.buttonStopVmm.TabIndex = 54;
            this.buttonStopVmm.Text = "Stop NanoJ-Program";
            this.buttonStopVmm.UseVisualStyleBackColor = true;
            this.buttonStopVmm.Click += new System.EventHandler(this.buttonStopVmm_Click_1);
            // 
            // buttonStartVmm
            // 
            this.buttonStartVmm.Location = new System.Drawing.Point(352, 79);
            this.buttonStartVmm.Name = "buttonStartVmm";
            this.buttonStartVmm.Size = new System.Drawing.Size(127, 23);
            this.buttonStartVmm.TabIndex = 53;
            this.buttonStartVmm.Text = "Start NanoJ-Program";
            this.buttonStartVmm.UseVisualStyleBackColor = true;
            this.buttonStartVmm.Click += new System.EventHandler(this.buttonStartVmm_Click_1);
            // 
            // buttonEraseVmm
            // 
            this.buttonEraseVmm.Location = new System.Drawing.Point(352, 137);
            this.buttonEraseVmm.Name = "buttonEraseVmm";
            this.buttonEraseVmm.Size = new System.Drawing.Size(127, 23);
            this.buttonEraseVmm.TabIndex = 52;
            this.buttonEraseVmm.Text = "Erase NanoJ-Program";
            this.buttonEraseVmm.UseVisualStyleBackColor = true;
            this.buttonEraseVmm.Click += new System.EventHandler(this.button1_Click_2);
            // 
            // buttonStopVmmUpload
            // 
            this.buttonStopVmmUpload.Enabled = false;
            this.buttonStopVmmUpload.Location = new System.Drawing.Point(145, 137);
            this.buttonStopVmmUpload.Name = "buttonStopVmmUpload";
            this.buttonStopVmmUpload.Size = new System.Drawing.Size(75, 23);
            this.buttonStopVmmUpload.TabIndex = 36;
            this.buttonStopVmmUpload.Text = "Stop";
            this.buttonStopVmmUpload.UseVisualStyleBackColor = true;
            this.buttonStopVmmUpload.Click += new System.EventHandler(this.buttonStopVmm_Click);
            // 
            // buttonStartVmmUpload
            // 
            this.buttonStartVmmUpload.Location = new System.Drawing.Point(9, 137);
            this.buttonStartVmmUpload.Name = "buttonStartVmmUpload";
            this.buttonStartVmmUpload.Size = new System.Drawing.Size(130, 23);
            this.buttonStartVmmUpload.TabIndex = 35;
            this.buttonStartVmmUpload.Text = "Upload NanoJ-Program";
            this.buttonStartVmmUpload.UseVisualStyleBackColor = true;
            this.buttonStartVmmUpload.Click += new System.EventHandler(this.buttonStartVmm_Click);
            // 
            // label7
            // 
            this.label7.AutoSize = true;
            this.label7.Location = new System.Drawing.Point(6, 13);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(133, 13);
            this.label7.TabIndex = 9;
            this.label7.Text = "NanoJ-Program to upload: ";
            // 
            // button14
            // 
            this.button14.Location = new System.Drawing.Point(453, 10);
            this.button14.Name = "button14";
            this.button14.Size = new System.Drawing.Size(26, 20);
            this.button14.TabIndex = 8;
            this.button14.Text = "...";
            this.button14.UseVisualStyleBackColor = true;
            this.button14.Click += new System.EventHandler(this.button14_Click);
            // 
            // textBoxVmm
            // 
            this.textBoxVmm.BackColor = System.Drawing.SystemColors.Window;
            this.textBoxVmm.Location = new System.Drawing.Point(145, 10);
            this.textBoxVmm.Name = "textBoxVmm";
            this.textBoxVmm.Size = new System.Drawing.Size(302, 20);
            this.textBoxVmm.TabIndex = 7;
            // 
            // tabPageVersion
            // 
            this.tabPageVersion.Controls.Add(this.label35);
            this.tabPageVersion.Controls.Add(this.textBoxProductId);
            this.tabPageVersion.Controls.Add(this.label34);
            this.tabPageVersion.Controls.Add(this.textBoxTcVersion);
            this.tabPageVersion.Controls.Add(this.label33);
            this.tabPageVersion.Controls.Add(this.textBoxBlVersion);
            this.tabPageVersion.Controls.Add(this.label32);
            this.tabPageVersion.Controls.Add(this.textBoxHwVersion);
            this.tabPageVersion.Controls.Add(this.buttonStopVersion);
            this.tabPageVersion.Controls.Add(this.buttonStartVersion);
            this.tabPageVersion.Location = new System.Drawing.Point(4, 22);
            this.tabPageVersion.Name = "tabPageVersion";
            this.tabPageVersion.Padding = new System.Windows.Forms.Padding(3);
            this.tabPageVersion.Size = new System.Drawing.Size(485, 166);
            this.tabPageVersion.TabIndex = 12;
            this.tabPageVersion.Text = "Version";
            this.tabPageVersion.UseVisualStyleBackColor = true;
            // 
            // label35
            // 
            this.label35.AutoSize = true;
            this.label35.Location = new System.Drawing.Point(6, 12);
            this.label35.Name = "label35";
            this.label35.Size = new System.Drawing.Size(61, 13);
            this.label35.TabIndex = 46;
            this.label35.Text = "Product ID:";
            // 
            // textBoxProductId
            // 
            this.textBoxProductId.BackColor = System.Drawing.SystemColors.Window;
            this.textBoxProductId.Location = new System.Drawing.Point(106, 9);
            this.textBoxProductId.Name = "textBoxProductId";
            this.textBoxProductId.ReadOnly = true;
            this.textBoxProductId.Size = new System.Drawing.Size(366, 20);
            this.textBoxProductId.TabIndex = 45;
            // 
            // label34
            // 
            this.label34.AutoSize = true;
            this.label34.Location = new System.Drawing.Point(6, 90);
            this.label34.Name = "label34";
            this.label34.Size = new System.Drawing.Size(172, 13);
            this.label34.TabIndex = 44;
            this.label34.Text = "TeamCity Bootloader Release-Tag:";
            // 
            // textBoxTcVersion
            // 
            this.textBoxTcVersion.BackColor = System.Drawing.SystemColors.Window;
            this.textBoxTcVersion.Location = new System.Drawing.Point(184, 87);
            this.textBoxTcVersion.Name = "textBoxTcVersion";
            this.textBoxTcVersion.ReadOnly = true;
            this.textBoxTcVersion.Size = new System.Drawing.Size(288, 20);
            this.textBoxTcVersion.TabIndex = 43;
            // 
            // label33
            // 
            this.label33.AutoSize = true;
            this.label33.Location = new System.Drawing.Point(6, 64);
            this.label33.Name = "label33";
            this.label33.Size = new System.Drawing.Size(99, 13);
            this.label33.TabIndex = 42;
            this.label33.Text = "Bootloader Version:";
            // 
            // textBoxBlVersion
            // 
            this.textBoxBlVersion.BackColor = System.Drawing.SystemColors.Window;
            this.textBoxBlVersion.Location = new System.Drawing.Point(106, 61);
            this.textBoxBlVersion.Name = "textBoxBlVersion";
            this.textBoxBlVersion.ReadOnly = true;
            this.textBoxBlVersion.Size = new System.Drawing.Size(366, 20);
            this.textBoxBlVersion.TabIndex = 41;
            // 
            // label32
            // 
            this.label32.AutoSize = true;
            this.label32.Location = new System.Drawing.Point(6, 38);
            this.label32.Name = "label32";
            this.label32.Size = new System.Drawing.Size(94, 13);
            this.label32.TabIndex = 40;
            this.label32.Text = "Hardware Version:";
            // 
            // textBoxHwVersion
            // 
            this.textBoxHwVersion.BackColor = System.Drawing.SystemColors.Window;
            this.textBoxHwVersion.Location = new System.Drawing.Point(106, 35);
            this.textBoxHwVersion.Name = "textBoxHwVersion";
            this.textBoxHwVersion.ReadOnly = true;
            this.textBoxHwVersion.Size = new System.Drawing.Size(366, 20);
            this.textBoxHwVersion.TabIndex = 39;
            // 
            // buttonStopVersion
            // 
            this.buttonStopVersion.Enabled = false;
            this.buttonStopVersion.Location = new System.Drawing.Point(90, 137);
            this.buttonStopVersion.Name = "buttonStopVersion";
            this.buttonStopVersion.Size = new System.Drawing.Size(75, 23);
            this.buttonStopVersion.TabIndex = 38;
            this.buttonStopVersion.Text = "Stop";
            this.buttonStopVersion.UseVisualStyleBackColor = true;
            this.buttonStopVersion.Click += new System.EventHandler(this.buttonStopVersion_Click);
            // 
            // buttonStartVersion
            // 
            this.buttonStartVersion.Location = new System.Drawing.Point(9, 137);
            this.buttonStartVersion.Name = "buttonStartVersion";
            this.buttonStartVersion.Size = new System.Drawing.Size(75, 23);
            this.buttonStartVersion.TabIndex = 37;
            this.buttonStartVersion.Text = "Start";
            this.buttonStartVersion.UseVisualStyleBackColor = true;
            this.buttonStartVersion.Click += new System.EventHandler(this.buttonStartVersion_Click);
            // 
            // tabPageOd
            // 
            this.tabPageOd.Controls.Add(this.label37);
            this.tabPageOd.Controls.Add(this.textBoxReadout);
            this.tabPageOd.Controls.Add(this.button13);
            this.tabPageOd.Controls.Add(this.button15);
            this.tabPageOd.Controls.Add(this.button1);
            this.tabPageOd.Controls.Add(this.button17);
            this.tabPageOd.Controls.Add(this.label36);
            this.tabPageOd.Controls.Add(this.textBoxValue);
            this.tabPageOd.Controls.Add(this.label22);
            this.tabPageOd.Controls.Add(this.label19);
            this.tabPageOd.Controls.Add(this.textBoxSubindex);
            this.tabPageOd.Controls.Add(this.textBoxIndex);
            this.tabPageOd.Location = new System.Drawing.Point(4, 22);
            this.tabPageOd.Name = "tabPageOd";
            this.tabPageOd.Padding = new System.Windows.Forms.Padding(3);
            this.tabPageOd.Size = new System.Drawing.Size(485, 166);
            this.tabPageOd.TabIndex = 13;
            this.tabPageOd.Text = "OD Access";
            this.tabPageOd.UseVisualStyleBackColor = true;
            // 
            // label37
            // 
            this.label37.AutoSize = true;
            this.label37.Location = new System.Drawing.Point(8, 91);
            this.label37.Name = "label37";
            this.label37.Size = new System.Drawing.Size(77, 13);
            this.label37.TabIndex = 64;
            this.label37.Text = "Readout value";
            // 
            // textBoxReadout
            // 
            this.textBoxReadout.Location = new System.Drawing.Point(102, 88);
            this.textBoxReadout.Name = "textBoxReadout";
            this.textBoxReadout.ReadOnly = true;
            this.textBoxReadout.Size = new System.Drawing.Size(119, 20);
            this.textBoxReadout.TabIndex = 63;
            // 
            // button13
            // 
            this.button13.Location = new System.Drawing.Point(189, 137);
            this.button13.Name = "button13";
            this.button13.Size = new System.Drawing.Size(91, 23);
            this.button13.TabIndex = 62;
            this.button13.Text = "Read String";
            this.button13.UseVisualStyleBackColor = true;
            this.button13.Click += new System.EventHandler(this.button13_Click_1);
            // 
            // button15
            // 
            this.button15.Location = new System.Drawing.Point(404, 137);
            this.button15.Name = "button15";
            this.button15.Size = new System.Drawing.Size(75, 23);
            this.button15.TabIndex = 61;
            this.button15.Text = "Stop";
            this.button15.UseVisualStyleBackColor = true;
            this.button15.Click += new System.EventHandler(this.button15_Click);
            // 
            // button1
            // 
            this.button1.Location = new System.Drawing.Point(11, 137);
            this.button1.Name = "button1";
            this.button1.Size = new System.Drawing.Size(75, 23);
            this.button1.TabIndex = 60;
            this.button1.Text = "Write";
            this.button1.UseVisualStyleBackColor = true;
            this.button1.Click += new System.EventHandler(this.button1_Click_4);
            // 
            // button17
            // 
            this.button17.Location = new System.Drawing.Point(92, 137);
            this.button17.Name = "button17";
            this.button17.Size = new System.Drawing.Size(91, 23);
            this.button17.TabIndex = 59;
            this.button17.Text = "Read Integer";
            this.button17.UseVisualStyleBackColor = true;
            this.button17.Click += new System.EventHandler(this.button17_Click);
            // 
            // label36
            // 
            this.label36.AutoSize = true;
            this.label36.Location = new System.Drawing.Point(8, 65);
            this.label36.Name = "label36";
            this.label36.Size = new System.Drawing.Size(88, 13);
            this.label36.TabIndex = 57;
            this.label36.Text = "Write value (dec)";
            // 
            // textBoxValue
            // 
            this.textBoxValue.Location = new System.Drawing.Point(102, 62);
            this.textBoxValue.Name = "textBoxValue";
            this.textBoxValue.Size = new System.Drawing.Size(52, 20);
            this.textBoxValue.TabIndex = 56;
            this.textBoxValue.Text = "123";
            // 
            // label22
            // 
            this.label22.AutoSize = true;
            this.label22.Location = new System.Drawing.Point(8, 39);
            this.label22.Name = "label22";
            this.label22.Size = new System.Drawing.Size(77, 13);
            this.label22.TabIndex = 54;
            this.label22.Text = "Subindex (hex)";
            // 
            // label19
            // 
            this.label19.AutoSize = true;
            this.label19.Location = new System.Drawing.Point(8, 13);
            this.label19.Name = "label19";
            this.label19.Size = new System.Drawing.Size(59, 13);
            this.label19.TabIndex = 53;
            this.label19.Text = "Index (hex)";
            // 
            // textBoxSubindex
            // 
            this.textBoxSubindex.Location = new System.Drawing.Point(102, 36);
            this.textBoxSubindex.Name = "textBoxSubindex";
            this.textBoxSubindex.Size = new System.Drawing.Size(52, 20);
            this.textBoxSubindex.TabIndex = 52;
            this.textBoxSubindex.Text = "0";
            // 
            // textBoxIndex
            // 
            this.textBoxIndex.Location = new System.Drawing.Point(102, 10);
            this.textBoxIndex.Name = "textBoxIndex";
            this.textBoxIndex.Size = new System.Drawing.Size(52, 20);
            this.textBoxIndex.TabIndex = 51;
            this.textBoxIndex.Text = "6042";
            // 
            // tabPageRecover
            // 
            this.tabPageRecover.Controls.Add(this.checkBoxBootupDetection);
            this.tabPageRecover.Controls.Add(this.label41);
            this.tabPageRecover.Controls.Add(this.textBoxTXBL);
            this.tabPageRecover.Controls.Add(this.label42);
            this.tabPageRecover.Controls.Add(this.textBoxRXBL);
            this.tabPageRecover.Controls.Add(this.label40);
            this.tabPageRecover.Controls.Add(this.buttonRecoverStop);
            this.tabPageRecover.Controls.Add(this.buttonRecoverStart);
            this.tabPageRecover.Controls.Add(this.label39);
            this.tabPageRecover.Location = new System.Drawing.Point(4, 22);
            this.tabPageRecover.Name = "tabPageRecover";
            this.tabPageRecover.Padding = new System.Windows.Forms.Padding(3);
            this.tabPageRecover.Size = new System.Drawing.Size(485, 166);
            this.tabPageRecover.TabIndex = 14;
            this.tabPageRecover.Text = "Recover";
            this.tabPageRecover.UseVisualStyleBackColor = true;
            // 
            // checkBoxBootupDetection
            // 
            this.checkBoxBootupDetection.AutoSize = true;
            this.checkBoxBootupDetection.Checked = true;
            this.checkBoxBootupDetection.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBoxBootupDetection.Location = new System.Drawing.Point(299, 141);
            this.checkBoxBootupDetection.Name = "checkBoxBootupDetection";
            this.checkBoxBootupDetection.Size = new System.Drawing.Size(173, 17);
            this.checkBoxBootupDetection.TabIndex = 46;
            this.checkBoxBootupDetection.Text = "Use bootup-message detection";
            this.checkBoxBootupDetection.UseVisualStyleBackColor = true;
            // 
            // label41
            // 
            this.label41.AutoSize = true;
            this.label41.Location = new System.Drawing.Point(7, 95);
            this.label41.Name = "label41";
            this.label41.Size = new System.Drawing.Size(143, 13);
            this.label41.TabIndex = 45;
            this.label41.Text = "TX-Timeout Bootloader in ms";
            // 
            // textBoxTXBL
            // 
            this.textBoxTXBL.Location = new System.Drawing.Point(156, 92);
            this.textBoxTXBL.Name = "textBoxTXBL";
            this.textBoxTXBL.Size = new System.Drawing.Size(61, 20);
            this.textBoxTXBL.TabIndex = 44;
            this.textBoxTXBL.Text = "2000";
            // 
            // label42
            // 
            this.label42.AutoSize = true;
            this.label42.Location = new System.Drawing.Point(6, 69);
            this.label42.Name = "label42";
            this.label42.Size = new System.Drawing.Size(144, 13);
            this.label42.TabIndex = 43;
            this.label42.Text = "RX-Timeout Bootloader in ms";
            // 
            // textBoxRXBL
            // 
            this.textBoxRXBL.Location = new System.Drawing.Point(156, 66);
            this.textBoxRXBL.Name = "textBoxRXBL";
            this.textBoxRXBL.Size = new System.Drawing.Size(61, 20);
            this.textBoxRXBL.TabIndex = 42;
            this.textBoxRXBL.Text = "2000";
            // 
            // label40
            // 
            this.label40.AutoSize = true;
            this.label40.Location = new System.Drawing.Point(6, 26);
            this.label40.Name = "label40";
            this.label40.Size = new System.Drawing.Size(420, 13);
            this.label40.TabIndex = 41;
            this.label40.Text = "Use this if the firmware is unresponsive and you can not connect to bootloader nor" +
    "mally.";
            // 
            // buttonRecoverStop
            // 
            this.buttonRecoverStop.Enabled = false;
            this.buttonRecoverStop.Location = new System.Drawing.Point(90, 137);
            this.buttonRecoverStop.Name = "buttonRecoverStop";
            this.buttonRecoverStop.Size = new System.Drawing.Size(75, 23);
            this.buttonRecoverStop.TabIndex = 40;
            this.buttonRecoverStop.Text = "Stop";
            this.buttonRecoverStop.UseVisualStyleBackColor = true;
            this.buttonRecoverStop.Click += new System.EventHandler(this.buttonRecoverStop_Click);
            // 
            // buttonRecoverStart
            // 
            this.buttonRecoverStart.Location = new System.Drawing.Point(9, 137);
            this.buttonRecoverStart.Name = "buttonRecoverStart";
            this.buttonRecoverStart.Size = new System.Drawing.Size(75, 23);
            this.buttonRecoverStart.TabIndex = 39;
            this.buttonRecoverStart.Text = "Start";
            this.buttonRecoverStart.UseVisualStyleBackColor = true;
            this.buttonRecoverStart.Click += new System.EventHandler(this.buttonRecoverStart_Click);
            // 
            // label39
            // 
            this.label39.AutoSize = true;
            this.label39.Location = new System.Drawing.Point(6, 13);
            this.label39.Name = "label39";
            this.label39.Size = new System.Drawing.Size(158, 13);
            this.label39.TabIndex = 0;
            this.label39.Text = "Emergency bootloader connect.";
            // 
            // checkBoxExpert
            // 
            this.checkBoxExpert.AutoSize = true;
            this.checkBoxExpert.ForeColor = System.Drawing.Color.Blue;
            this.checkBoxExpert.Location = new System.Drawing.Point(383, 734);
            this.checkBoxExpert.Name = "checkBoxExpert";
            this.checkBoxExpert.Size = new System.Drawing.Size(124, 17);
            this.checkBoxExpert.TabIndex = 32;
            this.checkBoxExpert.Text = "Enable Debug Mode";
            this.checkBoxExpert.UseVisualStyleBackColor = true;
            this.checkBoxExpert.CheckedChanged += new System.EventHandler(this.checkBoxExpert_CheckedChanged);
            // 
            // button4
            // 
            this.button4.Location = new System.Drawing.Point(12, 728);
            this.button4.Name = "button4";
            this.button4.Size = new System.Drawing.Size(75, 23);
            this.button4.TabIndex = 0;
            this.button4.Text = "Clear Text";
            this.button4.UseVisualStyleBackColor = true;
            this.button4.Click += new System.EventHandler(this.button4_Click);
            // 
            // buttonSpi
            // 
            this.buttonSpi.AutoSize = true;
            this.buttonSpi.Location = new System.Drawing.Point(6, 28);
            this.buttonSpi.Name = "buttonSpi";
            this.buttonSpi.Size = new System.Drawing.Size(92, 17);
            this.buttonSpi.TabIndex = 1;
            this.buttonSpi.Text = "SPI (via COM)";
            this.buttonSpi.UseVisualStyleBackColor = true;
            this.buttonSpi.CheckedChanged += new System.EventHandler(this.buttonSpi_CheckedChanged);
            // 
            // buttonUsb
            // 
            this.buttonUsb.AutoSize = true;
            this.buttonUsb.Location = new System.Drawing.Point(6, 52);
            this.buttonUsb.Name = "buttonUsb";
            this.buttonUsb.Size = new System.Drawing.Size(47, 17);
            this.buttonUsb.TabIndex = 2;
            this.buttonUsb.Text = "USB";
            this.buttonUsb.UseVisualStyleBackColor = true;
            this.buttonUsb.CheckedChanged += new System.EventHandler(this.buttonUsb_CheckedChanged);
            // 
            // buttonEther
            // 
            this.buttonEther.AutoSize = true;
            this.buttonEther.Location = new System.Drawing.Point(6, 75);
            this.buttonEther.Name = "buttonEther";
            this.buttonEther.Size = new System.Drawing.Size(65, 17);
            this.buttonEther.TabIndex = 3;
            this.buttonEther.Text = "Ethernet";
            this.buttonEther.UseVisualStyleBackColor = true;
            this.buttonEther.CheckedChanged += new System.EventHandler(this.buttonEther_CheckedChanged);
            // 
            // panelUsb
            // 
            this.panelUsb.Controls.Add(this.button9);
            this.panelUsb.Controls.Add(this.label1);
            this.panelUsb.Controls.Add(this.driveTextbox);
            this.panelUsb.Location = new System.Drawing.Point(157, 8);
            this.panelUsb.Name = "panelUsb";
            this.panelUsb.Size = new System.Drawing.Size(332, 182);
            this.panelUsb.TabIndex = 4;
            this.panelUsb.Visible = false;
            // 
            // button9
            // 
            this.button9.Location = new System.Drawing.Point(121, 15);
            this.button9.Name = "button9";
            this.button9.Size = new System.Drawing.Size(75, 23);
            this.button9.TabIndex = 14;
            this.button9.Text = "Refresh";
            this.button9.UseVisualStyleBackColor = true;
            this.button9.Click += new System.EventHandler(this.button9_Click);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(3, 20);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(35, 13);
            this.label1.TabIndex = 13;
            this.label1.Text = "Drive:";
            // 
            // driveTextbox
            // 
            this.driveTextbox.FormattingEnabled = true;
            this.driveTextbox.Location = new System.Drawing.Point(39, 17);
            this.driveTextbox.Name = "driveTextbox";
            this.driveTextbox.Size = new System.Drawing.Size(66, 21);
            this.driveTextbox.TabIndex = 15;
            // 
            // panelEther
            // 
            this.panelEther.Controls.Add(this.label38);
            this.panelEther.Controls.Add(this.ipAddressTextBox2);
            this.panelEther.Controls.Add(this.maskedTextBoxDefaultMac);
            this.panelEther.Controls.Add(this.radioButtonDefaultMac);
            this.panelEther.Controls.Add(this.label4);
            this.panelEther.Controls.Add(this.macTextBox);
            this.panelEther.Controls.Add(this.nicListBox);
            this.panelEther.Controls.Add(this.radioButtonManualMac);
            this.panelEther.Location = new System.Drawing.Point(157, 8);
            this.panelEther.Name = "panelEther";
            this.panelEther.Size = new System.Drawing.Size(332, 182);
            this.panelEther.TabIndex = 6;
            this.panelEther.Visible = false;
            // 
            // label38
            // 
            this.label38.AutoSize = true;
            this.label38.Location = new System.Drawing.Point(3, 69);
            this.label38.Name = "label38";
            this.label38.Size = new System.Drawing.Size(112, 13);
            this.label38.TabIndex = 31;
            this.label38.Text = "IP address (if existing):";
            // 
            // ipAddressTextBox2
            // 
            this.ipAddressTextBox2.Location = new System.Drawing.Point(163, 66);
            this.ipAddressTextBox2.Name = "ipAddressTextBox2";
            this.ipAddressTextBox2.Size = new System.Drawing.Size(102, 20);
            this.ipAddressTextBox2.TabIndex = 30;
            this.ipAddressTextBox2.TextMaskFormat = System.Windows.Forms.MaskFormat.IncludePromptAndLiterals;
            // 
            // maskedTextBoxDefaultMac
            // 
            this.maskedTextBoxDefaultMac.Location = new System.Drawing.Point(163, 10);
            this.maskedTextBoxDefaultMac.Mask = "AA-AA-AA-AA-AA-AA";
            this.maskedTextBoxDefaultMac.Name = "maskedTextBoxDefaultMac";
            this.maskedTextBoxDefaultMac.ReadOnly = true;
            this.maskedTextBoxDefaultMac.Size = new System.Drawing.Size(102, 20);
            this.maskedTextBoxDefaultMac.TabIndex = 10;
            this.maskedTextBoxDefaultMac.Text = "44AAE8000000";
            this.maskedTextBoxDefaultMac.TextMaskFormat = System.Windows.Forms.MaskFormat.IncludePromptAndLiterals;
            // 
            // radioButtonDefaultMac
            // 
            this.radioButtonDefaultMac.AutoSize = true;
            this.radioButtonDefaultMac.Checked = true;
            this.radioButtonDefaultMac.Location = new System.Drawing.Point(6, 11);
            this.radioButtonDefaultMac.Name = "radioButtonDefaultMac";
            this.radioButtonDefaultMac.Size = new System.Drawing.Size(146, 17);
            this.radioButtonDefaultMac.TabIndex = 8;
            this.radioButtonDefaultMac.TabStop = true;
            this.radioButtonDefaultMac.Text = "Use default MAC-Address";
            this.radioButtonDefaultMac.UseVisualStyleBackColor = true;
            this.radioButtonDefaultMac.CheckedChanged += new System.EventHandler(this.radioButtonDefaultMac_CheckedChanged);
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(3, 108);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(282, 13);
            this.label4.TabIndex = 7;
            this.label4.Text = "Network interface where motion controller is connected to:";
            // 
            // macTextBox
            // 
            this.macTextBox.Location = new System.Drawing.Point(163, 36);
            this.macTextBox.Mask = "AA-AA-AA-AA-AA-AA";
            this.macTextBox.Name = "macTextBox";
            this.macTextBox.Size = new System.Drawing.Size(102, 20);
            this.macTextBox.TabIndex = 7;
            this.macTextBox.Text = "44AAE8";
            this.macTextBox.TextMaskFormat = System.Windows.Forms.MaskFormat.IncludePromptAndLiterals;
            this.macTextBox.TextChanged += new System.EventHandler(this.macTextBox_TextChanged);
            // 
            // nicListBox
            // 
            this.nicListBox.FormattingEnabled = true;
            this.nicListBox.Location = new System.Drawing.Point(6, 124);
            this.nicListBox.Name = "nicListBox";
            this.nicListBox.Size = new System.Drawing.Size(321, 56);
            this.nicListBox.TabIndex = 7;
            this.nicListBox.SelectedIndexChanged += new System.EventHandler(this.nicListBox_SelectedIndexChanged);
            // 
            // radioButtonManualMac
            // 
            this.radioButtonManualMac.AutoSize = true;
            this.radioButtonManualMac.Location = new System.Drawing.Point(6, 37);
            this.radioButtonManualMac.Name = "radioButtonManualMac";
            this.radioButtonManualMac.Size = new System.Drawing.Size(151, 17);
            this.radioButtonManualMac.TabIndex = 9;
            this.radioButtonManualMac.Text = "Use manual MAC-Address:";
            this.radioButtonManualMac.UseVisualStyleBackColor = true;
            this.radioButtonManualMac.CheckedChanged += new System.EventHandler(this.radioButtonManualMac_CheckedChanged);
            // 
            // panelSpi
            // 
            this.panelSpi.Controls.Add(this.buttonPortrefresh);
            this.panelSpi.Controls.Add(this.label13);
            this.panelSpi.Controls.Add(this.comboBoxPorts);
            this.panelSpi.Controls.Add(this.comboBoxBaudRate);
            this.panelSpi.Controls.Add(this.label14);
            this.panelSpi.Location = new System.Drawing.Point(157, 8);
            this.panelSpi.Name = "panelSpi";
            this.panelSpi.Size = new System.Drawing.Size(332, 182);
            this.panelSpi.TabIndex = 5;
            // 
            // buttonPortrefresh
            // 
            this.buttonPortrefresh.Location = new System.Drawing.Point(121, 15);
            this.buttonPortrefresh.Name = "buttonPortrefresh";
            this.buttonPortrefresh.Size = new System.Drawing.Size(52, 23);
            this.buttonPortrefresh.TabIndex = 11;
            this.buttonPortrefresh.Text = "Refresh";
            this.buttonPortrefresh.UseVisualStyleBackColor = true;
            this.buttonPortrefresh.Click += new System.EventHandler(this.buttonPortrefresh_Click);
            // 
            // label13
            // 
            this.label13.AutoSize = true;
            this.label13.Location = new System.Drawing.Point(3, 20);
            this.label13.Name = "label13";
            this.label13.Size = new System.Drawing.Size(29, 13);
            this.label13.TabIndex = 11;
            this.label13.Text = "Port:";
            // 
            // comboBoxPorts
            // 
            this.comboBoxPorts.FormattingEnabled = true;
            this.comboBoxPorts.Location = new System.Drawing.Point(39, 17);
            this.comboBoxPorts.Name = "comboBoxPorts";
            this.comboBoxPorts.Size = new System.Drawing.Size(66, 21);
            this.comboBoxPorts.TabIndex = 12;
            this.comboBoxPorts.SelectedIndexChanged += new System.EventHandler(this.comboBoxPorts_SelectedIndexChanged);
            // 
            // comboBoxBaudRate
            // 
            this.comboBoxBaudRate.DisplayMember = "8";
            this.comboBoxBaudRate.FormattingEnabled = true;
            this.comboBoxBaudRate.Items.AddRange(new object[] {
            "2",
            "4",
            "8",
            "16",
            "32",
            "64",
            "128",
            "256"});
            this.comboBoxBaudRate.Location = new System.Drawing.Point(109, 52);
            this.comboBoxBaudRate.Name = "comboBoxBaudRate";
            this.comboBoxBaudRate.Size = new System.Drawing.Size(43, 21);
            this.comboBoxBaudRate.TabIndex = 14;
            this.comboBoxBaudRate.SelectedIndexChanged += new System.EventHandler(this.comboBoxBaudRate_SelectedIndexChanged);
            // 
            // label14
            // 
            this.label14.AutoSize = true;
            this.label14.Location = new System.Drawing.Point(3, 55);
            this.label14.Name = "label14";
            this.label14.Size = new System.Drawing.Size(100, 13);
            this.label14.TabIndex = 13;
            this.label14.Text = "Baudrate Prescaler:";
            // 
            // openFileDialogUploadFile
            // 
            this.openFileDialogUploadFile.Filter = "Firmware files (*.img;*.fw;*.bin)|*.img;*.fw;*.bin|All files|*.*";
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.radioButtonCan);
            this.groupBox1.Controls.Add(this.buttonSpi);
            this.groupBox1.Controls.Add(this.buttonUsb);
            this.groupBox1.Controls.Add(this.buttonEther);
            this.groupBox1.Controls.Add(this.buttonCheckConnection);
            this.groupBox1.Controls.Add(this.buttonCheckStop);
            this.groupBox1.Controls.Add(this.panelUsb);
            this.groupBox1.Controls.Add(this.panelCan);
            this.groupBox1.Controls.Add(this.panelSpi);
            this.groupBox1.Controls.Add(this.panelEther);
            this.groupBox1.Location = new System.Drawing.Point(12, 104);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(495, 196);
            this.groupBox1.TabIndex = 10;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Connection";
            this.groupBox1.Enter += new System.EventHandler(this.groupBox1_Enter);
            // 
            // radioButtonCan
            // 
            this.radioButtonCan.AutoSize = true;
            this.radioButtonCan.Location = new System.Drawing.Point(6, 99);
            this.radioButtonCan.Name = "radioButtonCan";
            this.radioButtonCan.Size = new System.Drawing.Size(87, 17);
            this.radioButtonCan.TabIndex = 35;
            this.radioButtonCan.TabStop = true;
            this.radioButtonCan.Text = "CAN (IXXAT)";
            this.radioButtonCan.UseVisualStyleBackColor = true;
            this.radioButtonCan.CheckedChanged += new System.EventHandler(this.radioButtonCan_CheckedChanged);
            // 
            // buttonCheckConnection
            // 
            this.buttonCheckConnection.Location = new System.Drawing.Point(6, 161);
            this.buttonCheckConnection.Name = "buttonCheckConnection";
            this.buttonCheckConnection.Size = new System.Drawing.Size(123, 29);
            this.buttonCheckConnection.TabIndex = 14;
            this.buttonCheckConnection.Text = "Connect to Bootloader";
            this.buttonCheckConnection.UseVisualStyleBackColor = true;
            this.buttonCheckConnection.Click += new System.EventHandler(this.button1_Click);
            // 
            // buttonCheckStop
            // 
            this.buttonCheckStop.Location = new System.Drawing.Point(6, 161);
            this.buttonCheckStop.Name = "buttonCheckStop";
            this.buttonCheckStop.Size = new System.Drawing.Size(123, 29);
            this.buttonCheckStop.TabIndex = 34;
            this.buttonCheckStop.Text = "Stop";
            this.buttonCheckStop.UseVisualStyleBackColor = true;
            this.buttonCheckStop.Visible = false;
            this.buttonCheckStop.Click += new System.EventHandler(this.buttonCheckStop_Click);
            // 
            // panelCan
            // 
            this.panelCan.Controls.Add(this.label45);
            this.panelCan.Controls.Add(this.textBoxIxxatSerial);
            this.panelCan.Controls.Add(this.label44);
            this.panelCan.Controls.Add(this.textBoxNodeId);
            this.panelCan.Controls.Add(this.label30);
            this.panelCan.Controls.Add(this.comboBoxCanBitrate);
            this.panelCan.Controls.Add(this.label31);
            this.panelCan.Location = new System.Drawing.Point(157, 8);
            this.panelCan.Name = "panelCan";
            this.panelCan.Size = new System.Drawing.Size(332, 182);
            this.panelCan.TabIndex = 15;
            // 
            // label45
            // 
            this.label45.AutoSize = true;
            this.label45.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Underline, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label45.Location = new System.Drawing.Point(3, 93);
            this.label45.Name = "label45";
            this.label45.Size = new System.Drawing.Size(49, 13);
            this.label45.TabIndex = 18;
            this.label45.Text = "Optional:";
            // 
            // textBoxIxxatSerial
            // 
            this.textBoxIxxatSerial.Location = new System.Drawing.Point(214, 90);
            this.textBoxIxxatSerial.Name = "textBoxIxxatSerial";
            this.textBoxIxxatSerial.Size = new System.Drawing.Size(84, 20);
            this.textBoxIxxatSerial.TabIndex = 17;
            // 
            // label44
            // 
            this.label44.AutoSize = true;
            this.label44.Location = new System.Drawing.Point(48, 93);
            this.label44.Name = "label44";
            this.label44.Size = new System.Drawing.Size(160, 13);
            this.label44.TabIndex = 16;
            this.label44.Text = "Serial number of IXXAT Adapter:";
            // 
            // textBoxNodeId
            // 
            this.textBoxNodeId.Location = new System.Drawing.Point(108, 13);
            this.textBoxNodeId.Name = "textBoxNodeId";
            this.textBoxNodeId.Size = new System.Drawing.Size(84, 20);
            this.textBoxNodeId.TabIndex = 15;
            this.textBoxNodeId.Text = "1";
            // 
            // label30
            // 
            this.label30.AutoSize = true;
            this.label30.Location = new System.Drawing.Point(3, 20);
            this.label30.Name = "label30";
            this.label30.Size = new System.Drawing.Size(47, 13);
            this.label30.TabIndex = 11;
            this.label30.Text = "Node ID";
            // 
            // comboBoxCanBitrate
            // 
            this.comboBoxCanBitrate.DisplayMember = "8";
            this.comboBoxCanBitrate.FormattingEnabled = true;
            this.comboBoxCanBitrate.Items.AddRange(new object[] {
            "10",
            "20",
            "50",
            "125",
            "250",
            "500",
            "800",
            "1000"});
            this.comboBoxCanBitrate.Location = new System.Drawing.Point(109, 39);
            this.comboBoxCanBitrate.Name = "comboBoxCanBitrate";
            this.comboBoxCanBitrate.Size = new System.Drawing.Size(84, 21);
            this.comboBoxCanBitrate.TabIndex = 14;
            // 
            // label31
            // 
            this.label31.AutoSize = true;
            this.label31.Location = new System.Drawing.Point(3, 42);
            this.label31.Name = "label31";
            this.label31.Size = new System.Drawing.Size(96, 13);
            this.label31.TabIndex = 13;
            this.label31.Text = "Baudrate in kbits/s";
            // 
            // textBox1
            // 
            this.textBox1.BackColor = System.Drawing.SystemColors.Window;
            this.textBox1.Font = new System.Drawing.Font("Consolas", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.textBox1.Location = new System.Drawing.Point(12, 530);
            this.textBox1.Multiline = true;
            this.textBox1.Name = "textBox1";
            this.textBox1.ReadOnly = true;
            this.textBox1.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.textBox1.Size = new System.Drawing.Size(493, 192);
            this.textBox1.TabIndex = 13;
            this.textBox1.TextChanged += new System.EventHandler(this.textBox1_TextChanged);
            // 
            // openFileDialogKeyFile
            // 
            this.openFileDialogKeyFile.Filter = "Binary files (*.bin)|*.bin|All files|*.*";
            // 
            // pictureBox1
            // 
            this.pictureBox1.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox1.Image")));
            this.pictureBox1.Location = new System.Drawing.Point(12, 12);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new System.Drawing.Size(269, 69);
            this.pictureBox1.TabIndex = 15;
            this.pictureBox1.TabStop = false;
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(333, 41);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(0, 13);
            this.label3.TabIndex = 17;
            // 
            // openFileDialogAnyKC
            // 
            this.openFileDialogAnyKC.FileName = "openFileDialog1";
            // 
            // backgroundWorker1
            // 
            this.backgroundWorker1.WorkerSupportsCancellation = true;
            this.backgroundWorker1.DoWork += new System.ComponentModel.DoWorkEventHandler(this.backgroundWorker1_DoWork);
            this.backgroundWorker1.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.backgroundWorker1_RunWorkerCompleted);
            // 
            // timer1
            // 
            this.timer1.Enabled = true;
            this.timer1.Interval = 1;
            this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
            // 
            // openFileDialogVmm
            // 
            this.openFileDialogVmm.FileName = "openFileDialog1";
            this.openFileDialogVmm.FileOk += new System.ComponentModel.CancelEventHandler(this.openFileDialogVmm_FileOk);
            // 
            // labelVersion
            // 
            this.labelVersion.AutoSize = true;
            this.labelVersion.ForeColor = System.Drawing.SystemColors.ControlDarkDark;
            this.labelVersion.Location = new System.Drawing.Point(138, 733);
            this.labelVersion.Name = "labelVersion";
            this.labelVersion.Size = new System.Drawing.Size(130, 13);
            this.labelVersion.TabIndex = 42;
            this.labelVersion.Text = "NanoFieldbusAPI Version ";
            this.labelVersion.Visible = false;
            // 
            // Form1
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(519, 758);
            this.Controls.Add(this.labelVersion);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.pictureBox1);
            this.Controls.Add(this.textBox1);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.tabControl);
            this.Controls.Add(this.button4);
            this.Controls.Add(this.checkBoxExpert);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MaximumSize = new System.Drawing.Size(535, 796);
            this.MinimumSize = new System.Drawing.Size(535, 796);
            this.Name = "Form1";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.Form1_FormClosing);
            this.Load += new System.EventHandler(this.Form1_Load);
            this.tabControl.ResumeLayout(false);
            this.tabPageOtp.ResumeLayout(false);
            this.tabPageOtp.PerformLayout();
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.tabPageKeychange.ResumeLayout(false);
            this.tabPageKeychange.PerformLayout();
            this.tabPageUpload.ResumeLayout(false);
            this.tabPageUpload.PerformLayout();
            this.tabPageMasterkey.ResumeLayout(false);
            this.tabPageMasterkey.PerformLayout();
            this.tabPageIP.ResumeLayout(false);
            this.tabPageIP.PerformLayout();
            this.tabPageDebug.ResumeLayout(false);
            this.tabPageDebug.PerformLayout();
            this.tabPageTiming.ResumeLayout(false);
            this.tabPageTiming.PerformLayout();
            this.tabPageLogger.ResumeLayout(false);
            this.tabPageLogger.PerformLayout();
            this.tabPageSendAny.ResumeLayout(false);
            this.tabPageSendAny.PerformLayout();
            this.tabPageCan.ResumeLayout(false);
            this.tabPageCan.PerformLayout();
            this.tabPageVMM.ResumeLayout(false);
            this.tabPageVMM.PerformLayout();
            this.tabPageVersion.ResumeLayout(false);
            this.tabPageVersion.PerformLayout();
            this.tabPageOd.ResumeLayout(false);
            this.tabPageOd.PerformLayout();
            this.tabPageRecover.ResumeLayout(false);
            this.tabPageRecover.PerformLayout();
            this.panelUsb.ResumeLayout(false);
            this.panelUsb.PerformLayout();
            this.panelEther.ResumeLayout(false);
            this.panelEther.PerformLayout();
            this.panelSpi.ResumeLayout(false);
            this.panelSpi.PerformLayout();
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.panelCan.ResumeLayout(false);
            this.panelCan.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
    }
}
