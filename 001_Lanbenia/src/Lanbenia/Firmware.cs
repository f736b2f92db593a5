using System;

namespace Lanbenia
{

    // bridge for OdAccess
    abstract class Firmware : Module
    {

        public OdAccess mOdAccess;     // module for OD access



        // set firmware to bootloader mode via OD access
        public void SetToBootloaderModeViaOdAccess()
        {
            Log("SetToBootloaderModeViaOdAccess", Logger.DEBUG);

            mOdAccess.OdWrite(0x1F51, 1, 0x80, 0);    // enforce stop
            mOdAccess.OdWrite(0x2800, 1, 0x746F6F62, 0);	// enforce boot by writing 'boot' (0x746F6F62) in OD object 0x2800
        }


        public abstract void VmmUpload(String filename);

        public abstract void VmmErase();

        public abstract Boolean CheckIfInFirmwareMode();

        public abstract String GetFirmwareVersion();

        public abstract String GetHardwareVersion();

        public abstract String GetDeviceName();

        public abstract String GetSerialNumber();

	 }
}
