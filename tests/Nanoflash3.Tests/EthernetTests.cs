using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Windows.Forms;
using Controller;
using Xunit;

namespace Nanoflash3.Tests
{
    /// <summary>The Ethernet jobs of the window against the controller stand-in on 127.0.0.2.</summary>
    public sealed class EthernetTests : IDisposable
    {
        /// <summary>
        /// Unique per test instance, and removed with its content in Dispose.
        /// </summary>
        readonly string dir = Path.Combine(Path.GetTempPath(), "eth-" + Guid.NewGuid().ToString("N"));
        readonly Device device;
        readonly EthernetLink link;
        readonly FormDriver ui = new FormDriver("expert");

        public EthernetTests()
        {
            device = new Device(dir, true) { Out = null };
            link = new EthernetLink(device, IPAddress.Parse("127.0.0.2"));
            ui.SelectEthernet();
        }

        public void Dispose()
        {
            ui.Dispose();
            link.Dispose();
            Directory.Delete(dir, true);
        }

        [Fact]
        public void ConnectFromBootloaderAndFromFirmware()
        {
            // The first connect runs with the device as it starts up; the second starts from
            // firmware and must leave the device in the bootloader with 0x80 in 1F51:01.
            Assert.Contains("**SUCCESS**", ui.Run("buttonCheckConnection"));
            device.SetMode(false);
            Assert.Contains("**SUCCESS**", ui.Run("buttonCheckConnection"));
            Assert.True(device.InBootloader);
            Assert.Equal(0x80u, device.OdRead(0x1F51, 1).Value);
        }

        [Fact]
        public void UploadFwSendsChunksInOrderAndImgWritesTheImage()
        {
            ui.Text("textBoxUploadFile", Firmware.Fw(Path.Combine(dir, "a.fw"), device.ProductCode));
            Assert.Contains("**SUCCESS**", ui.Run("buttonStartUpload"));
            // Skip(1) leaves out the first logged entry. The default file brings three chunk
            // entries, DFCC 0 to 2, between DFEB and D061.
            Assert.Equal(new[] { "B5A5 4", "DFEB 0", "DFCC 0", "DFCC 1", "DFCC 2", "D061 4" }, device.Received.Skip(1));
            Assert.Equal(Firmware.Block(2), device.Flash[2]);
            Assert.Equal(10, ui.Get<ProgressBar>("progressBar1").Value); // the file's progress chunk

            ui.Text("textBoxUploadFile", Firmware.Img(Path.Combine(dir, "a.img")));
            Assert.Contains("**SUCCESS**", ui.Run("buttonStartUpload"));
            // The image adds block 0 next to block 2, which the .fw upload left in flash, and byte
            // 511 of block 0 must be 0xAA.
            Assert.Equal(new[] { 0, 2 }, device.Flash.Keys);
            Assert.Equal(0xAA, device.Flash[0][511]);
        }

        [Fact]
        public void UploadRefusedByTheDeviceEndsInFail()
        {
            // A product code one above the device's is answered DIFF, and a file built with false
            // as the fourth argument is answered CRCE. Each answer ends the upload with its own
            // message.
            ui.Text("textBoxUploadFile", Firmware.Fw(Path.Combine(dir, "other.fw"), device.ProductCode + 1));
            Assert.Contains("Firmware does not match to Bootloader! (received DIFF)", ui.Run("buttonStartUpload"));
            ui.Text("textBoxUploadFile", Firmware.Fw(Path.Combine(dir, "crc.fw"), device.ProductCode, 2, false));
            Assert.Contains("CRC FAILURE! (received CRCE)", ui.Run("buttonStartUpload"));
        }

