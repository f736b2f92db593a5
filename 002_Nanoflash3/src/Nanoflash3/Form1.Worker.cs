/*
 * Runs device operations for the form on a BackgroundWorker and shows how each one ended. Each
 * start handler checks its input and calls InitializeDll. It then disables the start buttons,
 * enables its own stop button, fills backgroundWorkerArguments and starts the worker with an
 * action name. DoWork maps that name to one nanoDll call and sets backgroundWorkerResult to
 * "success", "fail" or an unknown-action message, keeping the exception when a call fails.
 * RunWorkerCompleted copies results into the UI based on which keys are in
 * backgroundWorkerArguments, logs the outcome, restores the buttons and clears the arguments for
 * the next run.
 */
using System;
using System.Windows.Forms;
using System.IO;
using System.Diagnostics;
using System.ComponentModel;
using System.Collections.Generic;
using System.Collections;
using System.Text;
using System.Security.Principal;
using Lanbenia;
using System.Net;

namespace Nanoflash3
{
	public partial class Form1 : Form
	{
		/// <summary>
		/// Runs on the worker thread. Results go back through fields (backgroundWorkerResult,
		/// backgroundWorkerAnswer, backgroundWorkerAnswerStr, exception) rather than e.Result. Some
		/// cases read form controls such as radio buttons and text boxes directly instead of taking
		/// values from backgroundWorkerArguments.
		/// </summary>
		private void backgroundWorker1_DoWork(object sender, DoWorkEventArgs e)
		{
			// Only "getVersion" sets this, so clearing it first keeps an answer from an earlier
			// run from lingering.
			backgroundWorkerAnswer = null;
			try
			{
				switch ((string)e.Argument)
				{
					case "connect":
						// The flag is true for every connection type except "FAT".
						nanoDll.CheckConnection(blConnectionType != "FAT");
						break;
					case "eraseVmm":
						nanoDll.VmmErase();
						break;
					case "reboot":
						nanoDll.SendRebootToBootloader();
						break;
					case "continue":
						nanoDll.SendContinueToBootloader();
						break;
					case "serial":
						// The attempt number is 1 if the first radio button is checked, 2 if the
						// second is, and 3 otherwise. The mac, deviceId and hwVersion cases pick
						// it the same way.
						nanoDll.WriteSerialToOTP(Encoding.ASCII.GetBytes(textBoxNewSerial.Text), radioButtonFirstTry.Checked ? 1 : radioButtonSecondTry.Checked ? 2 : 3);
						break;
					case "canBitrate":
						nanoDll.ChangeCanBitrate(Convert.ToUInt16(backgroundWorkerArguments["canBitrate"]));
						break;
					case "canNodeId":
						nanoDll.ChangeCanNodeId(Convert.ToByte(backgroundWorkerArguments["canNodeId"]));
						break;
					case "mac":
						nanoDll.WriteMacToOTP((byte[])backgroundWorkerArguments["newMac"], radioButtonFirstTry.Checked ? 1 : radioButtonSecondTry.Checked ? 2 : 3);
						break;
					case "keychange":
						// In FAT mode the subcommand is shifted by 3, so a subCmd of 1 is sent as
						// 4. If the value does not fit a UInt16, Convert throws and the run ends
						// as "fail".
						nanoDll.StartKeychangeProcess(Convert.ToUInt16(blConnectionType == "FAT" ? subCmd + 3 : subCmd), (byte[])backgroundWorkerArguments["key"]);
						break;
					case "upload":
						nanoDll.FirmwareUpload(textBoxUploadFile.Text);
						break;
					case "vmm":
						nanoDll.VmmUpload((string)backgroundWorkerArguments["vmmFile"]);
						break;
					case "deviceId":
						nanoDll.WriteProductCodeToOTP(GetDeviceId((string)backgroundWorkerArguments["txt"]), radioButtonFirstTry.Checked ? 1 : radioButtonSecondTry.Checked ? 2 : 3);
						break;
					case "hwVersion":
						nanoDll.WriteHardwareIdToOTP(GetHwId((string)backgroundWorkerArguments["txt"]), radioButtonFirstTry.Checked ? 1 : radioButtonSecondTry.Checked ? 2 : 3);
						break;
					case "selectKey":
						// This is an unboxing cast, so the stored value must be exactly a byte.
						// buttonMasterStart_Click stores one.
						nanoDll.SelectMasterKey((byte)backgroundWorkerArguments["index"]);
						break;
					case "nanoIP":
						nanoDll.AssignIpAddress((string)backgroundWorkerArguments["ip"], (string)backgroundWorkerArguments["netmask"], (string)backgroundWorkerArguments["gateway"]);
						break;
					case "getVersion":
						backgroundWorkerAnswer = nanoDll.GetVersion();
						break;
					case "odRead":
						// The CRLF lets successive readouts stack up in the log. The completed
						// handler puts the "index:subindex=" prefix in front.
						backgroundWorkerAnswerStr = nanoDll.nano.OdRead(Convert.ToUInt16(backgroundWorkerArguments["index"]), Convert.ToByte(backgroundWorkerArguments["subindex"]), true, true).ToString() + "\r\n";
						break;
					case "odWrite":
						// The value arrives either as text from textBoxValue or as an int from the
						// VMM start and stop buttons. Convert.ToInt64 accepts both, and text that
						// is not a decimal number ends as "fail".
						nanoDll.nano.OdWrite(Convert.ToUInt16(backgroundWorkerArguments["index"]), Convert.ToByte(backgroundWorkerArguments["subindex"]), Convert.ToInt64(backgroundWorkerArguments["value"]), 0, true, true);
						break;
					case "odReadString":
						backgroundWorkerAnswerStr = nanoDll.nano.OdReadString(Convert.ToUInt16(backgroundWorkerArguments["index"]), Convert.ToByte(backgroundWorkerArguments["subindex"]), true).ToString() + "\r\n";
						break;
					case "recover":
						// Same call that "connect" makes in FAT mode.
						nanoDll.CheckConnection(false);
						break;
					default:
						// Returning here skips the "success" assignment, so the completed handler
						// reaches its last branch and prints this message as it stands.
						backgroundWorkerResult = "unknown action \"" + e.Argument + "\"";
						return;
				}
				// Reached only when the selected call returns without throwing.
				backgroundWorkerResult = "success";
			}
			catch (Lanbenia.LanbeniaException exc)
			{
				// A LanbeniaException is turned into "fail". The completed handler then reads
				// the kept exception for its message and stack.
				backgroundWorkerResult = "fail";
				exception = exc;
			}
			catch (Exception exc)
			{
				// Any other failure, such as text that is not a number, also ends in "fail".
				backgroundWorkerResult = "fail";
				// Wrapping means the completed handler only ever deals with one exception type.
				// The new exception carries just the message.
				exception = new Lanbenia.LanbeniaException(exc.Message);
			}
		}

