/*
 * Holds the bootloader, firmware and keychanger modules and builds each one for a chosen bus by
 * adding a concrete module through AddModule and keeping a typed reference to it. Bootloader and
 * keychanger are linked whichever is created first: each of their create methods attaches the pair
 * when the other already exists, so either call order ends up connected. Firmware stays
 * independent of both, and the class contributes no configuration of its own.
 */
namespace Lanbenia
{
    internal class SuperModule : Module
    {
        /// <summary>
        /// Each field is null until its Create method runs. Each Create call overwrites the field
        /// with the newly added module.
        /// </summary>
        public Bootloader mBootloader = null;
        public Firmware mFirmware = null;
        public Keychanger mKeychanger = null;

        public void CreateBootloader(BootloaderBus bootloaderBus)
        {
            switch (bootloaderBus)
            {
                case BootloaderBus.FileSystem:
                    mBootloader = (Bootloader)AddModule(new BootloaderFilesystem());
                    break;
                case BootloaderBus.Ethernet:
                    mBootloader = (Bootloader)AddModule(new BootloaderEthernet());
                    break;
                case BootloaderBus.Dummy:
                    mBootloader = (Bootloader)AddModule(new BootloaderDummy());
                    break;
                case BootloaderBus.Com2Spi:
                    mBootloader = (Bootloader)AddModule(new BootloaderSpi());
                    break;
                case BootloaderBus.CanIxxat:
                    mBootloader = (Bootloader)AddModule(new BootloaderCan());
                    break;

                default:
                    throw new LanbeniaException("bootloaderBus " + bootloaderBus + " does not exist",
                        LanbeniaException.ExceptionCause.Unspecified);
            }

            // This covers the case where the keychanger was created first. Without it, the
            // keychanger would have no bootloader, or would still point at the one this call
            // replaced.
            if (mKeychanger != null)
            {
                // link to an existing keychanger
                mKeychanger.AttachBootloader(mBootloader);
            }
        }

        public void CreateFirmware(FirmwareBus firmwareBus)
        {
            switch (firmwareBus)
            {
                case FirmwareBus.FileSystem:
                    mFirmware = (Firmware)AddModule(new FirmwareFilesystem());
                    break;
                case FirmwareBus.Ethernet:
                    mFirmware = (Firmware)AddModule(new FirmwareEthernet());
                    break;
                case FirmwareBus.Dummy:
                    mFirmware = (Firmware)AddModule(new FirmwareDummy());
                    break;
                case FirmwareBus.CanIxxat:
                    mFirmware = (Firmware)AddModule(new FirmwareCanIxxat());
                    break;
                case FirmwareBus.Com2Spi:
                    mFirmware = (Firmware)AddModule(new FirmwareComToSpi());
                    break;

                default:
                    throw new LanbeniaException("firmwareBus " + firmwareBus + " does not exist",
                        LanbeniaException.ExceptionCause.Unspecified);
            }
        }

        public void CreateKeychanger(BootloaderBus bootloaderBus)
        {
            // Only FileSystem and Dummy get their own keychanger kind. Ethernet, Com2Spi, CanIxxat
            // and any other value take KeychangerNormal, so unlike the other create methods this
            // one never throws for an unknown bus.
            if (bootloaderBus == BootloaderBus.FileSystem)
            {
                mKeychanger = (Keychanger)AddModule(new KeychangerFilesystem());
            }
            else if (bootloaderBus == BootloaderBus.Dummy)
            {
                mKeychanger = (Keychanger)AddModule(new KeychangerDummy());
            }
            else
            {
                mKeychanger = (Keychanger)AddModule(new KeychangerNormal());
            }

            if (mBootloader != null)
            {
                // link to an existing bootloader
                mKeychanger.AttachBootloader(mBootloader);
            }
        }

        /// <summary>
        /// These empty overrides ignore incoming configuration values and report none (null).
        /// </summary>
        protected override void SetConfiguration(ConfigurationValues config) { }
        protected override ConfigurationTypes GetConfiguration() { return null; }
    }
}
