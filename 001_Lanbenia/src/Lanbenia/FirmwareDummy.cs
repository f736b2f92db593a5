/*
 * Firmware variant with no device behind it. The OD access is an OdAccessDummy, and every firmware
 * operation throws a LanbeniaException with cause NotImplemented.
 */
using System;


namespace Lanbenia
{
    class FirmwareDummy : Firmware
    {

        public FirmwareDummy()
            : base()
        {
            // use dummy for OdAccess

            mOdAccess = (OdAccess)AddModule(new OdAccessDummy());
        }


        /// <summary>
        /// Takes no settings, and GetConfiguration returns null to mean none. The merging overload
        /// of ConfigurationTypes.AddConfig skips a null argument.
        /// </summary>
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


        public override Boolean CheckIfInFirmwareMode()
        {
            throw new LanbeniaException("function is not not implemented", LanbeniaException.ExceptionCause.NotImplemented);
        }


        public override String GetFirmwareVersion()
        {
            throw new LanbeniaException("function is not not implemented", LanbeniaException.ExceptionCause.NotImplemented);
        }

        public override String GetHardwareVersion()
        {
            throw new LanbeniaException("function is not not implemented", LanbeniaException.ExceptionCause.NotImplemented);
        }

        public override String GetDeviceName()
        {
            throw new LanbeniaException("function is not not implemented", LanbeniaException.ExceptionCause.NotImplemented);
        }

        public override String GetSerialNumber()
        {
            throw new LanbeniaException("function is not not implemented", LanbeniaException.ExceptionCause.NotImplemented);
        }


    }
}
