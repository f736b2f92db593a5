/*
 * Runs the window's USB jobs through a FormDriver against a Device that a UsbLink exposes as the
 * folder "U:". Each test checks log text, the version boxes, the commands the device received, its
 * OTP bytes, its NanoJ state and the INFO.BIN file in that folder. Each test builds its own
 * temporary folder, Device, link and window, and selects drive U in the window only after the link
 * exists. Dispose closes the window and the link before deleting both the "U:" folder and the
 * temporary folder. Some tests sleep half a second after a job before checking what reached the
 * device.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Controller;
using Xunit;

namespace Nanoflash3.Tests
{
    /// <summary>The USB jobs of the window against the controller stand-in's drive folder "U:".</summary>
    public sealed class UsbTests : IDisposable
    {
        readonly string dir = Path.Combine(Path.GetTempPath(), "usb-" + Guid.NewGuid().ToString("N"));
        readonly Device device;
        readonly UsbLink link;
        readonly FormDriver ui = new FormDriver("expert");

        public UsbTests()
        {
            device = new Device(dir, true) { Out = null };
            link = new UsbLink(device, "U:");
            ui.SelectUsb("U");
        }

        public void Dispose()
        {
            ui.Dispose();
            link.Dispose();
            // Deleted recursively, taking INFO.BIN and any other files left in "U:".
            Directory.Delete("U:", true);
            Directory.Delete(dir, true);
        }

        [Fact]
        public void ConnectVersionRebootAndMissingDrive()
        {
            Assert.Contains("**SUCCESS**", ui.Run("buttonCheckConnection"));
            ui.Check("checkBoxExpert");
            Assert.Contains("**SUCCESS**", ui.Run("buttonStartVersion"));
            // The product id and hardware version appear as spaced hex bytes, and the TC version
            // box holds device.Build unchanged.
            Assert.Equal("00 00 0A 0A ", ui.Get<TextBox>("textBoxProductId").Text);
            Assert.Equal("00 00 00 02 ", ui.Get<TextBox>("textBoxHwVersion").Text);
            Assert.Equal(device.Build, ui.Get<TextBox>("textBoxTcVersion").Text);
            Assert.Contains("**SUCCESS**", ui.Run("buttonReboot"));
            // The reboot must reach the device as the received entry "CBE1 0".
            Assert.Contains("CBE1 0", device.Received);

            // No link serves drive Q, so the check reports that no controller was found there.
            ui.SelectUsb("Q");
            Assert.Contains("no controller found at drive Q", ui.Run("buttonCheckConnection"));
        }

        [Fact]
        public void UploadBinAndRefuseOtherTypes()
        {
            // 3000 bytes of i*3 truncated to a byte; for example, index 100 gives 300 mod 256 =
            // 44.
            byte[] image = Enumerable.Range(0, 3000).Select(i => (byte)(i * 3)).ToArray();
            File.WriteAllBytes(Path.Combine(dir, "new.bin"), image);
            ui.Text("textBoxUploadFile", Path.Combine(dir, "new.bin"));
            Assert.Contains("**SUCCESS**", ui.Run("buttonStartUpload"));
            // The pause lets the upload reach the link before link.Firmware is compared.
            System.Threading.Thread.Sleep(500);
            Assert.Equal(image, link.Firmware);
            // new.hex is never written; its extension alone gets it refused with the list of
            // allowed types.
            ui.Text("textBoxUploadFile", Path.Combine(dir, "new.hex"));
            Assert.Contains("Invalid file type. Valid file types are: .fw, .img, .bin", ui.Run("buttonStartUpload"));
        }

        [Fact]
        public void OtpSerialHardwareVersionDeviceNameReachInfoBin()
        {
            ui.Check("radioButtonSerial");
            ui.Text("textBoxNewSerial", "USB-0042");
            Assert.Contains("**SUCCESS**", ui.Run("buttonStartOtp"));
            // The serial lands in OTP at 0x10 and in INFO.BIN at byte 16, which is the same
            // offset. Both are right-aligned: 20 spaces plus USB-0042.
            Assert.Equal(new string(' ', 20) + "USB-0042", Encoding.ASCII.GetString(device.Otp, 0x10, 28));
            Assert.Equal(new string(' ', 20) + "USB-0042", Encoding.ASCII.GetString(File.ReadAllBytes("U:/INFO.BIN"), 16, 28));
            ui.Text("comboBoxHardwareVersion", "Rev 1");
            ui.Check("radioButtonHWVersion");
            ui.Check("radioButtonSecondTry");
            Assert.Contains("**SUCCESS**", ui.Run("buttonStartOtp"));
            // Rev 1 becomes the big-endian value 1 at OTP offset 0x54, as over SPI.
            Assert.Equal(new byte[] { 0, 0, 0, 1 }, device.Otp.Skip(0x54).Take(4));
            ui.Text("comboBoxDeviceName", "Test drive (B)");
            ui.Check("radioButtonDeviceName");
            ui.Check("radioButtonThirdTry");
            Assert.Contains("**SUCCESS**", ui.Run("buttonStartOtp"));
            // With the third try chosen, the name Test drive (B) is stored as 00 00 12 34 at OTP
            // offset 0x58.
            Assert.Equal(new byte[] { 0, 0, 0x12, 0x34 }, device.Otp.Skip(0x58).Take(4));
            // INFO.BIN holds the same value at byte 48, read here as a little-endian Int32 (0x1234
            // = 4660), so on a little-endian machine its byte order is the reverse of the OTP
            // bytes.
            Assert.Equal(0x1234, BitConverter.ToInt32(File.ReadAllBytes("U:/INFO.BIN"), 48));
        }

        [Fact]
        public void NanoJAndOdAccessInFirmwareMode()
        {
            device.SetMode(false);
            // 700 bytes counting 0 to 255 and wrapping; for example, index 300 gives 44.
            byte[] program = Enumerable.Range(0, 700).Select(i => (byte)i).ToArray();
            File.WriteAllBytes(Path.Combine(dir, "vmmcode.usr"), program);
            ui.Text("textBoxVmm", Path.Combine(dir, "vmmcode.usr"));
            Assert.Contains("**SUCCESS**", ui.Run("buttonStartVmmUpload"));
            System.Threading.Thread.Sleep(500);
            Assert.Equal(program, device.NanoJ);
            Assert.Contains("**SUCCESS**", ui.Run("buttonStartVmm"));
            Assert.True(device.NanoJRunning);
            Assert.Contains("**SUCCESS**", ui.Run("buttonStopVmm"));
            Assert.False(device.NanoJRunning);
            Assert.Contains("**SUCCESS**", ui.Run("buttonEraseVmm"));
            System.Threading.Thread.Sleep(500);
            // After erase, the device's NanoJ is null again, not an empty array.
            Assert.Null(device.NanoJ);

            ui.Text("textBoxIndex", "1008");
            ui.Text("textBoxSubindex", "0");
            // button13 reads 1008:00 and logs it as index:subindex=value.
            Assert.Contains("1008:00=Controller stand-in", ui.Run("button13"));
            ui.Text("textBoxIndex", "6060");
            ui.Text("textBoxValue", "-1");
            Assert.Contains("**SUCCESS**", ui.Run("button1"));
            // Writing -1 to 6060:00 and reading it back gives 4294967295, which is the same 32
            // bits read as unsigned.
            Assert.Contains("6060:00=4294967295", ui.Run("button17"));
            ui.Text("textBoxIndex", "5FFF");
            // Object 5FFF does not exist, so the read logs the device's error text.
            Assert.Contains("PD4Cmd error: object does not exist", ui.Run("button17"));
        }

        [Fact]
        public void NoInfoBinAndBadLayoutAreErrors()
        {
            // A 512-byte INFO.BIN of zeros replaces the real one, and the connection check fails
            // on it.
            File.WriteAllBytes("U:/INFO.BIN", new byte[512]);
            Assert.Contains("**FAIL**", ui.Run("buttonCheckConnection"));
            // All three spellings are deleted, so no case variant of the file is left for the
            // check to find.
            foreach (string name in new[] { "INFO.BIN", "INFO.bin", "info.bin" }) File.Delete("U:/" + name);
            Assert.Contains("Could not find", ui.Run("buttonCheckConnection"));
            ui.Check("checkBoxExpert");
            // With expert mode on, the version job names the drive letter where info.bin is
            // missing.
            Assert.Contains("no info.bin found at drive U", ui.Run("buttonStartVersion"));
        }
    }
}
