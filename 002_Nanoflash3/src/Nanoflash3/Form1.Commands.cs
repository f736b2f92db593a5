/*
 * Handles the form events that set up a connection to a device bootloader and start long-running
 * jobs on it. Most start handlers first check their input. They then call InitializeDll, which
 * builds a fresh NanoAPI with loggers, progress display and a bootloader for the chosen connection
 * type (Ethernet, SPI, FAT or CAN), and SetSettings copies timing values into that bootloader's
 * configuration. Next the handler disables the start buttons, enables the matching stop button,
 * puts any inputs into backgroundWorkerArguments and starts backgroundWorker1 with a command
 * string such as "upload" or "keychange". Stop handlers call StopWork and CancelAsync. Selection
 * events and LoadSettings keep the shared fields blConnectionType, mac, nic, blcom, kccom,
 * version, baud and subCmd in step with the controls.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using System.IO.Ports;
using NanoDll;
using System.IO;
using System.Reflection;
using System.Security.Principal;
using System.Runtime.InteropServices;
using System.Diagnostics;
using NanoLogger;

using static Lanbenia.Helper;

namespace Nanoflash3
{
	public partial class Form1 : Form
	{
        //#################################################
        //############## BasicCommands ####################
        //#################################################
        private void buttonOpenFileDialog_Click(object sender, EventArgs e) {
            // The dialog filter depends on blConnectionType: only Ethernet accepts both .img and
            // .fw, and FAT expects .bin. If blConnectionType matches none of the four strings, the
            // filter keeps whatever value it had before.
            if (blConnectionType == "ETHERNET") openFileDialogUploadFile.Filter = "Firmware files (*.img;*.fw)|*.img;*.fw|All files|*.*";
            if (blConnectionType == "SPI") openFileDialogUploadFile.Filter = "Firmware files (*.fw)|*.fw|All files|*.*";
            if (blConnectionType == "FAT") openFileDialogUploadFile.Filter = "Firmware files (*.bin)|*.bin|All files|*.*";
            if (blConnectionType == "CAN") openFileDialogUploadFile.Filter = "Firmware files (*.fw)|*.fw|All files|*.*";
            if (openFileDialogUploadFile.InitialDirectory == "") openFileDialogUploadFile.InitialDirectory = Directory.GetCurrentDirectory();
            // The dialog result is not checked, so textBoxUploadFile receives whatever FileName
            // holds after the dialog closes.
            openFileDialogUploadFile.ShowDialog();
            if (openFileDialogUploadFile.FileName != "") openFileDialogUploadFile.InitialDirectory = Path.GetDirectoryName(openFileDialogUploadFile.FileName);
            textBoxUploadFile.Text = openFileDialogUploadFile.FileName;
        }
        private void buttonPortrefresh_Click(object sender, EventArgs e) {
            comboBoxPorts.Items.Clear();
            // The list is cleared and rebuilt from the ports present right now, for example
            // "COM3". comboBoxPorts_SelectedIndexChanged then copies the chosen name into blcom,
            // which the SPI bootloader uses.
            comboBoxPorts.Items.AddRange(SerialPort.GetPortNames());
        }
        private void button9_Click(object sender, EventArgs e) {
            // Rescans the drives through RefreshUsbDriveList.
            RefreshUsbDriveList();
        }

        /// <summary>
        /// With ask true the user is asked first, and answering No does nothing. With ask false the
        /// relaunch is tried without asking. In both cases nothing happens if the process already
        /// runs in the Administrator role. The relaunch starts the executing assembly with the
        /// "runas" verb, which brings up the Windows elevation prompt.
        /// </summary>
        private void GetAdminRights(bool ask = true) {
            if (ask) {
                if (MessageBox.Show("Application can only communicate with bootloader via Ethernet when running in administrator mode. Restart application as administrator?", "NanoFlash 3", MessageBoxButtons.YesNo, MessageBoxIcon.Error) == DialogResult.Yes) {
                    WindowsPrincipal principal = new WindowsPrincipal(WindowsIdentity.GetCurrent());
                    bool hasAdministrativeRight = principal.IsInRole(WindowsBuiltInRole.Administrator);
                    if (!hasAdministrativeRight) {
                        string changeToAdmin = Assembly.GetExecutingAssembly().Location;
                        ProcessStartInfo startInfo = new ProcessStartInfo();
                        startInfo.Verb = "runas";
                        startInfo.FileName = changeToAdmin;
                        try {
                            // Application.Exit runs only if Process.Start returned normally. If
                            // the user declines elevation, Process.Start throws Win32Exception,
                            // the empty catch absorbs it, and this instance keeps running without
                            // administrator rights.
                            Process.Start(startInfo);
                            Application.Exit();
                        } catch (System.ComponentModel.Win32Exception) { }
                    }
                }
            } else {
                //assumed that we need admin when connection is changed
                WindowsPrincipal principal = new WindowsPrincipal(WindowsIdentity.GetCurrent());
                // Same elevation check and relaunch as the branch above, but without the question
                // to the user.
                bool hasAdministrativeRight = principal.IsInRole(WindowsBuiltInRole.Administrator);
                if (!hasAdministrativeRight) {
                    string changeToAdmin = Assembly.GetExecutingAssembly().Location;
                    ProcessStartInfo startInfo = new ProcessStartInfo();
                    startInfo.Verb = "runas";
                    startInfo.FileName = changeToAdmin;
                    try {
                        Process.Start(startInfo);
                        Application.Exit();
                    } catch (System.ComponentModel.Win32Exception) { }
                }
            }
        }
        

        //#################################################
        //############## Functions ########################
        //#################################################
        /// <summary>
        /// This function initializes the NanoDLL used for all communication with the device, depending of the chosen connection type(Ethernet, Spi etc.)
        /// </summary>
        /// <returns>False when the function encounters an error. </returns>
        private bool InitializeDll(string bootloaderTransmitTimeoutMs = null, string bootloaderReceiveTimeoutMs = null, string maximalSendingAttemptsBootloader = null, string maximalSendingAttemptsOdAccess = null, string bootupMessageIsValid = null) {
            try {
                // On Ethernet, a user without administrator rights is offered a restart. If they
                // decline, initialization still goes on without elevation.
                if (blConnectionType == "ETHERNET" && !IsAdministrator()) {
                    GetAdminRights();
                }
                String macDigits;
                string drive;
                if (driveTextbox.Text.Length == 0)
                {
                    drive = "X";
                }
                else
                {
                    drive = driveTextbox.Text; 
                }
                if (blConnectionType == "ETHERNET") {
                    // Keeps characters 0-1, 3-4, 6-7, 9-10, 12-13 and 15-16 and drops the
                    // separators between them. For example "00:1A:2B:3C:4D:5E" becomes
                    // "001A2B3C4D5E". The text must be at least 17 characters long, and only
                    // LanbeniaException is caught below.
                    macDigits = mac[0].ToString() + mac[1].ToString() + mac[3].ToString() + mac[4].ToString() + mac[6].ToString() + mac[7].ToString()
                        + mac[9].ToString() + mac[10].ToString() + mac[12].ToString() + mac[13].ToString() + mac[15].ToString() + mac[16].ToString();
                    // Any underscore among the twelve kept characters rejects the address before
                    // hex conversion is tried.
                    if (macDigits.Contains("_")) {
                        textBox1.Text += "Error: invalid MAC-Address!\r\n";
                        return false;
                    }
                    // A null result from StringToByteArray is treated as an invalid MAC as well.
                    // The converted bytes are not kept; the text in mac is what goes to
                    // InitEthernetBootloader.
                    if (Lanbenia.Helper.StringToByteArray(macDigits) == null) {
                        textBox1.Text += "Error: invalid MAC-Address!\r\n";
                        return false;
                    }
                }
                // Each call replaces nanoDll with a new NanoAPI, so loggers, progress display and
                // bootloader setup from an earlier run are not carried over.
                nanoDll = new NanoAPI();
                // logLevel is a bit mask. Each checked box ORs in its flag, so checking the
                // application and debug boxes sets both bits. The mask applies to the on-screen
                // logger and to the first log file.
                ushort logLevel = 0;
                if (checkBoxLogBL.Checked) logLevel |= Lanbenia.Logger.APPLICATION;
                if (checkBoxLogLY.Checked) logLevel |= Lanbenia.Logger.LAYER;
                if (checkBoxLogHW.Checked) logLevel |= Lanbenia.Logger.HARDWARE;
                if (checkBoxLogTR.Checked) logLevel |= Lanbenia.Logger.TRANSMISSION;
                if (checkBoxLogST.Checked) logLevel |= Lanbenia.Logger.STACK;
                if (checkBoxLogDB.Checked) logLevel |= Lanbenia.Logger.DEBUG;
                if (checkBoxLogCan.Checked) logLevel |= Lanbenia.Logger.DEBUG_CAN;
                if (checkBoxLogDBErr.Checked) logLevel |= Lanbenia.Logger.DEBUG_ERR;
                if (checkBoxDisplay.Checked) nanoDll.AttachLogger(new LoggerTextbox(textBox1, logLevel));
                if (checkBoxLogDisplay.Checked) nanoDll.AttachLogger(new LogFileWriter(textBoxLogfile2.Text, logLevel, true, false));
                // The log file named in textBoxLogfile always gets the TRANSMISSION level alone,
                // whatever the log-level checkboxes say. Button handlers further down delete and
                // open this same file.
                if (checkBoxLogfile.Checked) nanoDll.AttachLogger(new LogFileWriter(textBoxLogfile.Text, Lanbenia.Logger.TRANSMISSION, false, true));
                // Progress from the DLL goes to progressBar1.
                nanoDll.AttachUserInterface(new UserInterfaceForms(progressBar1));
                InsertNewlineToLogfile();
                if (blConnectionType == "ETHERNET") {
                    // If no current IP address is available, the method returns false before any
                    // bootloader is set up. getIpAddressCurrent is called twice: once for this
                    // check and once for the value passed on.
                    if (getIpAddressCurrent() == null) {
                        return false;
                    }
                    // nic holds the entry from m_IdxList as text, and it is turned back into an
                    // integer here.
                    nanoDll.InitEthernetBootloader(mac, Convert.ToInt32(nic), getIpAddressCurrent());
                }
                if (blConnectionType == "SPI") {
                    // SPI uses the port name held in blcom, the busy-waiting time and thread sleep
                    // time from the text boxes, and the baud value set by comboBoxBaudRate.
                    nanoDll.InitSPIBootloader(blcom, Convert.ToUInt16(textBoxSpiBusyWaitingTime.Text), Convert.ToUInt16(textBoxThreadsleep.Text), (UInt16)baud);

                }
                if (blConnectionType == "FAT") {
                    nanoDll.InitUsbBootloader(drive[0]);
                }
                if (blConnectionType == "CAN") {
                    // CAN takes the bitrate from the combo box, the node ID, the IXXAT adapter
                    // constant, the value in textBox2 and the adapter serial number. SetSettings
                    // also reads textBox2, for maximalSendingAttemptsBootloader.
                    nanoDll.InitCanBootloader(Convert.ToUInt32(comboBoxCanBitrate.Text), System.Convert.ToUInt32(textBoxNodeId.Text), 
                        NanoAPI.CAN_ADAPTER_IXXAT, Convert.ToUInt32(textBox2.Text), textBoxIxxatSerial.Text);
                }
                // The parameters are passed through unchanged. Every call in this file passes
                // none, so the button handlers always use the text box values.
                SetSettings(bootloaderTransmitTimeoutMs, bootloaderReceiveTimeoutMs, maximalSendingAttemptsBootloader, maximalSendingAttemptsOdAccess, bootupMessageIsValid);
                return true;
            } catch (Lanbenia.LanbeniaException d) {
                // The exception message always goes to the log box. The stack trace is added only
                // when checkBoxShowErrorStack is checked.
                textBox1.Text += d.Message + "\r\n";
                if (checkBoxShowErrorStack.Checked) {
                    textBox1.Text += "Stack:\r\n";
                    textBox1.Text += d.GetStackTrace(true) + "\r\n";
                }
                return false;
            }
        }
        /// <summary>
        /// Changes the parameters of the bootloader for this session
        /// </summary>
        private void SetSettings(string bootloaderTransmitTimeoutMs = null, string bootloaderReceiveTimeoutMs = null, 
            string maximalSendingAttemptsBootloader = null, string maximalSendingAttemptsOdAccess = null,
            string bootupMessageIsValid = null) {
            // Loops over every key in the bootloader configuration and matches keys by how they
            // end, so a key with any prefix ending in one of these names is changed. If several
            // keys match the same name, each of them is set.
            Lanbenia.ConfigurationTypes typesBootloader = new Lanbenia.ConfigurationTypes(nanoDll.nano.GetBootloaderConfiguration());
            foreach (System.Collections.DictionaryEntry parameterEntry in typesBootloader.GetTypes()) {
                if (parameterEntry.Key.ToString().EndsWith("bootloaderProtocolVersion")) {
                    // Any version text other than "0x0200", including an empty one, gives 256.
                    nanoDll.nano.ChangeBootloaderParameter(parameterEntry.Key.ToString(), version == "0x0200" ? 512.ToString() : 256.ToString()); //v2.00 = 512, v1.00 = 256
                }
                if (parameterEntry.Key.ToString().EndsWith("maximalSendingAttemptsBootloader")) {
                    // A null argument falls back to the text box value. For example,
                    // InitializeDll() with no arguments uses textBox2.Text.
                    nanoDll.nano.ChangeBootloaderParameter(parameterEntry.Key.ToString(), 
                        maximalSendingAttemptsBootloader == null ? textBox2.Text : maximalSendingAttemptsBootloader);
                }
                if (parameterEntry.Key.ToString().EndsWith("Bootloader_Hardware_transmitTimeout")) {
                    nanoDll.nano.ChangeBootloaderParameter(parameterEntry.Key.ToString(), 
                        bootloaderTransmitTimeoutMs == null ? textBoxBLTXTimeout.Text : bootloaderTransmitTimeoutMs);
                }
                if (parameterEntry.Key.ToString().EndsWith("Bootloader_Hardware_receiveTimeout"))
                {
                    nanoDll.nano.ChangeBootloaderParameter(parameterEntry.Key.ToString(), 
                        bootloaderReceiveTimeoutMs == null ? textBoxBLRXTimeout.Text : bootloaderReceiveTimeoutMs);
                }
                if (parameterEntry.Key.ToString().EndsWith("bootupMessageDetection"))
                {
                    // Boot-up message detection always follows the checkbox; no parameter can
                    // override it.
                    nanoDll.nano.ChangeBootloaderParameter(parameterEntry.Key.ToString(), checkBoxBootupDetection.Checked ? "true" : "false");
                }
                // The last two parameters are changed only when an argument is given. Otherwise
                // the value already in the configuration stays as it is.
                if (maximalSendingAttemptsOdAccess != null && parameterEntry.Key.ToString().EndsWith("maximalSendingAttemptsOdAccess"))
                {
                    nanoDll.nano.ChangeBootloaderParameter(parameterEntry.Key.ToString(), maximalSendingAttemptsOdAccess);
                }
                if (bootupMessageIsValid != null && parameterEntry.Key.ToString().EndsWith("bootupMessageIsValid"))
                {
                    nanoDll.nano.ChangeBootloaderParameter(parameterEntry.Key.ToString(), bootupMessageIsValid);
                }
            }
        }
        /// <summary>
        /// Creates the keychanger and hands it the Timing tab's KC values and the protocol version,
        /// which exist only in the keychanger's configuration.
        /// </summary>
        private void InitKeychanger(string comPort, Lanbenia.BootloaderBus bootloaderBus) {
            // The keys here are full names set directly, not matched by suffix as in SetSettings.
            // nanoDll must already be set by InitializeDll, so callers run that first. The
            // protocol version uses the same 512/256 rule as SetSettings.
            nanoDll.InitKeychanger(comPort, bootloaderBus);
            nanoDll.nano.ChangeKeychangerParameter("Keychanger_Hardware_transmitTimeout", textBoxKCTXTimeout.Text);
            nanoDll.nano.ChangeKeychangerParameter("Keychanger_Hardware_receiveTimeout", textBoxKCRXTimeout.Text);
            // The keychanger's sending-attempt count comes from textBox5.
            nanoDll.nano.ChangeKeychangerParameter("maximalSendingAttemptsKeychanger", textBox5.Text);
            nanoDll.nano.ChangeKeychangerParameter("bootloaderProtocolVersion", version == "0x0200" ? 512.ToString() : 256.ToString());
        }
        /// <summary>
        /// set all start buttons to active.
        /// </summary>
        private void EnableStartButtons() {
            // Enables everything that DisableStartButtons disables, and also undoes visibility
            // changes made by the start handlers. It hides buttonCheckStop, shows
            // buttonCheckConnection again and hides the progress bar. Stop buttons are left alone;
            // DisableStopButtons handles them.
            buttonEraseVmm.Enabled = true;
            buttonGrabBootup.Enabled = true;
            buttonCheckStop.Visible = false;
            buttonStartUpload.Enabled = true;
            buttonCheckConnection.Enabled = true;
            buttonStartKeychange.Enabled = true;
            buttonStartOtp.Enabled = true;
            progressBar1.Visible = false;
            buttonReboot.Enabled = true;
            buttonContinue.Enabled = true;
            button8.Enabled = true;
            button11.Enabled = true;
            buttonMasterStart.Enabled = true;
            buttonAssignIP.Enabled = true;
            buttonContinueAndStartNanoIP.Enabled = true;
            buttonStartCan.Enabled = true;
            buttonCheckConnection.Visible = true;
            buttonStartVersion.Enabled = true;
            buttonStartVmmUpload.Enabled = true;
            button17.Enabled = true;
            button13.Enabled = true;
            button1.Enabled = true;
            buttonStartVmm.Enabled = true;
            buttonStopVmm.Enabled = true;
            buttonRecoverStart.Enabled = true;
        }
        /// <summary>
        /// set all start buttons to inactive 
        /// </summary>
        private void DisableStartButtons() {
            // Only Enabled is changed here. Visibility of the progress bar and the check/stop pair
            // stays as the calling handler set it.
            buttonEraseVmm.Enabled = false;
            buttonStartVmmUpload.Enabled = false;
            buttonGrabBootup.Enabled = false;
            buttonStartUpload.Enabled = false;
            buttonCheckConnection.Enabled = false;
            buttonStartKeychange.Enabled = false;
            buttonStartOtp.Enabled = false;
            buttonReboot.Enabled = false;
            buttonContinue.Enabled = false;
            button8.Enabled = false;
            button11.Enabled = false;
            buttonMasterStart.Enabled = false;
            buttonAssignIP.Enabled = false;
            buttonContinueAndStartNanoIP.Enabled = false;
            buttonStartCan.Enabled = false;
            buttonStartVersion.Enabled = false;
            button17.Enabled = false;
            button1.Enabled = false;
            button13.Enabled = false;
            buttonStartVmm.Enabled = false;
            buttonStopVmm.Enabled = false;
            buttonRecoverStart.Enabled = false;
        }
        /// <summary>
        /// set all stop buttons to inactive
        /// </summary>
        private void DisableStopButtons() {
            // Only Enabled is changed. Each start handler then re-enables the one stop button that
            // belongs to its job.
            buttonStopCan.Enabled = false;
            buttonStopAnyKC.Enabled = false;
            buttonStopKeychange.Enabled = false;
            buttonStopOtp.Enabled = false;
            buttonStopUpload.Enabled = false;
            buttonMasterStop.Enabled = false;
            buttonStopIP.Enabled = false;
            buttonStopCan.Enabled = false;
            buttonStopVersion.Enabled = false;
            buttonStopVmmUpload.Enabled = false;
            button15.Enabled = false;
            buttonRecoverStop.Enabled = false;
        }

        //###########################################################
        //#################  events #################################
        //###########################################################  
        private void comboBoxPorts_SelectedIndexChanged(object sender, EventArgs e) {
            blcom = comboBoxPorts.Text;
        }

        /// <summary>
        /// This function gets the IP address of the selected NIC and sets the IP addresses in all textboxes accordingly.
        /// It increments the last byte of the IP address by one.
        /// </summary>
        private void SetCurrentIpAddressFromCurrentNic()
        {
            string tempIP = nicListBox.SelectedItem.ToString();
            tempIP = tempIP.Substring(0, tempIP.IndexOf(" "));
            System.Net.IPAddress addr = System.Net.IPAddress.Parse(tempIP);
            byte[] address = addr.GetAddressBytes();
            address[3]++;
            if (address[3] == 0) address[3] = 1; // xxx.xxx.xxx.(0) is not allowed, so set last byte to 1
            if (address[3] == 255) address[3] = 1; // xxx.xxx.xxx.(255)
            string ipAsString = String.Format("{0}.{1}.{2}.{3}", address[0], address[1], address[2], address[3]);
            // Both address boxes get the same proposed device address.
            ipAddressTextBox.Text = ipAsString;
            ipAddressTextBox2.Text = ipAsString;
        }
        /// <summary>
        /// Gets the NICId stored in m_IdxList at the selected index.
        /// Sets the IP address based on the current index.
        /// </summary>
        private void nicListBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (nicListBox.SelectedIndex >= 0)
            {
                nic = m_IdxList[nicListBox.SelectedIndex].ToString();
                // set ip:
                SetCurrentIpAddressFromCurrentNic();
            }
        }
        /// <summary>
        /// This event takes over the MAC address every time the user changes a character.
        /// </summary>
        private void macTextBox_TextChanged(object sender, EventArgs e) {
            // mac is updated on every keystroke, so InitializeDll uses whatever text is present
            // when a job starts. Partly typed input is caught there by the underscore check.
            mac = macTextBox.Text;
        }
        /// <summary>
        /// This event scrolls the textbox to its end every time a new entry is added.
        /// </summary>
        private void textBox1_TextChanged(object sender, EventArgs e) {
            //scroll down automatically
            textBox1.SelectionStart = textBox1.Text.Length;
            // The caret moves to the end, ScrollToCaret brings it into view, and Refresh repaints
            // at once, so new log lines show even while the UI thread stays busy.
            textBox1.ScrollToCaret();
            textBox1.Refresh();
        }
        /// <summary>
        /// loads the saved settings of the Nanoflash application.
        /// </summary>
        private void loadToolStripMenuItem_Click(object sender, EventArgs e) {
            // Reloads the stored control values and recomputes the shared fields from them.
            LoadSettings();
        }
        /// <summary>
        /// This function will refresh all COM-Ports when the bottom is pressed.
        /// </summary>
        private void buttonKcPortRefresh_Click(object sender, EventArgs e) {
            comboBoxKcPorts.Items.Clear();
            // Same rebuild as the bootloader port list. The chosen name goes to kccom, which
            // InitKeychanger receives.
            comboBoxKcPorts.Items.AddRange(SerialPort.GetPortNames());
        }

        private void comboBoxKcPorts_SelectedIndexChanged(object sender, EventArgs e) {
            kccom = comboBoxKcPorts.Text;
        }
        /// <summary>
        /// This event clears the logfield.
        /// </summary>
        private void button4_Click(object sender, EventArgs e) {
            // Clears only the on-screen log. Files written by the attached loggers stay untouched.
            textBox1.Clear();
        }
        /// <summary>
        /// This event sets the chosen bootloader version option to be used for the current session.
        /// </summary>
        private void comboBoxVersion_SelectedIndexChanged(object sender, EventArgs e) {
            // The text is later compared with "0x0200" in SetSettings and InitKeychanger to choose
            // protocol value 512 or 256.
            version = comboBoxVersion.Text;
        }
        /// <summary>
        /// This event sets the NanoPro device MAC address to the default value when the appropriate option is selected.
        /// </summary>
        private void radioButtonDefaultMac_CheckedChanged(object sender, EventArgs e) {
            // CheckedChanged fires both when the button is checked and when it is unchecked; only
            // the checked case acts. The manual box is locked and mac switches to defaultMac.
            if (radioButtonDefaultMac.Checked == true) {
                macTextBox.Enabled = false;
                maskedTextBoxDefaultMac.Enabled = true;
                mac = defaultMac;
            }
        }
        /// <summary>
        /// This event sets the NanoPro device MAC address to the manual entry when the appropriate option is selected.
        /// </summary>
        private void radioButtonManualMac_CheckedChanged(object sender, EventArgs e) {
            if (radioButtonManualMac.Checked == true) {
                macTextBox.Enabled = true;
                maskedTextBoxDefaultMac.Enabled = false;
                // Switching back to manual entry takes the text already in the box, so an earlier
                // manual entry is restored.
                mac = macTextBox.Text;
            }
        }
        /// <summary>
        /// This event opens a file browser to select the keyfile for the keychange procedure.
        /// </summary>
        private void button2_Click(object sender, EventArgs e) {
            // Same remembered-folder pattern as the firmware dialog. No filter is set here;
            // buttonStartKeychange_Click checks for the ".bin" extension later.
            if (openFileDialogKeyFile.InitialDirectory == "") openFileDialogKeyFile.InitialDirectory = Directory.GetCurrentDirectory();
            openFileDialogKeyFile.ShowDialog();
            if (openFileDialogKeyFile.FileName != "") openFileDialogKeyFile.InitialDirectory = Path.GetDirectoryName(openFileDialogKeyFile.FileName);
            textBoxKey.Text = openFileDialogKeyFile.FileName;

        }
        private void buttonStopMac_Click(object sender, EventArgs e) {
            // The stop button disables itself so it cannot be clicked again. StopWork asks the DLL
            // to stop. CancelAsync only sets CancellationPending; the worker ends when its own
            // code checks that flag.
            buttonStopOtp.Enabled = false;
            nanoDll.StopWork();
            backgroundWorker1.CancelAsync();
        }
        private void buttonStopKeychange_Click(object sender, EventArgs e) {
            // Same stop sequence, for the keychange job.
            buttonStopKeychange.Enabled = false;
            nanoDll.StopWork();
            backgroundWorker1.CancelAsync();
        }
        private void buttonStopUpload_Click(object sender, EventArgs e) {
            // Same stop sequence. Upload, continue and reboot all use this button as their stop
            // control.
            buttonStopUpload.Enabled = false;
            nanoDll.StopWork();
            backgroundWorker1.CancelAsync();
        }

        private void checkBoxLogfile_CheckedChanged(object sender, EventArgs e) {

        }

        /// <summary>
        /// sets the baudrate for the bootloader communication via SPI.
        /// </summary>
        private void comboBoxBaudRate_SelectedIndexChanged(object sender, EventArgs e) {
            // For example, "115200" becomes 115200. The SPI bootloader receives this value in
            // InitializeDll.
            baud = Convert.ToInt32(comboBoxBaudRate.Text);
        }

        private void button5_Click_1(object sender, EventArgs e) {
            // Deletes the transmission log file named in textBoxLogfile. File.Delete raises no
            // error when the file is already gone.
            File.Delete(textBoxLogfile.Text);
        }

        private void button6_Click(object sender, EventArgs e) {
            if (File.Exists(textBoxLogfile.Text)) {
                // Starting a file path opens the file in the program Windows associates with its
                // type.
                System.Diagnostics.Process.Start(textBoxLogfile.Text);
            } else {
                textBox1.Text += "File not found\r\n";
            }
        }

        /// <summary>
        /// In expert mode, the reboot and continue buttons are visible. 
        /// </summary>
        private void checkBoxExpert_CheckedChanged(object sender, EventArgs e) {
            // Both branches call ArrangeTabs after the visibility change, so the tab layout
            // follows expert mode.
            if (checkBoxExpert.Checked == true) {
                buttonReboot.Visible = true;
                buttonContinue.Visible = true;
                ArrangeTabs();
            } else {
                buttonReboot.Visible = false;
                buttonContinue.Visible = false;
                ArrangeTabs();
            }
        }

        private void button7_Click(object sender, EventArgs e) {
            if (openFileDialogAnyKC.InitialDirectory == "") openFileDialogAnyKC.InitialDirectory = Directory.GetCurrentDirectory();
            // The dialog shows .bin files, but the send buttons also accept .txt paths or literal
            // text typed into textBoxSendAnyToKC.
            openFileDialogAnyKC.Filter = "Binary Files (*.bin)|*.bin|All files|*.*";
            openFileDialogAnyKC.ShowDialog();
            if (openFileDialogAnyKC.FileName != "") openFileDialogAnyKC.InitialDirectory = Path.GetDirectoryName(openFileDialogAnyKC.FileName);
            textBoxSendAnyToKC.Text = openFileDialogAnyKC.FileName;
        }

        private void buttonStopAnyKC_Click(object sender, EventArgs e) {
            // Same stop sequence, for both tunnel jobs.
            buttonStopAnyKC.Enabled = false;
            nanoDll.StopWork();
            backgroundWorker1.CancelAsync();
        }

        private void radioButtonBothKeys_CheckedChanged(object sender, EventArgs e) {
            // All three key radio handlers recompute subCmd from the whole group, because each
            // event fires for the button losing the check as well as the one gaining it. First key
            // gives 0x00, second key gives 0x01, and neither gives 0x02.
            if (radioButtonFirstKey.Checked == true) subCmd = 0x00;
            else if (radioButtonSecondKey.Checked == true) subCmd = 0x01;
            else subCmd = 0x02;
        }

        private void radioButtonFirstKey_CheckedChanged(object sender, EventArgs e) {
            // Same mapping as the handler above.
            if (radioButtonFirstKey.Checked == true) subCmd = 0x00;
            else if (radioButtonSecondKey.Checked == true) subCmd = 0x01;
            else subCmd = 0x02;
        }

        private void radioButtonSecondKey_CheckedChanged(object sender, EventArgs e) {
            // Same mapping as the handler above.
            if (radioButtonFirstKey.Checked == true) subCmd = 0x00;
            else if (radioButtonSecondKey.Checked == true) subCmd = 0x01;
            else subCmd = 0x02;
        }

        private void buttonCheckStop_Click(object sender, EventArgs e) {
            // The connection-check stop button does not disable itself; EnableStartButtons hides
            // it again.
            nanoDll.StopWork();
            backgroundWorker1.CancelAsync();
        }

        /// <summary>
        /// Loads all textboxes and settings with the values stored in the file called "Nanoflash3_Settings".
        /// </summary>
        private void LoadSettings() {
            // After loading, every shared field is recomputed from the controls below, so the
            // fields match the loaded values whether or not any change event ran.
            settings.Load("Nanoflash3_Settings");
            // Checked in the order SPI, FAT, Ethernet, CAN, and the last match wins. If none is
            // checked, blConnectionType keeps its previous value.
            if (buttonSpi.Checked == true) {
                blConnectionType = "SPI";
            }
            if (buttonUsb.Checked == true) {
                blConnectionType = "FAT";
            }
            if (buttonEther.Checked == true) {
                blConnectionType = "ETHERNET";
            }
            if (radioButtonCan.Checked == true) {
                blConnectionType = "CAN";
            }
            if (nicListBox.SelectedIndex >= 0) {
                nic = m_IdxList[nicListBox.SelectedIndex].ToString();
            }

            if (radioButtonDefaultMac.Checked == true) {
                mac = defaultMac;
            } else {
                mac = macTextBox.Text;
            }
            // Only the manual text box's enabled state is restored here; maskedTextBoxDefaultMac
            // is not touched.
            macTextBox.Enabled = radioButtonManualMac.Checked;

            blcom = comboBoxPorts.Text;

            // Same first/second/both mapping as the key radio handlers.
            if (radioButtonFirstKey.Checked == true) subCmd = 0x00;
            else if (radioButtonSecondKey.Checked == true) subCmd = 0x01;
            else subCmd = 0x02;
            version = comboBoxVersion.Text;
            baud = Convert.ToInt32(comboBoxBaudRate.Text);
            // The load is tried whether or not the file exists, but "Settings loaded" is reported
            // only when it does.
            if (File.Exists("Nanoflash3_Settings")) {
                textBox1.Text += "Settings loaded\r\n";
            }
        }

        /// <summary>
        /// Save all settings to a textfile called "Nanoflash3_Settings".
        /// </summary>
        private void SaveSettings() {
            // When dontSaveSettings is set, both the file write and the log message are skipped.
            if (!dontSaveSettings) {
                settings.Save("Nanoflash3_Settings");
                textBox1.Text += "Settings saved\r\n";
            }
        }

        /// <summary>
        /// Main call for uploading a firmware into the FLash memory of the nanoPro device.
        /// </summary>
        private void buttonStartUpload_Click(object sender, EventArgs e) {
            // InitializeDll writes its own error text to the log, so the handler just returns.
            if (!InitializeDll()) {
                return;
            }
            progressBar1.Value = 0;
            progressBar1.Visible = true;
            DisableStartButtons();
            buttonStopUpload.Enabled = true;
            // The string argument selects the job the worker runs. Extra inputs for other jobs
            // travel through backgroundWorkerArguments.
            backgroundWorker1.RunWorkerAsync("upload");
        }
        /// <summary>
        /// Main call for changing the keys of the cyphering algorithm which needs to be done in order to upload an firmware with nanostack.
        /// </summary>
        private void buttonStartKeychange_Click(object sender, EventArgs e) {
            // Only the extension is checked here. ReadFile returning null is then reported as a
            // missing keyfile.
            if (!textBoxKey.Text.EndsWith(".bin")) {
                textBox1.Text += "Error: keyfile must be a binary file!\r\n";
                return;
            }
            byte[] key = ReadFile(textBoxKey.Text, -1, 0, false);
            if (key == null) {
                textBox1.Text += "Error: keyfile does not exist!\r\n";
                return;
            }
            // The keyfile is checked before InitializeDll, so bad input never sets up a bootloader
            // connection.
            if (!InitializeDll()) {
                return;
            }
            DisableStartButtons();
            buttonStopKeychange.Enabled = true;
            // A FAT connection makes the keychanger use the file-system bus; every other type uses
            // Com2Spi. This call must come after InitializeDll because it works on the nanoDll
            // created there.
            InitKeychanger(kccom, blConnectionType == "FAT" ? Lanbenia.BootloaderBus.FileSystem : Lanbenia.BootloaderBus.Com2Spi);
            // The key bytes reach the worker under "key"; the RunWorkerAsync argument carries only
            // the command string.
            backgroundWorkerArguments.Add("key", key);
            backgroundWorker1.RunWorkerAsync("keychange");
        }
        /// <summary>
        /// Main call for changing Optionbytes of the nanoPro device.
        /// </summary>
        private void buttonStartMac_Click(object sender, EventArgs e) {
            if (radioButtonMac.Checked) {
                // Uses the same 17-character pattern as InitializeDll: "00:1A:2B:3C:4D:5E" gives
                // "001A2B3C4D5E". plainMac keeps the separators and is passed on as "newMacPlain".
                string macDigits = textBoxNewMac.Text[0].ToString() + textBoxNewMac.Text[1].ToString() + textBoxNewMac.Text[3].ToString() + textBoxNewMac.Text[4].ToString() +
                textBoxNewMac.Text[6].ToString() + textBoxNewMac.Text[7].ToString() + textBoxNewMac.Text[9].ToString() + textBoxNewMac.Text[10].ToString() +
                textBoxNewMac.Text[12].ToString() + textBoxNewMac.Text[13].ToString() + textBoxNewMac.Text[15].ToString() + textBoxNewMac.Text[16].ToString();
                string plainMac = textBoxNewMac.Text;
                if (macDigits.Contains("_")) {
                    textBox1.Text += "Error: invalid new MAC-Address!\r\n";
                    return;
                }
                byte[] newMac = Lanbenia.Helper.StringToByteArray(macDigits);
                if (newMac == null) {
                    textBox1.Text += "Error: invalid new MAC-Address!\r\n";
                    return;
                }
                if (!InitializeDll()) {
                    return;
                }
                DisableStartButtons();
                buttonStopOtp.Enabled = true;
                backgroundWorkerArguments.Add("newMac", newMac);
                backgroundWorkerArguments.Add("newMacPlain", plainMac);
                backgroundWorker1.RunWorkerAsync("mac");
            } else if (radioButtonSerial.Checked) {
                if (!InitializeDll()) {
                    return;
                }
                DisableStartButtons();
                buttonStopOtp.Enabled = true;
                backgroundWorker1.RunWorkerAsync("serial");
            } else if (radioButtonHWVersion.Checked) {
                // A hardware version that GetHwId cannot resolve is rejected before connecting.
                // The worker receives the original text under "txt", not the resolved ID.
                if (GetHwId(comboBoxHardwareVersion.Text) == null) {
                    textBox1.Text += "Error: invalid hardware version\r\n";
                    return;
                }
                if (!InitializeDll()) {
                    return;
                }
                DisableStartButtons();
                buttonStopOtp.Enabled = true;
                backgroundWorkerArguments.Add("txt", comboBoxHardwareVersion.Text);
                backgroundWorker1.RunWorkerAsync("hwVersion");
            } else if (radioButtonDeviceName.Checked) {
                // Same check for device names through GetDeviceId. The text is again stored under
                // "txt".
                if (GetDeviceId(comboBoxDeviceName.Text) == null) {
                    textBox1.Text += "Error: invalid device name\r\n";
                    return;
                }
                if (!InitializeDll()) {
                    return;
                }
                DisableStartButtons();
                buttonStopOtp.Enabled = true;
                backgroundWorkerArguments.Add("txt", comboBoxDeviceName.Text);
                backgroundWorker1.RunWorkerAsync("deviceId");
            }
        }

        /// <summary>
        /// Main call for returning from bootloader to nanoStack in Expert Mode. Executes function bl_continue();
        /// </summary>
        private void buttonContinue_Click(object sender, EventArgs e) {
            if (!InitializeDll()) {
                return;
            }
            DisableStartButtons();
            // Continue, like reboot below, uses the upload stop button as its stop control.
            buttonStopUpload.Enabled = true;
            backgroundWorker1.RunWorkerAsync("continue");
        }

        private void buttonReboot_Click(object sender, EventArgs e) {
            if (!InitializeDll()) {
                return;
            }
            DisableStartButtons();
            buttonStopUpload.Enabled = true;
            backgroundWorker1.RunWorkerAsync("reboot");
        }
        /// <summary>
        /// Main call for checking the connection to the bootloader.
        /// </summary>
        private void button1_Click(object sender, EventArgs e) {
            if (!InitializeDll()) {
                return;
            }
            DisableStartButtons();
            // The check button is swapped for buttonCheckStop while the check runs;
            // EnableStartButtons swaps them back.
            buttonCheckConnection.Visible = false;
            buttonCheckStop.Visible = true;
            backgroundWorker1.RunWorkerAsync("connect");
        }

        private void button11_Click(object sender, EventArgs e) {
            byte[] data;
            // Text that is not a .bin or .txt path is treated as literal data. It is written to a
            // temporary file in the working directory, read back with ReadFile and deleted, so
            // typed input goes through the same parsing as a file.
            if (!textBoxSendAnyToKC.Text.EndsWith(".bin") && !textBoxSendAnyToKC.Text.EndsWith(".txt")) {
                using (StreamWriter w = new StreamWriter("tmp_147558742.txt", false)) {
                    w.Write(this.textBoxSendAnyToKC.Text);
                }
                data = ReadFile("tmp_147558742.txt", -1, 0, true);
                File.Delete("tmp_147558742.txt");
                // A null result means the typed text could not be parsed, and nothing is sent.
                if (data == null) { textBox1.Text += "invalid input\r\n"; return; }
            } else {
                data = ReadFile(textBoxSendAnyToKC.Text, -1, 0, true);
                if (data == null) {
                    textBox1.Text += "Error: cant read file! (invalid format?)\r\n";
                    return;
                }
            }
            if (!InitializeDll()) {
                return;
            }
            backgroundWorkerArguments.Add("data", data);
            DisableStartButtons();
            buttonStopAnyKC.Enabled = true;
            // The setup is the same as button8_Click; only the command differs, "tunnelToBL" here
            // versus "tunnelToKC".
            InitKeychanger(kccom, blConnectionType == "FAT" ? Lanbenia.BootloaderBus.FileSystem : Lanbenia.BootloaderBus.Com2Spi);
            backgroundWorker1.RunWorkerAsync("tunnelToBL");
        }

        private void button8_Click(object sender, EventArgs e) {
            // Unlike button11_Click, this handler does not accept typed text; it needs a .bin or
            // .txt path.
            if (!textBoxSendAnyToKC.Text.EndsWith(".bin") && !textBoxSendAnyToKC.Text.EndsWith(".txt")) {
                textBox1.Text += "Error: file must be a binary file or a txt file!\r\n";
                return;
            }
            byte[] data = ReadFile(textBoxSendAnyToKC.Text, -1, 0, true);
            if (data == null) {
                textBox1.Text += "Error: cant read file! (invalid format?)\r\n";
                return;
            }
            if (!InitializeDll()) {
                return;
            }
            backgroundWorkerArguments.Add("data", data);
            DisableStartButtons();
            buttonStopAnyKC.Enabled = true;
            InitKeychanger(kccom, blConnectionType == "FAT" ? Lanbenia.BootloaderBus.FileSystem : Lanbenia.BootloaderBus.Com2Spi);
            // The data bytes are already stored under "data" before the keychanger is set up and
            // the worker starts.
            backgroundWorker1.RunWorkerAsync("tunnelToKC");
        }
    }
}
