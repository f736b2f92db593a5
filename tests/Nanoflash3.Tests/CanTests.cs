using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Controller;
using Lanbenia;
using Xunit;

namespace Nanoflash3.Tests
{
    /// <summary>The CAN (IXXAT) jobs of the window against the controller stand-in as node 5 at 500 kbit/s.</summary>
    public sealed class CanTests : IDisposable
    {
        /// <summary>
        /// Unique per test instance, so instances do not share files; Dispose deletes it with
        /// everything in it.
        /// </summary>
        readonly string dir = Path.Combine(Path.GetTempPath(), "can-" + Guid.NewGuid().ToString("N"));
        readonly Device device;
        /// <summary>
        /// Not readonly: a test replaces it with a link at another node and rate, and Dispose
        /// releases whichever link is current.
        /// </summary>
        CanLink link;
        readonly FormDriver ui = new FormDriver("expert");

        public CanTests()
        {
            device = new Device(dir, true) { Out = null };
            link = new CanLink(device, 5, 500);
            // The window is set to the link's rate and node; the optional third argument of
            // SelectCan, used below, names an adapter serial.
            ui.SelectCan("500", "5");
        }

        public void Dispose()
        {
            ui.Dispose();
            link.Dispose();
            Environment.SetEnvironmentVariable("IXXAT_STUB_ADAPTERS", null);
            Environment.SetEnvironmentVariable("IXXAT_STUB_GUID", null);
            Directory.Delete(dir, true);
        }

        [Fact]
        public void ConnectFromFirmwareAndBootloaderAtTwoRatesAndAdapterSerials()
        {
            // With SetMode(false) the connect starts from firmware, and it must leave the device
            // in the bootloader.
            device.SetMode(false);
            Assert.Contains("**SUCCESS**", ui.Run("buttonCheckConnection"));
            Assert.True(device.InBootloader);

            link.Dispose();
            // The old link is disposed first; the new one answers as node 9 at 125 kbit/s, and the
            // window is switched to the same pair with the first adapter's default serial
            // HW000001.
            link = new CanLink(device, 9, 125);
            ui.SelectCan("125", "9", "HW000001");
            Assert.Contains("**SUCCESS**", ui.Run("buttonCheckConnection"));
            ui.SelectCan("125", "9", "HW999");
            // HW999 matches no listed adapter, so the connect fails and names that serial.
            Assert.Contains("\"HW999\" could not be found", ui.Run("buttonCheckConnection"));

            // Two adapters that report their id as a Guid: their serials are listed, and one is chosen by serial.
            Environment.SetEnvironmentVariable("IXXAT_STUB_GUID", "1");
            Environment.SetEnvironmentVariable("IXXAT_STUB_ADAPTERS", "2");
            ui.SelectCan("125", "9");
            // Adapter 0 reports HW000001 and adapter 1 reports HW000001-1, each as a Guid built
            // from the ASCII text padded with NUL to 16 bytes. With no serial chosen, the expected
            // list shows them as text, so each Guid must be turned back into its string.
            Assert.Contains("among: HW000001,HW000001-1", ui.Run("buttonCheckConnection"));
            ui.SelectCan("125", "9", "HW000001-1");
            Assert.Contains("**SUCCESS**", ui.Run("buttonCheckConnection"));
        }

        /// <summary>
        /// Opens a HardwareCanIxxat directly at node 5 and 500 kbit/s on adapter HW000001, with
        /// bootup messages not taken as valid.
        /// </summary>
        static HardwareCanIxxat OpenAdapter()
        {
            var hardware = new HardwareCanIxxat();
            hardware.SetModuleConfiguration(new ConfigurationValues("Hardware_baudrate=500,Hardware_nodeId=5,Hardware_adapterSerial=HW000001," +
                "Hardware_receiveTimeout=1000,Hardware_transmitTimeout=1000,Hardware_bootupMessageIsValid=false"), "");
            hardware.Open();
            return hardware;
        }

