/*
 * Runs the form's recover workflow. Start initializes the DLL from the TXBL and RXBL fields and
 * the bootup-detection checkbox, locks the other start buttons and hands "recover" to the
 * background worker. Stop halts the DLL and requests worker cancellation. Also lists drives
 * holding INFO.BIN, disposes components and builds a name-plus-version string.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using NanoDll;

namespace Nanoflash3
{
    public partial class Form1 : Form
    {
        private void buttonRecoverStart_Click(object sender, EventArgs e)
        {
            // On failure, no buttons change and the worker never starts.
            if (!InitializeDll(textBoxTXBL.Text, textBoxRXBL.Text, "0", "0", checkBoxBootupDetection.Checked ? "true" : "false"))
            {
                return;
            }

            DisableStartButtons();
            buttonRecoverStop.Enabled = true;
            textBox1.Text += "Please restart controller.\r\n";
            // The string arrives in the worker's DoWork handler as e.Argument.
            backgroundWorker1.RunWorkerAsync("recover");
        }

        private void buttonRecoverStop_Click(object sender, EventArgs e)
        {
            buttonRecoverStop.Enabled = false;
            nanoDll.StopWork();
            // CancelAsync only sets CancellationPending and does not interrupt running code.
            backgroundWorker1.CancelAsync();
        }

        private void RefreshUsbDriveList()
        {
            var logicalDrives = DriveInfo.GetDrives();
            var candidateDriveList = new List<string>();

            foreach (var drive in logicalDrives)
            {
                // drive.Name is a root such as "E:\", so only the root folder is checked.
                if (File.Exists(drive.Name + "INFO.BIN"))
                {
                    candidateDriveList.Add(drive.Name);
                }
            }

            // Clearing first keeps repeated refreshes from duplicating entries.
            driveTextbox.Items.Clear();
            driveTextbox.Items.AddRange(candidateDriveList.ToArray());
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private string getVersionString()
        {
            string processName = Process.GetCurrentProcess().ProcessName;
            Assembly assembly = Assembly.GetExecutingAssembly();
            string productVersion = FileVersionInfo.GetVersionInfo(assembly.Location).ProductVersion;
            return processName + " " + productVersion;
        }
    }

}