		/// <summary>
		/// Runs on the UI thread after DoWork returns. Each block below fires only when its marker
		/// key was added by the start handler and the run succeeded.
		/// </summary>
		private void backgroundWorker1_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
		{
			// A successful MAC write switches the form to manual MAC mode and shows the plain-text
			// MAC. It also keeps that text in the mac field.
			if (backgroundWorkerArguments.Contains("newMacPlain") && backgroundWorkerResult == "success")
			{
				radioButtonManualMac.Checked = true;
				radioButtonDefaultMac.Checked = false;
				macTextBox.Text = (string)backgroundWorkerArguments["newMacPlain"];
				macTextBox.Enabled = true;

				mac = macTextBox.Text;
			}
			if (backgroundWorkerArguments.Contains("canBitrate") && backgroundWorkerResult == "success")
			{
				comboBoxNewBitrate.Text = (string)backgroundWorkerArguments["canBitrate"];
			}
			if (backgroundWorkerArguments.Contains("canNodeId") && backgroundWorkerResult == "success")
			{
				textBoxNodeId.Text = (string)backgroundWorkerArguments["canNodeId"];
			}
			// Both the numeric and the string object dictionary reads add the "odRead" key, so
			// both land here. Index 0x6040 with subindex 0 logs as "6040:00=" followed by the
			// value.
			if (backgroundWorkerArguments.Contains("odRead") && backgroundWorkerResult == "success")
			{
				textBox1.Text += Convert.ToUInt16(backgroundWorkerArguments["index"]).ToString("X4") + ":" + Convert.ToByte(backgroundWorkerArguments["subindex"]).ToString("X2") + "=" + backgroundWorkerAnswerStr;
				textBoxReadout.Text = backgroundWorkerAnswerStr;
			}
			if (backgroundWorkerArguments.Contains("nanoIP") && backgroundWorkerResult == "success")
			{
				ipAddressTextBox2.Text = (string)backgroundWorkerArguments["ip"];
			}
			// The answer is split by position: entries 0–3 give the product id, 4–7 the hardware
			// version and 8–11 the bootloader version, each as two-digit hex with a trailing
			// space. Everything from entry 12 on is read as characters. At least 12 entries are
			// expected.
			if (backgroundWorkerArguments.Contains("getVersion") && backgroundWorkerResult == "success")
			{
				textBoxProductId.Text = "";
				for (int i = 0; i < 4; i++)
					textBoxProductId.Text += backgroundWorkerAnswer[i].ToString("X2") + " ";
				textBoxHwVersion.Text = "";
				for (int i = 4; i < 8; i++)
					textBoxHwVersion.Text += backgroundWorkerAnswer[i].ToString("X2") + " ";
				textBoxBlVersion.Text = "";
				for (int i = 8; i < 12; i++)
					textBoxBlVersion.Text += backgroundWorkerAnswer[i].ToString("X2") + " ";
				textBoxTcVersion.Text = "";
				for (int i = 12; i < backgroundWorkerAnswer.Count; i++)
					textBoxTcVersion.Text += Convert.ToChar(backgroundWorkerAnswer[i]);
			}
			if (backgroundWorkerResult == "success")
			{
				textBox1.Text += "**SUCCESS**\r\n\r\n";
				// Only button12_Click adds this key. The browser opens at the address in
				// ipAddressTextBox2 if it parses; otherwise CheckAndGetIpAddress logs an error and
				// nothing opens.
				if (backgroundWorkerArguments.Contains("StartNanoIP"))
				{
					string currentIpAddress = getIpAddressCurrent();
					if (currentIpAddress != null)
						Process.Start("http://" + currentIpAddress);
				}

			}
			else if (backgroundWorkerResult == "fail")
			{
				StringBuilder stackTrace = new StringBuilder();
				stackTrace.Append("ERROR: ");
				stackTrace.Append(exception.Message);
				stackTrace.Append("\r\n");
				// The stack is appended only when the user has asked to see it.
				if (checkBoxShowErrorStack.Checked)
				{
					stackTrace.Append("Stack:\r\n");
					stackTrace.Append(exception.GetStackTrace(true));
					stackTrace.Append("\r\n");
				}
				stackTrace.Append("**FAIL**\r\n\r\n");
				textBox1.Text += stackTrace.ToString();
			}
			else if (backgroundWorkerResult == "interrupted")
			{
				textBox1.Text += "**INTERRUPTED BY USER**\r\n\r\n";
			}
			else
			{
				textBox1.Text += backgroundWorkerResult + "\r\n";
			}
			// Buttons are restored before the arguments are cleared. The arguments are cleared
			// last because every check above reads them, and so that the next run's Contains
			// checks see only its own keys.
			DisableStopButtons();
			EnableStartButtons();
			backgroundWorkerArguments.Clear();
		}

