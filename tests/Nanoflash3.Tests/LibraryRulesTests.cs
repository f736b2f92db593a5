/*
 * Checks rules of the library directly, without the window. These cover configuration strings of
 * the form name=Type#default, the bytes that an SPI stack of three layers builds and accepts, and
 * how NanoFieldbusAPI reports errors before a bootloader exists or is configured.
 */
using System.Collections.Generic;
using Lanbenia;
using Xunit;

namespace Nanoflash3.Tests
{
    /// <summary>Rules of the library that every job rests on: configuration strings and frames.</summary>
    public class LibraryRulesTests
    {
        [Fact]
        public void ConfigurationStringsRoundTripAndReplaceBySuffix()
        {
            // Each entry is name=Type#default, so comPort has an empty default and baudrate has
            // 9600.
            var types = new ConfigurationTypes("Bootloader_Hardware_comPort=String#,Bootloader_Hardware_baudrate=Int32#9600,");
            var values = new ConfigurationValues();
            values.AddDefaultValues(types);
            // Parameters are matched by the end of their name, so comPort reaches
            // Bootloader_Hardware_comPort.
            values.ReplaceAllParameters("comPort", "/dev/ttyUSB0");
            var back = new ConfigurationValues(values.ToParameterString());
            Assert.Equal("/dev/ttyUSB0", back.GetAsString("Bootloader_Hardware_comPort"));
            Assert.Equal(9600, back.GetAsInt32("Bootloader_Hardware_baudrate"));
            // ReplaceParameter returns the value it replaced.
            Assert.Equal("9600", back.ReplaceParameter("baudrate", "115200"));

            // No parameter name ends with ipAddress, so nothing is replaced and the call throws.
            Assert.Throws<LanbeniaException>(() => values.ReplaceAllParameters("ipAddress", "1"));
            Assert.Throws<LanbeniaException>(() => back.ReplaceParameter("_", "x"));
            // An entry without # is refused.
            Assert.Throws<LanbeniaException>(() => new ConfigurationTypes("a=String"));
            // A name given twice fails with ArgumentException.
            Assert.Throws<System.ArgumentException>(() => new ConfigurationValues("a=1,a=2"));
            Assert.Throws<LanbeniaException>(() => new ConfigurationValues("a=yes").GetAsBool("a"));
            Assert.Throws<LanbeniaException>(() => new ConfigurationValues("a=").CheckConfigurationValues());
        }

        /// <summary>
        /// Layers 0 to 2 sit over HardwareDummy; the internal layer is unencrypted, with version
        /// 512 and command 33925, and both values show up as bytes in the frames below.
        /// </summary>
        static Stack SpiStack()
        {
            var stack = new Stack(3, new HardwareDummy());
            stack.AddLayer(new LayerComToSpi(0), 0);
            stack.AddLayer(new LayerNanoSpi(1), 1);
            stack.AddLayer(new LayerLanbeniaIntern(2), 2);
            stack.SetLayerParameters(LayerLanbeniaIntern.LAYER_NAME, LayerLanbeniaIntern.CONFIG_IS_ENCRYPTED, "false");
            stack.SetLayerParameters(LayerLanbeniaIntern.LAYER_NAME, LayerLanbeniaIntern.CONFIG_VERSION, "512");
            stack.SetLayerParameters(LayerLanbeniaIntern.LAYER_NAME, LayerLanbeniaIntern.CONFIG_COMMAND, "33925");
            return stack;
        }

        [Fact]
        public void SpiStackFramesNtThenInternalHeader()
        {
            var data = new List<byte> { 1, 2, 3 };
            SpiStack().CreateMessage(ref data);
            // The frame is NT, then length 11 (8 header bytes plus 3 data bytes), header size 00
            // 08, version 512 as 02 00, command 33925 as 84 85, data length 00 03, and then the
            // data.
            Assert.Equal(new byte[] { (byte)'N', (byte)'T', 0, 11, 0, 8, 2, 0, 0x84, 0x85, 0, 3, 1, 2, 3 }, data.ToArray());
        }

        [Fact]
        public void SpiStackUnwrapsAnswerAndKeepsItsInfo()
        {
            var stack = SpiStack();
            // Length 12 is the 8-byte header plus 4 data bytes; command 99 63 is 39267, which
            // GetInfo reports as text.
            var answer = new List<byte> { (byte)'N', (byte)'T', 0, 12, 0, 8, 2, 0, 0x99, 0x63, 0, 4, (byte)'O', (byte)'K', (byte)'A', (byte)'Y' };
            stack.DeconstructMessage(ref answer);
            Assert.Equal("OKAY", System.Text.Encoding.ASCII.GetString(answer.ToArray()));
            Assert.Equal("OKAY", stack.GetInfo(LayerLanbeniaIntern.LAYER_NAME, LayerLanbeniaIntern.INFO_FIRST4BYTEOFDATA));
            Assert.Equal("39267", stack.GetInfo(LayerLanbeniaIntern.LAYER_NAME, LayerLanbeniaIntern.INFO_COMMAND));
        }

        [Theory]
        [InlineData(new byte[] { (byte)'N', (byte)'X', 0, 0 })]                          // not NT
        [InlineData(new byte[] { (byte)'N', (byte)'T', 0, 9, 0, 8, 2, 0, 0, 0, 0, 0 })]  // NT length off
        [InlineData(new byte[] { (byte)'N', (byte)'T', 0, 2, 0, 9 })]                    // header size 9
        [InlineData(new byte[] { (byte)'N', (byte)'T', 0, 8, 0, 8, 2, 0, 0, 0, 0, 5 })]  // payload short
        [InlineData(new byte[] { (byte)'N', (byte)'T' })]                                // too short
        public void BrokenAnswersAreRefused(byte[] frame)
        {
            var data = new List<byte>(frame);
            // A fresh stack is built for each frame, so no state carries over between cases.
            Assert.Throws<LanbeniaException>(() => SpiStack().DeconstructMessage(ref data));
        }

        [Fact]
        public void ApiRefusesBootloaderNotCreatedOrNotConfigured()
        {
            var api = new NanoFieldbusAPI();
            // With exceptions off, failures return false and leave text in GetErrorMessage; once
            // exceptions are turned back on, the same kind of failure throws instead.
            api.EnableExceptions(false);
            Assert.False(api.BootloaderConnect(false));
            Assert.Contains("not been created", api.GetErrorMessage());
            api.CreateBootloader(BootloaderBus.Ethernet);
            Assert.False(api.BootloaderSendContinue());
            Assert.Contains("not been configured", api.GetErrorMessage());
            api.EnableExceptions(true);
            Assert.Throws<LanbeniaException>(() => api.BootloaderSendReboot());
        }
    }
}