        [Fact]
        public void AnAdapterReceivesItsAnswerAfterAnotherOpenedAndPastAStrayFrame()
        {
            HardwareCanIxxat first = OpenAdapter();
            OpenAdapter().Close();
            // The first four bytes hold identifier 0x605, the node 5 SDO request (0x600 + 5); then
            // come eight data bytes, with 0x40 as the command and the index low byte first. The
            // reply comes on 0x585, so its byte 3 is 0x85.
            var request = new List<byte> { 0, 0, 6, 5, 0x40, 0x41, 0x60, 0, 0, 0, 0, 0 }; // SDO upload 6041:00
            ushort tries = 0;
            Assert.Equal(0x85, first.Send(request, true, 1, ref tries)[3]);

            // A frame of node 6 and then the answer both arrive before the receive waits.
            link.OtherNode = 6;
            // Sent without taking an answer, so the stray node 6 frame and the reply both wait in
            // the reader's receive FIFO.
            first.Send(request, false, 1, ref tries);
            // The pause lets both datagrams land in the FIFO before Receive runs, so Receive must
            // pass over the node 6 frame already queued rather than return it.
            Thread.Sleep(300);
            Assert.Equal(0x85, first.Receive()[3]);
            first.Close();
        }

        [Fact]
        public void UploadRebootContinueVersion()
        {
            // Built with 2 as the third argument, the file's upload logs DFCC 0 and DFCC 1, one
            // chunk entry fewer than the default file in the Ethernet tests.
            ui.Text("textBoxUploadFile", Firmware.Fw(Path.Combine(dir, "a.fw"), device.ProductCode, 2));
            Assert.Contains("**SUCCESS**", ui.Run("buttonStartUpload"));
            Assert.Equal(new[] { "B5A5 4", "DFEB 0", "DFCC 0", "DFCC 1", "D061 4" }, device.Received);
            ui.Check("checkBoxExpert");
            Assert.Contains("**SUCCESS**", ui.Run("buttonStartVersion"));
            // The version readout shows the product id as hex bytes, each followed by a space.
            Assert.Equal("00 00 0A 0A ", ui.Get<TextBox>("textBoxProductId").Text);
            Assert.Contains("**SUCCESS**", ui.Run("buttonReboot"));
            Assert.Contains("**SUCCESS**", ui.Run("buttonContinue"));
            Assert.False(device.InBootloader);
        }

        [Fact]
        public void OtpMacSerialHardwareVersionDeviceName()
        {
            ui.Check("radioButtonMac");
            ui.Text("textBoxNewMac", "44-AA-E8-0A-0B-0C");
            ui.Check("radioButtonThirdTry");
            Assert.Contains("**SUCCESS**", ui.Run("buttonStartOtp"));
            // The third try of the MAC lands at 0x60, against 0 for the first try in the Ethernet
            // tests; each three-byte half of the address is followed by 0xFF.
            Assert.Equal(new byte[] { 0x44, 0xAA, 0xE8, 0xFF, 0x0A, 0x0B, 0x0C, 0xFF }, device.Otp.Skip(0x60).Take(8));
            ui.Check("radioButtonSerial");
            ui.Text("textBoxNewSerial", "CAN-1");
            Assert.Contains("**SUCCESS**", ui.Run("buttonStartOtp"));
            // The serial is right-aligned in a 28-byte field padded with spaces: 23 spaces plus
            // the 5 characters of CAN-1, at the first-try slot 0x10.
            Assert.Equal(new string(' ', 23) + "CAN-1", Encoding.ASCII.GetString(device.Otp, 0x10, 28));
            ui.Text("comboBoxHardwareVersion", "Rev 2");
            ui.Check("radioButtonHWVersion");
            Assert.Contains("**SUCCESS**", ui.Run("buttonStartOtp"));
            // Rev 2 is stored big-endian as 00 00 00 02, at the first-try slot 0x4C.
            Assert.Equal(new byte[] { 0, 0, 0, 2 }, device.Otp.Skip(0x4C).Take(4));
            ui.Text("comboBoxDeviceName", "Test drive (B)");
            ui.Check("radioButtonDeviceName");
            ui.Check("radioButtonSecondTry");
            Assert.Contains("**SUCCESS**", ui.Run("buttonStartOtp"));
            // On the second try the device name goes to 0x50, eight bytes past the first-try name
            // slot 0x48 seen in the Ethernet tests.
            Assert.Equal(new byte[] { 0, 0, 0x12, 0x34 }, device.Otp.Skip(0x50).Take(4));
        }

        [Fact]
        public void RecoverWithAndWithoutBootupDetection()
        {
            ui.Uncheck("checkBoxBootupDetection");
            Assert.Contains("**SUCCESS**", ui.Run("buttonRecoverStart"));
            ui.Check("checkBoxBootupDetection");
            // A one-shot timer calls SetMode(true) 1500 ms after the second recover begins, while
            // Run is still waiting. The log must both ask for a restart and end in success.
            var restart = new System.Threading.Timer(_ => device.SetMode(true), null, 1500, System.Threading.Timeout.Infinite);
            string log = ui.Run("buttonRecoverStart");
            Assert.Contains("**SUCCESS**", log);
            Assert.Contains("Please restart controller.", log);
        }