		/// <summary>
		/// Checks whether the current Windows identity belongs to the built-in Administrators role.
		/// timer1_Tick uses it.
		/// </summary>
		static bool IsAdministrator()
		{
			WindowsIdentity identity = WindowsIdentity.GetCurrent();
			WindowsPrincipal principal = new WindowsPrincipal(identity);
			return principal.IsInRole(WindowsBuiltInRole.Administrator);
		}

		/// <summary>
		/// Appends a single "\n" to the log file, but only when a path is set and file logging is
		/// on. Any error is written to the log box instead of being thrown.
		/// </summary>
		void InsertNewlineToLogfile()
		{
			try
			{
				if (textBoxLogfile.Text != "" && checkBoxLogfile.Checked)
				{
					try
					{
						// CreateDirectory makes every missing parent folder of the path. Deleting
						// the leaf then leaves those parents in place so StreamWriter can create
						// the file: "logs\run.txt" creates "logs", and the "run.txt" folder is
						// removed. If a file already exists at the path, CreateDirectory throws
						// and the error is ignored.
						Directory.CreateDirectory(textBoxLogfile.Text);
						Directory.Delete(textBoxLogfile.Text);
					}
					catch (Exception) 
					{ 
					}
					// The append flag keeps earlier log content, and the file is created if it
					// does not exist.
					using (StreamWriter sr = new StreamWriter(textBoxLogfile.Text, true))
					{
							sr.Write("\n");
					}
				}
			}
			catch (Exception e) { textBox1.Text += "Error at using file " + textBoxLogfile.Text + ": " + e; }
		}

		/// <summary>
		/// Returns null if the file does not exist. A len of -1 means the whole file length, and
		/// fileOffset bytes are skipped first. If fewer bytes remain than requested, ReadBytes
		/// returns only those. With asBinary set and a ".txt" name, the text is parsed as hex
		/// digits instead of being returned raw.
		/// </summary>
		byte[] ReadFile(string filename, long len = -1, int fileOffset = 0, bool asBinary = false)
		{
			if (!File.Exists(filename))
				return null;
			FileStream fs = new System.IO.FileStream(filename, FileMode.Open, FileAccess.Read);
			BinaryReader r = new BinaryReader(fs);
			if (len == -1)
				len = fs.Length;
			if (fileOffset > 0)
				r.ReadBytes(fileOffset);
			byte[] fileContent = r.ReadBytes((int)len);
			fs.Close();
			if (asBinary && filename.EndsWith(".txt"))
			{
				byte[] buffer = new byte[fileContent.Length];
				int readIndex = 0;
				// Any character that is not a hex digit is dropped, so spaces and line breaks work
				// as separators. In "0x0A" only the x is dropped, which leaves three digits, so
				// that file is rejected below.
				for (int i = 0; i < fileContent.Length; i++)
				{
					if (fileContent[i] >= '0' && fileContent[i] <= '9')
						buffer[readIndex++] = Convert.ToByte(fileContent[i] - '0');
					if (fileContent[i] >= 'A' && fileContent[i] <= 'F')
						buffer[readIndex++] = Convert.ToByte(fileContent[i] - 'A' + 10);
					if (fileContent[i] >= 'a' && fileContent[i] <= 'f')
						buffer[readIndex++] = Convert.ToByte(fileContent[i] - 'a' + 10);
				}
				fileContent = new byte[readIndex];
				Array.Copy(buffer, 0, fileContent, 0, readIndex);

				readIndex = 0;
				// A lone trailing digit cannot form a byte, so the whole file is rejected with
				// null. Callers report that as an invalid format.
				if ((fileContent.Length % 2) != 0)
					return null;


				for (int i = 0; i < fileContent.Length; i += 2)
				{
					// "0A ff" gives digits 0,A,F,F and then bytes 0x0A, 0xFF. The buffer is
					// reused because it is at least as long as the output.
					buffer[readIndex++] = Convert.ToByte(fileContent[i] * 16 + fileContent[i + 1]);
				}
				fileContent = new byte[readIndex];
				Array.Copy(buffer, 0, fileContent, 0, readIndex);
			}
			return fileContent;
		}

