// Part of the controller stand-in (see Device.cs): the console program that starts the links.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Net;
using System.Threading;

namespace Controller
{
    public static class Program
    {
        const string Usage = @"Controller stand-in. Options (defaults in brackets):
  --links eth,spi,kc,usb,can  links to serve [eth]
  --mode boot|firmware        mode at start [boot]
  --state DIR                 folder for what it received: otp.bin, flash.bin, od.txt, ... [controller-state]
  --ip ADDRESS                Ethernet address on loopback [127.0.0.2]
  --spi LINK                  SPI adapter's port: a link made to the pseudo-terminal [/dev/ttyUSB90]
  --kc LINK                   keychanger dongle's port, a link to a second pseudo-terminal [/dev/ttyUSB92]
  --master-key N              the master key the device trusts [0]
  --usb FOLDER                the USB drive: a folder named like the drive, e.g. E: [E:]
  --node-id N, --bitrate KBIT CAN node id and bitrate [1, 1000]
  --silent SECONDS            bootloader links stay silent for this long after the start [0]
  --product-code N, --hardware-version N, --bootloader-version N, --build TEXT   version answer";

        public static int Main(string[] args)
        {
            var options = new Dictionary<string, string>();
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                if (!args[i].StartsWith("--")) { Console.Error.WriteLine(Usage); return 2; }
                options[args[i].Substring(2)] = args[i + 1];
            }
            if (args.Length % 2 != 0) { Console.Error.WriteLine(Usage); return 2; }
            Func<string, string, string> get = (name, def) => options.ContainsKey(name) ? options[name] : def;
            Func<string, uint> number = text => text.StartsWith("0x") ? uint.Parse(text.Substring(2), NumberStyles.HexNumber) : uint.Parse(text);

            var device = new Device(get("state", "controller-state"), get("mode", "boot") == "boot");
            device.ProductCode = number(get("product-code", "0x00000A0A"));
            device.HardwareVersion = number(get("hardware-version", "0x00000002"));
            device.BootloaderVersion = number(get("bootloader-version", "0x00010005"));
            device.Build = get("build", device.Build);
            device.MasterKeyIndex = int.Parse(get("master-key", "0"));
            DateTime silentUntil = DateTime.Now.AddSeconds(double.Parse(get("silent", "0"), CultureInfo.InvariantCulture));

            foreach (string link in get("links", "eth").Split(','))
            {
                switch (link)
                {
                    case "eth":
                        new EthernetLink(device, IPAddress.Parse(get("ip", "127.0.0.2"))) { SilentUntil = silentUntil };
                        break;
                    case "spi":
                        new SpiLink(device, get("spi", "/dev/ttyUSB90")) { SilentUntil = silentUntil };
                        break;
                    case "kc":
                        new KeychangerLink(get("kc", "/dev/ttyUSB92"), device.Log);
                        break;
                    case "usb":
                        new UsbLink(device, get("usb", "E:"));
                        break;
                    case "can":
                        new CanLink(device, byte.Parse(get("node-id", "1")), ushort.Parse(get("bitrate", "1000"))) { SilentUntil = silentUntil };
                        break;
                    default:
                        Console.Error.WriteLine("unknown link " + link + "\n" + Usage);
                        return 2;
                }
            }
            device.Log("ready, " + (device.InBootloader ? "bootloader" : "firmware") + " mode; type \"restart\" to restart it into the bootloader");
            if (DateTime.Now < silentUntil)
            {
                // The device starts when the silent time is over.
                Thread.Sleep(silentUntil - DateTime.Now);
                device.SetMode(device.InBootloader);
            }
            string line;
            while ((line = Console.ReadLine()) != null)
                if (line.Trim() == "restart") device.SetMode(true);
            Thread.Sleep(Timeout.Infinite);
            return 0;
        }
    }
}
