/*
 * Builds a firmware object from two modules: an OdAccessDummy registered with the base class, and
 * a HardwareComToSpi module registered and attached to it. Configuration is neither read nor
 * reported.
 */
using System;

namespace Lanbenia
{
    /// <summary>
    /// Firmware on the COM-to-SPI link. It holds the serial hardware that the configuration names
    /// (comPort, baudrate); no OD access is defined over this link, so every operation throws
    /// NotImplemented, as FirmwareDummy's do.
    /// </summary>
    class FirmwareComToSpi : Firmware
    {
        public FirmwareComToSpi()
            : base()
        {
            // AddModule's result is cast back, so the module is both registered with the base and
            // kept in the field; mOdAccess must be set before the next line assigns its hardware.
            mOdAccess = (OdAccess)AddModule(new OdAccessDummy());
            // Assigning mHardware gives the OD access object the COM-to-SPI hardware to use.
            mOdAccess.mHardware = (Hardware)AddModule(new HardwareComToSpi());
        }

        /// <summary>
        /// The values given are ignored, so configuring this firmware changes nothing here.
        /// </summary>
        protected override void SetConfiguration(ConfigurationValues config) { }
        /// <summary>
        /// Callers receive null rather than an empty set of configuration types.
        /// </summary>
        protected override ConfigurationTypes GetConfiguration() { return null; }
        public override void VmmUpload(String filename) { throw new LanbeniaException("function is not not implemented", LanbeniaException.ExceptionCause.NotImplemented); }
        public override void VmmErase() { throw new LanbeniaException("function is not not implemented", LanbeniaException.ExceptionCause.NotImplemented); }
        /// <summary>
        /// Callers that probe the mode get this exception, not false.
        /// </summary>
        public override Boolean CheckIfInFirmwareMode() { throw new LanbeniaException("function is not not implemented", LanbeniaException.ExceptionCause.NotImplemented); }
        public override String GetFirmwareVersion() { throw new LanbeniaException("function is not not implemented", LanbeniaException.ExceptionCause.NotImplemented); }
        public override String GetHardwareVersion() { throw new LanbeniaException("function is not not implemented", LanbeniaException.ExceptionCause.NotImplemented); }
        public override String GetDeviceName() { throw new LanbeniaException("function is not not implemented", LanbeniaException.ExceptionCause.NotImplemented); }
        public override String GetSerialNumber() { throw new LanbeniaException("function is not not implemented", LanbeniaException.ExceptionCause.NotImplemented); }
    }
}
