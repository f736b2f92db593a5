/*
 * Runs the window's SPI jobs through a FormDriver against a Device reached by an SpiLink on a
 * fixed port path. Each job's log text is checked, along with the commands the device received and
 * its flash, OTP bytes and mode. Each test gets its own temporary folder, Device, link and window.
 * The constructor opens the link before selecting the port in the window, and Dispose closes the
 * window, then the link, then deletes the folder. Jobs are run by button name, and results are
 * mostly read from the **SUCCESS** or **FAIL** marker in the log.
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
    /// <summary>The SPI (via COM) jobs of the window against the controller stand-in's pseudo-terminal.</summary>
    public sealed class SpiTests : IDisposable
    {
        const string Port = "/dev/ttyUSB91";
        /// <summary>
        /// A unique folder for each test instance, so tests never share firmware files.
        /// </summary>
        readonly string dir = Path.Combine(Path.GetTempPath(), "spi-" + Guid.NewGuid().ToString("N"));
        readonly Device device;
        readonly SpiLink link;
        readonly FormDriver ui = new FormDriver("expert");

        public SpiTests()
        {
            device = new Device(dir, true) { Out = null };
            link = new SpiLink(device, Port);
            ui.SelectSpi(Port);
        }

        public void Dispose()
        {
            ui.Dispose();
            link.Dispose();
            // Deletion is recursive, so files the tests wrote, such as a.fw and b.fw, go with the
            // folder.
            Directory.Delete(dir, true);
        }

        [Fact]
        public void ConnectAtTwoBaudRatesAndRecover()
        {
            Assert.Contains("**SUCCESS**", ui.Run("buttonCheckConnection"));
            // The same port is selected again with "2" as a second argument, so the second check
            // runs at another baud rate.
            ui.SelectSpi(Port, "2");
            Assert.Contains("**SUCCESS**", ui.Run("buttonCheckConnection"));
            // The link stays silent for two seconds, so the recover job only reports success by
            // still trying after that time.
            link.SilentUntil = DateTime.Now.AddSeconds(2);
            Assert.Contains("**SUCCESS**", ui.Run("buttonRecoverStart"));
        }

        [Fact]
        public void UploadFwThroughBusyAndFailOnRefusedChunk()
        {
            ui.Text("textBoxUploadFile", Firmware.Fw(Path.Combine(dir, "a.fw"), device.ProductCode));
            Assert.Contains("**SUCCESS**", ui.Run("buttonStartUpload"));
            // Skip(1) drops the first received entry. The rest is the exact order of one upload,
            // with DFCC sent three times with 0, 1 and 2.
            Assert.Equal(new[] { "B5A5 4", "DFEB 0", "DFCC 0", "DFCC 1", "DFCC 2", "D061 4" }, device.Received.Skip(1));
            Assert.Equal(Firmware.Block(1), device.Flash[1]);

            // A file built for product code 0x1234 instead of the device's own is refused with the
            // DIFF answer.
            ui.Text("textBoxUploadFile", Firmware.Fw(Path.Combine(dir, "b.fw"), 0x1234));
            string log = ui.Run("buttonStartUpload");
            Assert.Contains("ERROR: Firmware does not match to Bootloader! (received DIFF)", log);
            Assert.Contains("**FAIL**", log);
        }

        [Fact]
        public void BusyTwiceIsAnError()
        {
            // With BusyBeforeErase at 2, the upload meets busy twice and gives up with the error
            // below.
            link.BusyBeforeErase = 2;
            ui.Text("textBoxUploadFile", Firmware.Fw(Path.Combine(dir, "a.fw"), device.ProductCode));
            Assert.Contains("Bootloader responded with BUSY too often", ui.Run("buttonStartUpload"));
        }

        [Fact]
        public void RebootContinueVersionInDebugMode()
        {
            ui.Check("checkBoxExpert");
            Assert.Contains("**SUCCESS**", ui.Run("buttonStartVersion"));
            // The version box shows each byte as two hex digits followed by a space.
            Assert.Equal("00 01 00 05 ", ui.Get<TextBox>("textBoxBlVersion").Text);
            Assert.Contains("**SUCCESS**", ui.Run("buttonReboot"));
            Assert.Contains("**SUCCESS**", ui.Run("buttonContinue"));
            Assert.False(device.InBootloader);
            // The firmware does not answer on SPI: no bytes come back.
            Assert.Contains("**FAIL**", ui.Run("buttonReboot"));
        }

        [Fact]
        public void OtpSerialHardwareVersionDeviceName()
        {
            ui.Check("radioButtonSerial");
            ui.Text("textBoxNewSerial", "SPI-7");
            ui.Check("radioButtonThirdTry");
            Assert.Contains("**SUCCESS**", ui.Run("buttonStartOtp"));
            // With the third try chosen, the serial sits at OTP offset 0x68, right-aligned in 28
            // bytes: 23 spaces plus the 5 characters of SPI-7.
            Assert.Equal(new string(' ', 23) + "SPI-7", Encoding.ASCII.GetString(device.Otp, 0x68, 28));
            ui.Text("comboBoxHardwareVersion", "Rev 1");
            ui.Check("radioButtonHWVersion");
            ui.Check("radioButtonSecondTry");
            Assert.Contains("**SUCCESS**", ui.Run("buttonStartOtp"));
            // Rev 1 is stored as the big-endian 32-bit value 1 at offset 0x54.
            Assert.Equal(new byte[] { 0, 0, 0, 1 }, device.Otp.Skip(0x54).Take(4));
            ui.Text("comboBoxDeviceName", "Controller stand-in (A)");
            ui.Check("radioButtonDeviceName");
            Assert.Contains("**SUCCESS**", ui.Run("buttonStartOtp"));
            // The device name becomes the four bytes 00 00 0A 0A at offset 0x48. These are the
            // same bytes the USB version job shows as the product id.
            Assert.Equal(new byte[] { 0, 0, 0x0A, 0x0A }, device.Otp.Skip(0x48).Take(4));
        }

        [Fact]
        public void OdAccessAndNanoJAreNotImplementedAndButtonsComeBack()
        {
            ui.Text("textBoxIndex", "1008");
            ui.Text("textBoxSubindex", "0");
            // Over SPI, the object read button and the NanoJ start job both log the same
            // not-implemented text.
            Assert.Contains("function is not not implemented", ui.Run("button17"));
            Assert.Contains("function is not not implemented", ui.Run("buttonStartVmm"));
            // The start button must be enabled again after the refused job.
            Assert.True(FormDriver.Ui(() => ui.Get<Button>("buttonStartVmm").Enabled));
        }

        [Fact]
        public void StopInterruptsAJob()
        {
            // DateTime.MaxValue keeps the link silent, so the recover job can only end by being
            // stopped.
            link.SilentUntil = DateTime.MaxValue;
            ui.Click("buttonRecoverStart");
            // The half-second pause lets the job get underway before stop is pressed.
            System.Threading.Thread.Sleep(500);
            Assert.Contains("INTERRUPTED", ui.Run("buttonRecoverStop"), StringComparison.OrdinalIgnoreCase);
            // The silence outlasts the stop, so the next job fails as well.
            Assert.Contains("**FAIL**", ui.Run("buttonCheckConnection")); // no answer
        }
    }
}
