// Example: the part PND-Studio plays as a host of Lanbenia, through
// Lanbenia.PndStudio.PNDStudioInterfaceImplementer (bus names and configuration as strings):
// create bootloader and firmware, configure them for the controller, connect, write one OTP value,
// start the firmware, read and write one object. Run against the controller stand-in, from bin/:
//   mono Controller.exe --links eth &      then      mono PndStudioHost.exe [Ethernet] [127.0.0.2]
using System;
using System.IO;
using System.Net.NetworkInformation;
using Lanbenia;
using Lanbenia.PndStudio;

public static class PndStudioHost
{
    public static int Main(string[] args)
    {
        try
        {
            return Run(args.Length > 0 ? args[0] : "Ethernet", args.Length > 1 ? args[1] : "127.0.0.2", Console.Out) ? 0 : 1;
        }
        catch (LanbeniaException e)
        {
            Console.WriteLine("error: " + e.Message);
            return 2;
        }
    }

    /// <summary>Does the host's part on the named bus; prints each result. Returns false at the first failure.</summary>
    public static bool Run(string bus, string ipAddress, TextWriter output)
    {
        var pnd = new PNDStudioInterfaceImplementer();
        pnd.EnableExceptions(false);
        Func<string, bool, bool> report = (step, ok) =>
        {
            output.WriteLine(step + ": " + (ok ? "ok" : "failed: " + pnd.GetErrorMessage()));
            return ok;
        };
        if (!report("CreateBootloader " + bus, pnd.CreateBootloader(bus)) || !report("CreateFirmware " + bus, pnd.CreateFirmware(bus)))
            return false;

        var bootloader = new ConfigurationValues();
        bootloader.AddDefaultValues(new ConfigurationTypes(pnd.GetBootloaderConfiguration()));
        output.WriteLine("bootloader configuration: " + bootloader.ToParameterString());
        bootloader.ReplaceAllParameters("macAddress", "44-AA-E8-00-00-00");
        bootloader.ReplaceAllParameters("networkAdapterIndex", NetworkInterface.LoopbackInterfaceIndex.ToString());
        var firmware = new ConfigurationValues();
        firmware.AddDefaultValues(new ConfigurationTypes(pnd.GetFirmwareConfiguration()));
        firmware.ReplaceAllParameters("ipAddress", ipAddress);
        if (!report("SetBootloaderConfiguration", pnd.SetBootloaderConfiguration(bootloader.ToParameterString()))
            || !report("SetFirmwareConfiguration", pnd.SetFirmwareConfiguration(firmware.ToParameterString()))
            || !report("BootloaderConnect", pnd.BootloaderConnect(true))
            || !report("BootloaderWriteSerialToOTP PND-0001", pnd.BootloaderWriteSerialToOTP("PND-0001", 1))
            || !report("BootloaderSendContinue", pnd.BootloaderSendContinue()))
            return false;

        output.WriteLine("OdRead 6060:00 = " + pnd.OdRead(0x6060, 0, true));
        if (!report("OdWrite 6060:00 = 3", pnd.OdWrite(0x6060, 0, 3, 1, true)))
            return false;
        output.WriteLine("OdRead 6060:00 = " + pnd.OdRead(0x6060, 0, true));
        return true;
    }
}