		/// <summary>
		/// Reads the key index from comboBoxIndex and starts the "selectKey" action. If the index
		/// text is not a number, Convert throws here before anything is disabled.
		/// </summary>
		private void buttonMasterStart_Click(object sender, EventArgs e)
		{
			if (!InitializeDll(null, null, null, null, null))
				return;
			// The index and the keychanger are set up on the UI thread before the buttons are
			// disabled, so a failure here leaves them usable.
			byte index = Convert.ToByte(comboBoxIndex.Text);
			// Uses the keychanger port chosen in comboBoxKcPort2. The bus is FileSystem for FAT
			// and CanIxxat for every other connection type.
			InitKeychanger(comboBoxKcPort2.Text, blConnectionType == "FAT" ? (Lanbenia.BootloaderBus.FileSystem) : (Lanbenia.BootloaderBus.CanIxxat));
			DisableStartButtons();
			buttonMasterStop.Enabled = true;
			backgroundWorkerArguments.Add("index", index);
			backgroundWorker1.RunWorkerAsync("selectKey");
		}

		private void buttonMasterStop_Click(object sender, EventArgs e)
		{
			buttonMasterStop.Enabled = false;
			// DoWork never checks CancellationPending, so the worker only ends when the running
			// nanoDll call returns. StopWork is the call that can cut it short.
			nanoDll.StopWork();
			backgroundWorker1.CancelAsync();
		}

		private void button10_Click(object sender, EventArgs e)
		{
			// Refills the keychanger port list with the serial ports present at the moment of the
			// click.
			comboBoxKcPort2.Items.Clear();
			comboBoxKcPort2.Items.AddRange(System.IO.Ports.SerialPort.GetPortNames());
		}

		private void timer1_Tick(object sender, EventArgs e)
		{
			// Disabling the timer first makes it a one-shot. Admin rights are requested only if
			// checkBox2 is ticked and the process is not already elevated.
			timer1.Enabled = false;
			if (checkBox2.Checked && !IsAdministrator())
				GetAdminRights(false);
		}

		private string getIpAddressCurrent()
		{
			return CheckAndGetIpAddress(ipAddressTextBox2.Text);
		}
		private string getIpAddressToSet()
		{
			return CheckAndGetIpAddress(ipAddressTextBox.Text);
		}
		private string getNetMaskToSet()
		{
			return CheckAndGetIpAddress(maskedTextBox1.Text);
		}
		private string getGatewayIpToSet()
		{
			return CheckAndGetIpAddress(textBoxGatewayIp.Text);
		}
		/// <summary>
		/// Returns the text unchanged if IPAddress.Parse accepts it. Otherwise it logs the bad text
		/// and returns null, which callers treat as "stop here".
		/// </summary>
		private string CheckAndGetIpAddress(string address)
		{
			try
			{
				IPAddress.Parse(address);
			}
			catch (FormatException)
			{
				textBox1.Text += "Error: Invalid IP address: " + address + "\r\n";
				return null;
			}
			return address;
		}
		private void buttonStartIP_Click(object sender, EventArgs e)
		{
			// The address, netmask and gateway are checked in that order, and the first bad one
			// stops the handler with its own message. The DLL is initialized only after all three
			// pass.
			string newip = getIpAddressToSet();
			if (newip == null)
				return;
			string netmask = getNetMaskToSet();
			if (netmask == null)
				return;
			string gatewayIp = getGatewayIpToSet();
			if (gatewayIp == null)
				return;
			if (!InitializeDll(null, null, null, null, null))
				return;
			DisableStartButtons();
			buttonStopIP.Enabled = true;
			backgroundWorkerArguments.Add("ip", newip);
			backgroundWorkerArguments.Add("netmask", netmask);
			backgroundWorkerArguments.Add("gateway", gatewayIp);
			// This marker key makes the completed handler copy the new IP into ipAddressTextBox2,
			// so later browser launches use it.
			backgroundWorkerArguments.Add("nanoIP", "nanoIP");
			backgroundWorker1.RunWorkerAsync("nanoIP");
		}

