/*
 * Reads controller information and manages the VMM file through a mass-storage drive. The drive
 * root comes from the first character of the configured usbPort, so both "E" and "E:" give "E:/".
 * Version, device name and hardware strings are read from fixed offsets in INFO.BIN through
 * HardwareFilesystem. SetConfiguration must run before any file method, because each of them
 * indexes usbPort.
 */
using System;
using System.IO;

namespace Lanbenia
{
	class FirmwareFilesystem : Firmware
	{
		string usbPort;

        public FirmwareFilesystem() : base()
        {
            mOdAccess = (OdAccess)AddModule(new OdAccessMassStorage());
        }

		protected override void SetConfiguration(ConfigurationValues config)
		{
			usbPort = config.GetAsString(mConfigurationPrefix + "usbPort");
		}
		protected override ConfigurationTypes GetConfiguration()
		{
			ConfigurationTypes result = new ConfigurationTypes();
			result.AddConfig(mConfigurationPrefix + "usbPort", "String", "");
			return result;
		}

		public override void VmmUpload(String filename)
		{
			Log("uploading VMM...", Logger.DEBUG);
			try
			{
				// The old file is deleted before the copy because File.Copy without overwrite
				// fails when the target exists, while File.Delete does not fail when the file is
				// absent.
				string dst = usbPort[0] + ":/VMMCODE.USR";

				File.Delete(dst);

				File.Copy(filename, dst);
			}
			catch (Exception exception)
			{
				// Any I/O failure keeps only its message and is raised as an Unspecified
				// LanbeniaException.
				throw new LanbeniaException(exception.Message, LanbeniaException.ExceptionCause.Unspecified);
			}
			Log("...VMM uploaded", Logger.DEBUG);
		}
		public override void VmmErase()
		{
			Log("erasing VMM...", Logger.DEBUG);
			try
			{
				File.Delete(usbPort[0] + ":/VMMCODE.USR");
			}
			catch (Exception exception)
			{
				throw new LanbeniaException(exception.Message, LanbeniaException.ExceptionCause.Unspecified);
			}
			Log("...VMM erased. PLEASE RESTART CONTROLLER!", Logger.APPLICATION);
		}
		public override bool CheckIfInFirmwareMode()
		{
			// Firmware mode means INFO.BIN exists and BOOTMODE.!!! does not, so a drive that is
			// absent gives false here rather than an exception.
			return File.Exists(usbPort[0] + ":/INFO.BIN") && !File.Exists(usbPort[0] + ":/BOOTMODE.!!!");
		}
		public override String GetFirmwareVersion()
		{
			return HardwareFilesystem.GetStringFromInfoBin(usbPort, 112);
		}
		public override String GetDeviceName()
		{
			return HardwareFilesystem.GetStringFromInfoBin(usbPort, 64);
		}
		public override String GetHardwareVersion()
		{
			return HardwareFilesystem.GetStringFromInfoBin(usbPort, 100);
		}
		public override String GetSerialNumber()
		{
			return HardwareFilesystem.GetSerialNumber(usbPort);
		}

	} // class FirmwareFilesystem
} // namespace Lanbenia
