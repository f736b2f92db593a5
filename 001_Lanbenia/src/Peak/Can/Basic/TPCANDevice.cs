    
namespace Peak.Can.Basic
{
    /// <summary>
    /// Represents the physical device associated to a PCAN Device Handle.
    /// See Internal PCAN-Basic parameters in Basic PCAN-API Documentation to get about this.
    /// </summary>
    public enum TPCANDevice : byte
    {
        /// <summary>
        /// Undefined, unknown or not selected PCAN Device value
        /// </summary>
        PCAN_NONE = 0x00,
        /// <summary>
        /// PCAN Non-Plug&Play devices. NOT USED WITHIN PCAN-Basic API
        /// </summary>
        PCAN_PEAKCAN = 0x01,
        /// <summary>
        /// PCAN Non-Plug&Play devices. NOT USED WITHIN PCAN-Basic API
        /// </summary>
        PCAN_ISA = 0x02,
        /// <summary>
        /// PCAN Non-Plug&Play devices. NOT USED WITHIN PCAN-Basic API
        /// </summary>
        PCAN_DNG = 0x03,
        /// <summary>
        /// PCAN-PCI, PCAN-cPCI, PCAN-miniPCI, etc. Devices
        /// </summary>
        PCAN_PCI = 0x04,
        /// <summary>
        /// PCAN-USB Device
        /// </summary>
        PCAN_USB = 0x05,
        /// <summary>
        /// PCAN-PC Card Device. NOT USED WITHIN PCAN-Basic API
        /// </summary>
        PCAN_PCC = 0x06
    }
}