		private void buttonStopIP_Click(object sender, EventArgs e)
		{
			nanoDll.StopWork();
			backgroundWorker1.CancelAsync();
		}

		/// <summary>
		/// Sends "continue" to the bootloader. The StartNanoIP key makes the completed handler open
		/// the device's address in a browser once the call succeeds.
		/// </summary>
		private void button12_Click(object sender, EventArgs e)
		{
			if (!InitializeDll(null, null, null, null, null))
				return;
			DisableStartButtons();
			buttonStopIP.Enabled = true;
			backgroundWorkerArguments.Add("StartNanoIP", "true");
			backgroundWorker1.RunWorkerAsync("continue");
		}

		private void Form1_FormClosing(object sender, FormClosingEventArgs e)
		{
			SaveSettings();
		}

		/// <summary>
		/// CheckedChanged also fires when the button is unchecked, so the body runs only on the
		/// button that became checked. It shows the CAN panel, sets the connection type to "CAN"
		/// and fills both bootloader timing fields with 1000.
		/// </summary>
		private void radioButtonCan_CheckedChanged(object sender, EventArgs e)
		{
			if (radioButtonCan.Checked)
			{
				panelCan.Visible = true;
				panelEther.Visible = false;
				panelUsb.Visible = false;
				panelSpi.Visible = false;
				blConnectionType = "CAN";
				radioButtonMac.Enabled = true;
				textBoxNewMac.Enabled = true;

				textBoxRXBL.Text = "1000";
				textBoxTXBL.Text = "1000";
				checkBoxBootupDetection.Visible = true;
				ArrangeTabs();
			}
		}

		/// <summary>
		/// Skips the first two characters of the stored value and parses the rest as hex. The
		/// result is split big-endian: "0x00000a0a" gives 0x0A0A and bytes 00 00 0A 0A. An unknown
		/// name returns null.
		/// </summary>
		byte[] GetHwId(string hwVersion)
		{
			if (hardwareIds.ContainsKey(hwVersion))
			{
				string hw = hardwareIds[hwVersion].ToString().Substring(2);// "0x00000a0a";
				UInt32 hwUint = Convert.ToUInt32(hw, 16);
				byte[] hwRaw = new byte[4];
				hwRaw[3] = Convert.ToByte(hwUint & 0xFF);
				hwRaw[2] = Convert.ToByte((hwUint >> 8) & 0xFF);
				hwRaw[1] = Convert.ToByte((hwUint >> 16) & 0xFF);
				hwRaw[0] = Convert.ToByte((hwUint >> 24) & 0xFF);
				return hwRaw;
			}
			else
				return null;

		}

		/// <summary>
		/// Parses the stored id as decimal and splits it big-endian, so 258 gives bytes 00 00 01
		/// 02. An unknown name returns null.
		/// </summary>
		byte[] GetDeviceId(string deviceName)
		{
			if (deviceIds.ContainsKey(deviceName))
			{
				UInt32 deviceId = Convert.ToUInt32(deviceIds[deviceName].ToString());
				byte[] deviceIdRaw = new byte[4];
				deviceIdRaw[3] = Convert.ToByte(deviceId & 0xFF);
				deviceIdRaw[2] = Convert.ToByte((deviceId >> 8) & 0xFF);
				deviceIdRaw[1] = Convert.ToByte((deviceId >> 16) & 0xFF);
				deviceIdRaw[0] = Convert.ToByte((deviceId >> 24) & 0xFF);
				return deviceIdRaw;
			}
			else
				return null;

		}

		/// <summary>
		/// Shows the chosen device's id and selects the device-name write option.
		/// </summary>
		private void comboBoxDeviceName_SelectedIndexChanged(object sender, EventArgs e)
		{
			textBoxDeviceId.Text = deviceIds[comboBoxDeviceName.Text].ToString();
			radioButtonDeviceName.Checked = true;
		}

		private void comboBoxHardwareVersion_SelectedIndexChanged(object sender, EventArgs e)
		{
			textBoxHwId.Text = hardwareIds[comboBoxHardwareVersion.Text].ToString();
			radioButtonHWVersion.Checked = true;
		}

		/// <summary>
		/// Deletes the file named in textBoxLogfile2.
		/// </summary>
		private void button3_Click(object sender, EventArgs e)
		{
			File.Delete(textBoxLogfile2.Text);
		}

		/// <summary>
		/// Opens the log file with the application Windows associates with its type.
		/// </summary>
		private void button12_Click_1(object sender, EventArgs e)
		{
			if (File.Exists(textBoxLogfile2.Text))
				Process.Start(textBoxLogfile2.Text);
			else
				textBox1.Text += "File not found\r\n";
		}