        [Fact]
        public void RebootContinueAndVersionInDebugMode()
        {
            ui.Check("checkBoxExpert");
            Assert.Contains("**SUCCESS**", ui.Run("buttonStartVersion"));
            // Version fields show as hex bytes with a trailing space; textBoxTcVersion only has to
            // start with device.Build.
            Assert.Equal("00 00 0A 0A ", ui.Get<TextBox>("textBoxProductId").Text);
            Assert.Equal("00 00 00 02 ", ui.Get<TextBox>("textBoxHwVersion").Text);
            Assert.Equal("00 01 00 05 ", ui.Get<TextBox>("textBoxBlVersion").Text);
            Assert.StartsWith(device.Build, ui.Get<TextBox>("textBoxTcVersion").Text);
            Assert.Contains("**SUCCESS**", ui.Run("buttonReboot"));
            Assert.Contains("**SUCCESS**", ui.Run("buttonContinue"));
            Assert.False(device.InBootloader);
        }

        [Fact]
        public void OtpWritesMacSerialHardwareVersionAndDeviceNameAtTheirTries()
        {
            ui.Check("radioButtonMac");
            ui.Text("textBoxNewMac", "44-AA-E8-01-02-03");
            Assert.Contains("**SUCCESS**", ui.Run("buttonStartOtp"));
            // The first-try MAC is at offset 0, and each three-byte half is followed by 0xFF.
            Assert.Equal(new byte[] { 0x44, 0xAA, 0xE8, 0xFF, 0x01, 0x02, 0x03, 0xFF }, device.Otp.Take(8));
            ui.Check("radioButtonDefaultMac");

            ui.Check("radioButtonSerial"); // choosing a field resets the try to the first
            ui.Text("textBoxNewSerial", "SN42");
            ui.Check("radioButtonSecondTry");
            Assert.Contains("**SUCCESS**", ui.Run("buttonStartOtp"));
            // The second-try serial is at 0x2C, 28 bytes after the first-try slot 0x10 seen in the
            // CAN tests: 24 spaces plus the 4 characters of SN42.
            Assert.Equal(new string(' ', 24) + "SN42", Encoding.ASCII.GetString(device.Otp, 0x2C, 28));

            ui.Text("comboBoxHardwareVersion", "Rev 2");
            ui.Check("radioButtonHWVersion");
            ui.Check("radioButtonThirdTry");
            Assert.Contains("**SUCCESS**", ui.Run("buttonStartOtp"));
            // The third-try hardware version is at 0x5C, 16 bytes after the first-try slot 0x4C.
            Assert.Equal(new byte[] { 0, 0, 0, 2 }, device.Otp.Skip(0x5C).Take(4));

            ui.Text("comboBoxDeviceName", "Test drive (B)");
            ui.Check("radioButtonDeviceName");
            Assert.Contains("**SUCCESS**", ui.Run("buttonStartOtp"));
            // The device name goes to its first-try slot 0x48, because choosing the field reset
            // the try.
            Assert.Equal(new byte[] { 0, 0, 0x12, 0x34 }, device.Otp.Skip(0x48).Take(4));

            // A programmed OTP byte cannot be written again: the device's answer ends in FAIL.
            Assert.Contains("...fail: answer was USED", ui.Run("buttonStartOtp"));
            ui.Check("radioButtonMac");
            ui.Text("textBoxNewMac", "44-AA-E8-0_-02-03");
            // 0_ is not a hex byte, so the window refuses the MAC.
            Assert.Contains("Error: invalid new MAC-Address!", ui.Run("buttonStartOtp"));
        }

        [Fact]
        public void IpTabAssignsAddressAndContinues()
        {
            ui.Text("ipAddressTextBox", "127.0.0.3");
            ui.Text("maskedTextBox1", "255.0.0.0");
            ui.Text("textBoxGatewayIp", "127.0.0.1");
            Assert.Contains("**SUCCESS**", ui.Run("buttonAssignIP"));
            // The device records the assignment as one text line with address, netmask and gateway
            // in this order.
            Assert.Equal("ip 127.0.0.3 netmask 255.0.0.0 gateway 127.0.0.1", device.AssignedIp);
            // After success the new address is copied into the box the continue job uses.
            Assert.Equal("127.0.0.3", ui.Get<MaskedTextBox>("ipAddressTextBox2").Text);
            ui.Text("ipAddressTextBox", "127.0.0.x");
            Assert.Contains("Error: Invalid IP address: 127.0.0.x", ui.Run("buttonAssignIP"));
            // The current address is cleared while the continue runs: no page opens, the buttons come back.
            ui.Text("ipAddressTextBox2", "127.0.0.2");
            // The then callback clears the box while the job runs, so the address it reads is
            // empty.
            Assert.Contains("Error: Invalid IP address", ui.Run("buttonContinueAndStartNanoIP", then: () => ui.Get<MaskedTextBox>("ipAddressTextBox2").Text = ""));
            Assert.True(FormDriver.Ui(() => ui.Get<Button>("buttonContinueAndStartNanoIP").Enabled));
            // With the device set back by SetMode(true) and the address restored, continue
            // succeeds and takes the device out of the bootloader.
            device.SetMode(true);
            ui.Text("ipAddressTextBox2", "127.0.0.2");
            Assert.Contains("**SUCCESS**", ui.Run("buttonContinueAndStartNanoIP"));
            Assert.False(device.InBootloader);
        }

