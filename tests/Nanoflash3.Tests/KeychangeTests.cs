/*
 * Runs keychange and master-key jobs through the window in expert mode against a simulated Device
 * and a KeychangerLink on a fixed port, then checks which keys the Device ends up holding. Each
 * test gets its own temporary directory with a 16-byte and a 32-byte key file, and the keychanger
 * port is picked in the window before any job starts. Keychange fills in the key path, picks the
 * key radio button and returns the log of the run. Dispose closes the window before the link and
 * then deletes the directory.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using Controller;
using Xunit;

namespace Nanoflash3.Tests
{
    /// <summary>Keychange and master key (expert mode) through the keychanger dongle stand-in.</summary>
    public sealed class KeychangeTests : IDisposable
    {
        const string DonglePort = "/dev/ttyUSB93";
        readonly string dir = Path.Combine(Path.GetTempPath(), "kc-" + Guid.NewGuid().ToString("N"));
        readonly Device device;
        readonly KeychangerLink dongle;
        readonly FormDriver ui = new FormDriver("expert");
        /// <summary>
        /// key16 holds bytes 1 to 16 and key32 holds bytes 100 to 131, so each part of a key can be
        /// recognised in the asserts.
        /// </summary>
        readonly byte[] key16 = Enumerable.Range(1, 16).Select(i => (byte)i).ToArray();
        readonly byte[] key32 = Enumerable.Range(100, 32).Select(i => (byte)i).ToArray();

        public KeychangeTests()
        {
            device = new Device(dir, true) { Out = null };
            dongle = new KeychangerLink(DonglePort, _ => { });
            File.WriteAllBytes(Path.Combine(dir, "key16.bin"), key16);
            File.WriteAllBytes(Path.Combine(dir, "key32.bin"), key32);
            ui.PickPort("buttonKcPortRefresh", "comboBoxKcPorts", DonglePort);
        }

        public void Dispose()
        {
            ui.Dispose();
            dongle.Dispose();
            Directory.Delete(dir, true);
        }

        /// <summary>
        /// Run clears the log first, so the returned text belongs to this keychange only.
        /// </summary>
        string Keychange(string keyFile, string keyRadio)
        {
            ui.Text("textBoxKey", Path.Combine(dir, keyFile));
            ui.Check(keyRadio);
            return ui.Run("buttonStartKeychange");
        }

        [Fact]
        public void FirstSecondAndBothKeysOverEthernet()
        {
            using (new EthernetLink(device, IPAddress.Parse("127.0.0.2")))
            {
                ui.SelectEthernet();
                Assert.Contains("**SUCCESS**", Keychange("key16.bin", "radioButtonFirstKey"));
                Assert.Equal(key16, device.Key1);
                Assert.Contains("**SUCCESS**", Keychange("key16.bin", "radioButtonSecondKey"));
                Assert.Equal(key16, device.Key2);
                // With both keys chosen, the first 16 bytes of key32 go to Key1 and the last 16 go
                // to Key2, as the USB test also checks.
                Assert.Contains("**SUCCESS**", Keychange("key32.bin", "radioButtonBothKeys"));
                Assert.Equal(key32, device.Key1.Concat(device.Key2));
            }
        }

        [Fact]
        public void KeychangeOverSpiAndCan()
        {
            using (new SpiLink(device, "/dev/ttyUSB94"))
            {
                ui.SelectSpi("/dev/ttyUSB94");
                Assert.Contains("**SUCCESS**", Keychange("key16.bin", "radioButtonSecondKey"));
                Assert.Equal(key16, device.Key2);
            }
            using (new CanLink(device, 5, 500))
            {
                ui.SelectCan("500", "5");
                Assert.Contains("**SUCCESS**", Keychange("key32.bin", "radioButtonBothKeys"));
                Assert.Equal(key32.Take(16), device.Key1);
            }
        }

        [Fact]
        public void KeychangeOverUsbSendsSubCommandsThreeToFive()
        {
            using (new UsbLink(device, "K:"))
            {
                ui.SelectUsb("K");
                Assert.Contains("**SUCCESS**", Keychange("key32.bin", "radioButtonBothKeys"));
                Assert.Equal(key32.Skip(16), device.Key2);
                Assert.Equal(key32.Take(16), device.Key1);

                // A master key chosen on the USB dongle, then a keychange through the same keychanger.
                ui.PickPort("button10", "comboBoxKcPort2", DonglePort);
                ui.Text("comboBoxIndex", "0");
                Assert.Contains("**SUCCESS**", ui.Run("buttonMasterStart"));
                var api = ui.Get<NanoDll.NanoAPI>("nanoDll");
                // Called directly on the library after the master key job; with first argument 3,
                // key16 lands in Key1.
                Assert.True(api.StartKeychangeProcess(3, key16), api.ErrorString);
                Assert.Equal(key16, device.Key1);
            }
            // Removes the K: directory the USB link used, once the link is closed.
            Directory.Delete("K:", true);
        }

        [Fact]
        public void KeyFileChecksAndDongleErrorPaths()
        {
            // key16.txt was never written, so this message shows that the extension check runs
            // before the existence check.
            Assert.Contains("Error: keyfile must be a binary file!", Keychange("key16.txt", "radioButtonFirstKey"));
            Assert.Contains("Error: keyfile does not exist!", Keychange("missing.bin", "radioButtonFirstKey"));
            using (new EthernetLink(device, IPAddress.Parse("127.0.0.2")))
            {
                ui.SelectEthernet();
                // A 32-byte key file with only the first key chosen is answered with FAIL by the
                // keychanger.
                Assert.Contains("received 'FAIL' from Keychanger", Keychange("key32.bin", "radioButtonFirstKey"));
                // Each dongle fault is switched back off before the next case, so only one fault
                // is active per run.
                dongle.WrongLength = true;
                Assert.Contains("data length is", Keychange("key16.bin", "radioButtonFirstKey"));
                dongle.WrongLength = false;
                dongle.ForceCommand = 0x1234;
                Assert.Contains("expected command 0x7392 or 0x5104 or 0xF86B, but received command 0x1234", Keychange("key16.bin", "radioButtonFirstKey"));
                dongle.ForceCommand = null;
                // A device that trusts another master key refuses the dongle's answer.
                device.MasterKeyIndex = 4;
                Assert.Contains("received 'FAIL' from Bootloader", Keychange("key16.bin", "radioButtonFirstKey"));
                // The refused answer leaves Key1 unset.
                Assert.Null(device.Key1);
            }
        }

        [Fact]
        public void MasterKeySelection()
        {
            ui.PickPort("button10", "comboBoxKcPort2", DonglePort);
            ui.Text("comboBoxIndex", "x");
            // A non-numeric index makes the click throw on the UI thread, and Control.Invoke
            // rethrows the exception to the test.
            Assert.ThrowsAny<Exception>(() => ui.Click("buttonMasterStart"));
            ui.Text("comboBoxIndex", "7");
            dongle.DelayMs = 1000; // within the Timing tab's receive timeout of 2000 ms
            Assert.Contains("**SUCCESS**", ui.Run("buttonMasterStart"));
            Assert.Equal(7, dongle.MasterKeyIndex);
        }

        [Fact]
        public void StopInterruptsAKeychangeThatRetriesAsTheTimingTabSays()
        {
            using (new EthernetLink(device, IPAddress.Parse("127.0.0.2")))
            {
                ui.SelectEthernet();
                // "Retries KC" 0 reaches the keychanger: it retries a silent dongle until Stop.
                ui.Text("textBox5", "0");
                dongle.Silent = true;
                ui.Text("textBoxKey", Path.Combine(dir, "key16.bin"));
                ui.Click("buttonStartKeychange");
                // Gives the job time to start retrying the silent dongle before Stop is clicked.
                System.Threading.Thread.Sleep(1500);
                Assert.Contains("INTERRUPTED", ui.Run("buttonStopKeychange"), StringComparison.OrdinalIgnoreCase);
            }
        }

        [Fact]
        public void EncryptThroughTheApi()
        {
            var api = new NanoDll.NanoAPI();
            api.InitKeychanger(DonglePort, BootloaderBusFor.Spi);
            byte[] salt = null;
            byte[] data = { 1, 2, 3, 4, 5 };
            // salt is passed in as null and comes back filled with 16 bytes; Device.Seal with the
            // same key and salt must give back the plain data.
            byte[] sealedData = api.EncryptByKeychanger(data, ref salt, key16, true);
            Assert.Equal(16, salt.Length);
            Assert.Equal(data, Device.Seal(key16, salt, sealedData));
            // A 32-byte key is refused with an exception, and the reason is still readable in
            // ErrorString afterwards.
            Assert.Throws<Lanbenia.LanbeniaException>(() => api.EncryptByKeychanger(data, ref salt, key32, true));
            Assert.Contains("key should be 16 Byte but is 32 Byte", api.ErrorString);
        }

        /// <summary>
        /// Names the Com2Spi bus for the InitKeychanger call above.
        /// </summary>
        static class BootloaderBusFor { public const Lanbenia.BootloaderBus Spi = Lanbenia.BootloaderBus.Com2Spi; }
    }
}