		/// <summary>
		/// Encrypts a data file with a key file through the keychanger, synchronously on the UI
		/// thread. Both files must end in ".bin" or ".txt"; ".txt" files are parsed as hex by
		/// ReadFile. The salt is passed by ref and filled in by the DLL.
		/// </summary>
		private void button13_Click(object sender, EventArgs e)
		{
			if (!(textBoxSendAnyToKC.Text.EndsWith(".bin") || textBoxSendAnyToKC.Text.EndsWith(".txt")))
			{
				textBox1.Text += "Error: file must be a binary file or a txt file!\r\n";
				return;
			}

			byte[] plain = ReadFile(textBoxSendAnyToKC.Text, -1, 0, true);
			if (plain == null)
			{
				textBox1.Text += "Error: cant read file! (invalid format?)\r\n";
				return;
			}

			if (!(textBoxKey.Text.EndsWith(".bin") || textBoxKey.Text.EndsWith(".txt")))
			{
				textBox1.Text += "Error: file must be a binary file or a txt file!\r\n";
				return;
			}

			byte[] key = ReadFile(textBoxKey.Text, -1, 0, true);
			if (key == null)
			{
				textBox1.Text += "Error: cant read file! (invalid format?)\r\n";
				return;
			}
			if (!InitializeDll(null, null, null, null, null))
				return;

			// This runs on the UI thread, not through the worker. A LanbeniaException is shown
			// right away using the DLL's error string.
			nanoDll.InitKeychanger(kccom, blConnectionType == "FAT" ? (Lanbenia.BootloaderBus.FileSystem) : (Lanbenia.BootloaderBus.CanIxxat));
			byte[] salt = null;
			try
			{
				byte[] encrypted = nanoDll.EncryptByKeychanger(plain, ref salt, key, true);
				textBox1.Text += "encrypted data=";
				// "X" has no padding, so a byte 0x05 prints as "0x5".
				for (int i = 0; i < encrypted.Length; i++)
					textBox1.Text += " 0x" + encrypted[i].ToString("X");
				textBox1.Text += "\r\n";
				textBox1.Text += "salt= ";
				for (int i = 0; i < salt.Length; i++)
					textBox1.Text += " 0x" + salt[i].ToString("X");
				textBox1.Text += "\r\n";
			}
			catch (LanbeniaException exception)
			{
				textBox1.Text += nanoDll.ErrorString + "\r\n";
				if (checkBoxShowErrorStack.Checked)
				{
					textBox1.Text += "Stack:\r\n";
					textBox1.Text += exception.GetStackTrace(true) + "\r\n";
				}

			}
		}

		/// <summary>
		/// Does nothing unless one of the two CAN options is selected. The values are passed as
		/// text and converted in DoWork, so bad text ends as "fail" rather than throwing here. On
		/// success the completed handler writes them back to comboBoxNewBitrate and textBoxNodeId.
		/// </summary>
		private void buttonStartCan_Click(object sender, EventArgs e)
		{
			if (radioButtonNewBitrate.Checked)
			{
				if (!InitializeDll(null, null, null, null, null))
					return;
				DisableStartButtons();
				buttonStopCan.Enabled = true;

				backgroundWorkerArguments.Add("canBitrate", comboBoxNewBitrate.Text);
				backgroundWorker1.RunWorkerAsync("canBitrate");
			}
			else if (radioButtonNewNodeId.Checked)
			{
				if (!InitializeDll(null, null, null, null, null))
					return;
				DisableStartButtons();
				buttonStopCan.Enabled = true;
				backgroundWorkerArguments.Add("canNodeId", textBoxNewNodeId.Text);
				backgroundWorker1.RunWorkerAsync("canNodeId");
			}
		}

		private void buttonStopCan_Click(object sender, EventArgs e)
		{
			nanoDll.StopWork();
			backgroundWorker1.CancelAsync();
		}

		/// <summary>
		/// Remembers the folder of the last chosen file for the next dialog. The text box takes
		/// FileName either way, so a cancelled dialog keeps whatever FileName already held.
		/// </summary>
		private void button14_Click(object sender, EventArgs e)
		{
			openFileDialogVmm.Filter = "VMM files (*.usr)|*.usr|All files|*.*";
			if (openFileDialogVmm.InitialDirectory == "")
				openFileDialogVmm.InitialDirectory = System.IO.Directory.GetCurrentDirectory();
			openFileDialogVmm.ShowDialog();
			if (openFileDialogVmm.FileName != "")
				openFileDialogVmm.InitialDirectory = Path.GetDirectoryName(openFileDialogVmm.FileName);

			textBoxVmm.Text = openFileDialogVmm.FileName;
		}

		/// <summary>
		/// Starts the VMM upload for the path in textBoxVmm. The path is not checked here.
		/// </summary>
		private void buttonStartVmm_Click(object sender, EventArgs e)
		{
			if (!InitializeDll(null, null, null, null, null))
				return;
			DisableStartButtons();
			buttonStopVmmUpload.Enabled = true;

			backgroundWorkerArguments.Add("vmmFile", textBoxVmm.Text);
			backgroundWorker1.RunWorkerAsync("vmm");
		}