        [Fact]
        public void OdAccessAndNanoJInFirmwareMode()
        {
            device.SetMode(false);
            ui.Text("textBoxIndex", "1008");
            ui.Text("textBoxSubindex", "0");
            // button13 reads the entry as text, button1 writes textBoxValue, and button17 reads a
            // value back, so the 15 written to 6040:00 must come back.
            Assert.Contains("1008:00=Controller stand-in", ui.Run("button13"));
            ui.Text("textBoxIndex", "6040");
            ui.Text("textBoxValue", "15");
            Assert.Contains("**SUCCESS**", ui.Run("button1"));
            Assert.Contains("6040:00=15", ui.Run("button17"));

            // The bytes run 0 to 255 and wrap, so an order or offset error shows in the
            // comparison.
            byte[] program = Enumerable.Range(0, 1500).Select(i => (byte)i).ToArray();
            File.WriteAllBytes(Path.Combine(dir, "vmmcode.usr"), program);
            ui.Text("textBoxVmm", Path.Combine(dir, "vmmcode.usr"));
            Assert.Contains("**SUCCESS**", ui.Run("buttonStartVmmUpload"));
            Assert.Equal(program, device.NanoJ.Take(1500));
            // After the upload the device holds 2048 bytes, and the first 1500 must equal the
            // file.
            Assert.Equal(2048, device.NanoJ.Length);
            Assert.Contains("**SUCCESS**", ui.Run("buttonStartVmm"));
            Assert.True(device.NanoJRunning);
            Assert.Contains("**SUCCESS**", ui.Run("buttonStopVmm"));
            Assert.Contains("**SUCCESS**", ui.Run("buttonEraseVmm"));
            Assert.Null(device.NanoJ);
        }

        [Fact]
        public void SdoAbortOtherNodesInvalidBitrateAndNoAdapter()
        {
            device.SetMode(false);
            ui.Text("textBoxIndex", "6041");
            ui.Text("textBoxSubindex", "0");
            ui.Text("textBoxValue", "1");
            // The device answers a write to 6041:00 with an SDO abort, and the log shows its text.
            Assert.Contains("CANopen: Write on a read only object", ui.Run("button1"));
            ui.Text("textBoxIndex", "5FFF");
            Assert.Contains("CANopen: tried to access object that does not exist", ui.Run("button17"));
            // The size of a string entry cannot be read, and that error ends the write.
            ui.Text("textBoxIndex", "1008");
            Assert.Contains("this function is for expedited upload only!", ui.Run("button1"));
            // A subindex that is not hex stops the read before it starts; the buttons stay usable.
            ui.Text("textBoxSubindex", "zz");
            Assert.ThrowsAny<Exception>(() => ui.Click("button17"));
            ui.Text("textBoxSubindex", "0");

            // Frames of node 6 are now mixed in, and the read must still report node 5's value.
            link.OtherNode = 6;
            ui.Text("textBoxIndex", "6041");
            Assert.Contains("6041:00=592", ui.Run("button17"));

            // 300 is not among the CanBitrate values (10, 20, 50, 125, 250, 500, 800, 1000).
            ui.SelectCan("300", "5");
            Assert.Contains("Invalid bitrate (300 KBit)", ui.Run("button17"));
            ui.SelectCan("500", "5");
            Environment.SetEnvironmentVariable("IXXAT_STUB_ADAPTERS", "0");
            Assert.Contains("No IXXAT adapter found", ui.Run("button17"));
        }

        [Fact]
        public void CanTabChangesAreNotImplementedAndGrabBootupIsUnknown()
        {
            ui.Check("radioButtonNewBitrate");
            ui.Text("comboBoxNewBitrate", "250");
            Assert.Contains("not implemented", ui.Run("buttonStartCan"));
            Assert.Contains("unknown action \"grabBootup\"", ui.Run("buttonGrabBootup"));
            ui.Check("radioButtonNewNodeId");
            // An id of x fails the job before any grabBootup step is logged, and the button is
            // enabled again afterwards.
            ui.Text("textBoxNewNodeId", "x");
            string log = ui.Run("buttonStartCan");
            Assert.Contains("**FAIL**", log);
            Assert.DoesNotContain("grabBootup", log);
            Assert.True(FormDriver.Ui(() => ui.Get<Button>("buttonStartCan").Enabled));
        }
    }
}