        [Fact]
        public void OdAccessAndNanoJStartStopInFirmwareMode()
        {
            device.SetMode(false);
            ui.Text("textBoxIndex", "1008");
            ui.Text("textBoxSubindex", "0");
            Assert.Contains("1008:00=Controller stand-in", ui.Run("button13"));
            ui.Text("textBoxIndex", "6060");
            ui.Text("textBoxValue", "3");
            Assert.Contains("**SUCCESS**", ui.Run("button1"));
            Assert.Contains("6060:00=3", ui.Run("button17"));

            Assert.Contains("**SUCCESS**", ui.Run("buttonStartVmm"));
            Assert.True(device.NanoJRunning);
            Assert.Contains("**SUCCESS**", ui.Run("buttonStopVmm"));
            Assert.False(device.NanoJRunning);
            ui.Text("textBoxVmm", Firmware.Img(Path.Combine(dir, "vmmcode.usr")));
            // Over Ethernet the NanoJ upload is refused, so any file will do, and an image written
            // as vmmcode.usr is used.
            Assert.Contains("function is not not implemented", ui.Run("buttonStartVmmUpload"));
        }

        [Fact]
        public void RecoverWaitsForTheDeviceAndStopInterrupts()
        {
            // Answers are held back for 2 s, with 200 in textBoxRXBL; the recover must wait
            // through the silence and succeed.
            link.SilentUntil = DateTime.Now.AddSeconds(2);
            ui.Text("textBoxRXBL", "200");
            Assert.Contains("**SUCCESS**", ui.Run("buttonRecoverStart"));

            link.SilentUntil = DateTime.MaxValue;
            // Click starts the job without waiting for it, so stop can be pressed 500 ms later
            // while recover waits on a device that no longer answers.
            ui.Click("buttonRecoverStart");
            System.Threading.Thread.Sleep(500);
            Assert.Contains("interrupted", ui.Run("buttonRecoverStop"), StringComparison.OrdinalIgnoreCase);
        }

        [Fact]
        public void ApiRefusesOtpAttemptOutsideOneToThreeAndInvalidMacText()
        {
            var api = new NanoDll.NanoAPI();
            api.InitEthernetBootloader("44-AA-E8-00-00-00", System.Net.NetworkInformation.NetworkInterface.LoopbackInterfaceIndex, "127.0.0.2");
            // With exceptions off, a failing call returns false and leaves its text in
            // ErrorString.
            api.nano.EnableExceptions(false);
            Assert.False(api.WriteSerialToOTP("SN", 4));
            Assert.Contains("invalid attempt number", api.ErrorString);
            // A MAC written with colons still throws FormatException with exceptions off.
            Assert.Throws<FormatException>(() => api.WriteMacToOTP("44:AA:E8:00:00:01"));
            // Neither call may touch the OTP, which stays all 0xFF.
            Assert.True(device.Otp.All(b => b == 0xFF));
        }

        [Fact]
        public void NoAnswerEndsInFail()
        {
            // The link no longer answers, so the check must end in FAIL.
            link.SilentUntil = DateTime.MaxValue;
            Assert.Contains("**FAIL**", ui.Run("buttonCheckConnection"));
        }
    }
}