		private void Form1_Load(object sender, EventArgs e)
		{

		}

		private void button1_Click_1(object sender, EventArgs e)
		{
			if (!InitializeDll(null, null, null, null, null))
				return;
			DisableStartButtons();
			buttonStopCan.Enabled = true;
			backgroundWorker1.RunWorkerAsync("grabBootup");
		}

		private void button1_Click_2(object sender, EventArgs e)
		{
			if (!InitializeDll(null, null, null, null, null))
				return;
			DisableStartButtons();
			buttonStopVmmUpload.Enabled = true;
			// Erasing the VMM reuses the VMM upload's stop button.
			backgroundWorker1.RunWorkerAsync("eraseVmm");
		}

		/// <summary>
		/// Deletes the settings file, then either restarts or exits. dontSaveSettings is set before
		/// either call, because both close the form and run Form1_FormClosing, which calls
		/// SaveSettings.
		/// </summary>
		private void buttonReset_Click(object sender, EventArgs e)
		{
			File.Delete("Nanoflash3_Settings");
			if (MessageBox.Show("Settings File has been deleted. Restart? Clicking on \"NO\" will exit without restarting", "NanoFlash 3", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
			{
				dontSaveSettings = true;
				Application.Restart();
			}
			else
			{
				dontSaveSettings = true;
				Application.Exit();
			}

		}

		private void groupBox1_Enter(object sender, EventArgs e)
		{

		}

		private void openFileDialogVmm_FileOk(object sender, System.ComponentModel.CancelEventArgs e)
		{

		}

		/// <summary>
		/// Turns expert mode off in both the checkbox and the field, then runs Init again so the
		/// form reflects the non-expert state.
		/// </summary>
		private void buttonSimulateCustomer_Click(object sender, EventArgs e)
		{
			checkBoxExpert.Checked = false;
			expert = false;
			Init();
		}

		private void radioButtonMac_CheckedChanged(object sender, EventArgs e)
		{
			// Picking a different value to write resets the attempt choice to the first try.
			radioButtonFirstTry.Checked = true;
		}

		private void radioButtonSerial_CheckedChanged(object sender, EventArgs e)
		{
			radioButtonFirstTry.Checked = true;
		}

		private void radioButtonDeviceName_CheckedChanged(object sender, EventArgs e)
		{
			radioButtonFirstTry.Checked = true;
		}

		private void radioButtonHWVersion_CheckedChanged(object sender, EventArgs e)
		{
			radioButtonFirstTry.Checked = true;
		}

		private void textBoxNewMac_MaskInputRejected(object sender, MaskInputRejectedEventArgs e)
		{
			// A rejected keystroke in the MAC box still selects the MAC write option.
			radioButtonMac.Checked = true;
		}

		private void textBoxNewSerial_TextChanged(object sender, EventArgs e)
		{
			radioButtonSerial.Checked = true;
		}

		private void buttonStartVersion_Click(object sender, EventArgs e)
		{
			if (!InitializeDll(null, null, null, null, null))
				return;
			DisableStartButtons();
			buttonStopVersion.Enabled = true;
			// The empty marker makes the completed handler show the version fields.
			backgroundWorkerArguments.Add("getVersion", "");
			backgroundWorker1.RunWorkerAsync("getVersion");
		}

		private void buttonStopVmm_Click(object sender, EventArgs e)
		{
			buttonStopVmmUpload.Enabled = false;
			nanoDll.StopWork();
			backgroundWorker1.CancelAsync();
		}

		private void buttonStopVersion_Click(object sender, EventArgs e)
		{
			buttonStopVersion.Enabled = false;
			nanoDll.StopWork();
			backgroundWorker1.CancelAsync();
		}

		/// <summary>
		/// ORs one Logger flag into the mask for each ticked checkbox and passes the mask to the
		/// device logger. Nothing happens until both nanoDll and its nano object exist.
		/// </summary>
		void UpdateLoggerFilter()
		{
			if (nanoDll != null && nanoDll.nano != null)
			{
				ushort filter = 0;
				if (checkBoxLogBL.Checked)
					filter |= Lanbenia.Logger.APPLICATION;
				if (checkBoxLogLY.Checked)
					filter |= Lanbenia.Logger.LAYER;
				if (checkBoxLogHW.Checked)
					filter |= Lanbenia.Logger.HARDWARE;
				if (checkBoxLogTR.Checked)
					filter |= Lanbenia.Logger.TRANSMISSION;
				if (checkBoxLogST.Checked)
					filter |= Lanbenia.Logger.STACK;
				if (checkBoxLogDB.Checked)
					filter |= Lanbenia.Logger.DEBUG;
				if (checkBoxLogCan.Checked)
					filter |= Lanbenia.Logger.DEBUG_CAN;
				if (checkBoxLogDBErr.Checked)
					filter |= Lanbenia.Logger.DEBUG_ERR;

				nanoDll.nano.UpdateLoggerFilter(filter);
			}

		}

		private void checkBoxLogBL_CheckedChanged(object sender, EventArgs e)
		{
			UpdateLoggerFilter();
		}

		private void checkBoxLogHW_CheckedChanged(object sender, EventArgs e)
		{
			UpdateLoggerFilter();
		}

		private void checkBoxLogTR_CheckedChanged(object sender, EventArgs e)
		{
			UpdateLoggerFilter();
		}

		private void checkBoxLogST_CheckedChanged(object sender, EventArgs e)
		{
			UpdateLoggerFilter();
		}

		private void checkBoxLogLY_CheckedChanged(object sender, EventArgs e)
		{
			UpdateLoggerFilter();
		}

		private void checkBoxLogDB_CheckedChanged(object sender, EventArgs e)
		{
			UpdateLoggerFilter();
		}

		private void checkBoxLogDBErr_CheckedChanged(object sender, EventArgs e)
		{
			UpdateLoggerFilter();
		}

		private void checkBoxLogCan_CheckedChanged(object sender, EventArgs e)
		{
			UpdateLoggerFilter();
		}

		private void button17_Click(object sender, EventArgs e)
		{
			if (!InitializeDll(null, null, null, null, null))
				return;
			// Index and subindex are typed as hex, so "6040" is 0x6040. Bad text throws here on
			// the UI thread, before the buttons are disabled and the worker starts.
			ushort index = Convert.ToUInt16(textBoxIndex.Text, 16);
			byte subindex = Convert.ToByte(textBoxSubindex.Text, 16);
			// The readout is cleared up front so a failed read leaves it empty.
			textBoxReadout.Text = "";
			DisableStartButtons();
			button15.Enabled = true;
			backgroundWorkerArguments.Add("index", index);
			backgroundWorkerArguments.Add("subindex", subindex);
			backgroundWorkerArguments.Add("odRead", "");
			backgroundWorker1.RunWorkerAsync("odRead");
		}

		private void button1_Click_4(object sender, EventArgs e)
		{
			if (!InitializeDll(null, null, null, null, null))
				return;
			// Writes the decimal text in textBoxValue to the object dictionary entry given by the
			// hex index and subindex. No "odRead" key is added, so on success the completed
			// handler only logs success.
			ushort index = Convert.ToUInt16(textBoxIndex.Text, 16);
			byte subindex = Convert.ToByte(textBoxSubindex.Text, 16);
			DisableStartButtons();
			button15.Enabled = true;
			backgroundWorkerArguments.Add("index", index);
			backgroundWorkerArguments.Add("subindex", subindex);
			backgroundWorkerArguments.Add("value", textBoxValue.Text);
			backgroundWorker1.RunWorkerAsync("odWrite");
		}

		private void button15_Click(object sender, EventArgs e)
		{
			button15.Enabled = false;
			nanoDll.StopWork();
			backgroundWorker1.CancelAsync();
		}

		private void button13_Click_1(object sender, EventArgs e)
		{
			if (!InitializeDll(null, null, null, null, null))
				return;
			// Reads the entry as a string. It adds the same "odRead" key as the numeric read so
			// the completed handler shows the result the same way.
			ushort index = Convert.ToUInt16(textBoxIndex.Text, 16);
			byte subindex = Convert.ToByte(textBoxSubindex.Text, 16);
			DisableStartButtons();
			button15.Enabled = true;
			textBoxReadout.Text = "";
			backgroundWorkerArguments.Add("index", index);
			backgroundWorkerArguments.Add("subindex", subindex);
			backgroundWorkerArguments.Add("odRead", "");
			backgroundWorker1.RunWorkerAsync("odReadString");
		}

		private void buttonStartVmm_Click_1(object sender, EventArgs e)
		{
			if (!InitializeDll(null, null, null, null, null))
				return;
			DisableStartButtons();
			button15.Enabled = true;
			// Writes the fixed value 1 to entry 0x2300, subindex 0, through the same "odWrite"
			// path as a manual write.
			backgroundWorkerArguments.Add("index", Convert.ToUInt16(0x2300));
			backgroundWorkerArguments.Add("subindex", Convert.ToByte(0));
			backgroundWorkerArguments.Add("value", 1);
			backgroundWorker1.RunWorkerAsync("odWrite");
		}

		private void buttonStopVmm_Click_1(object sender, EventArgs e)
		{
			if (!InitializeDll(null, null, null, null, null))
				return;
			DisableStartButtons();
			button15.Enabled = true;
			// Same entry as the start button, written with 0.
			backgroundWorkerArguments.Add("index", Convert.ToUInt16(0x2300));
			backgroundWorkerArguments.Add("subindex", Convert.ToByte(0));
			backgroundWorkerArguments.Add("value", 0);
			backgroundWorker1.RunWorkerAsync("odWrite");
		}

		private void button16_Click(object sender, EventArgs e)
		{

		}

	}
}
