using System;
using System.IO;
using System.Net;
using System.Text;
using Controller;
using Lanbenia;
using Lanbenia.PndStudio;
using Xunit;

namespace Nanoflash3.Tests
{
    /// <summary>PND-Studio's calls through PNDStudioInterfaceImplementer, as the example makes them.</summary>
    public class PndStudioTests
    {
        [Fact]
        public void ExampleHostConnectsWritesOtpContinuesAndUsesTheOd()
        {
            var device = new Device(null, false) { Out = null };
            var output = new StringWriter();
            // The link is disposed when the using statement ends, after Run returns. The run's log
            // is the assertion message, so a failure shows it.
            using (new EthernetLink(device, IPAddress.Parse("127.0.0.2")))
                Assert.True(PndStudioHost.Run("Ethernet", "127.0.0.2", output), output.ToString());
            // The serial fills 28 bytes at OTP offset 0x10, right-aligned: 20 spaces plus the 8
            // characters of PND-0001.
            Assert.Equal(new string(' ', 20) + "PND-0001", Encoding.ASCII.GetString(device.Otp, 0x10, 28));
            Assert.False(device.InBootloader);
            // The log must hold one read of 6060:00 returning 0 and another returning 3.
            Assert.Contains("OdRead 6060:00 = 0", output.ToString());
            Assert.Contains("OdRead 6060:00 = 3", output.ToString());
        }

        [Fact]
        public void UnknownBusNameIsRefused()
        {
            var pnd = new PNDStudioInterfaceImplementer();
            // The exception message quotes the refused bus name.
            Assert.Contains("invalid bus \"Profibus\"", Assert.Throws<LanbeniaException>(() => pnd.CreateBootloader("Profibus")).Message);
            Assert.Throws<LanbeniaException>(() => pnd.CreateFirmware("Com2Spi"));
        }
    }
}
