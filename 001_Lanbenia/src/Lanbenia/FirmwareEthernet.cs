using System;

namespace Lanbenia
{
	/// <summary>
	/// Reads controller data over Ethernet through OdAccessRest. VMM upload and erase are not
	/// available on this connection.
	/// </summary>
	class FirmwareEthernet : Firmware
	{
        public FirmwareEthernet() : base()
        {
            mOdAccess = (OdAccess)AddModule(new OdAccessRest());
        }

		protected override void SetConfiguration(ConfigurationValues config)
		{
		}
		protected override ConfigurationTypes GetConfiguration()
		{
			return null;
		}

		public override void VmmUpload(String filename)
		{
            throw new LanbeniaException("function is not not implemented", LanbeniaException.ExceptionCause.NotImplemented);
		}
		public override void VmmErase()
		{
            throw new LanbeniaException("function is not not implemented", LanbeniaException.ExceptionCause.NotImplemented);
		}
		/// <summary>
		/// Only the low 16 bits of object 0x1000 are compared. 402 is decimal, so a value of
		/// 0x00020192 passes and 0x00000402 does not.
		/// </summary>
		public override bool CheckIfInFirmwareMode()
		{
			// read type-index object
			uint typeIndex = mOdAccess.OdRead(0x1000, 0, 4);

			// mask relevant bits
			typeIndex &= 0x0000FFFF;

			// check if the controller is in firmware mode
			if (typeIndex != 402)
			{
				return false;
			}
			return true;
		}

		// returns the firmware version
		public override String GetFirmwareVersion()
		{
			return mOdAccess.OdReadString(0x100A, 0);
		}

		// returns the hardware version
		public override String GetHardwareVersion()
		{
			return mOdAccess.OdReadString(0x1009, 0);
		}

		// returns the device name
		public override String GetDeviceName()
		{
			return mOdAccess.OdReadString(0x1008, 0);
		}

		// returns the serial number
		public override String GetSerialNumber()
		{
			return mOdAccess.OdReadString(0x4040, 0);
		}

	} // class FirmwareEthernet
} // namespace Lanbenia
