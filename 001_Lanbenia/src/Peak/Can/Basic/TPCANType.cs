using System;

namespace Peak.Can.Basic
{
    /// <summary>
    /// Represents the type of a non-PnP hardware
    /// NOT USED WITHIN PCAN-Basic API. Only Defined For Convert
    /// </summary>
    public enum TPCANType : byte
    {
        /// <summary>
        /// PCAN-ISA 82C200
        /// </summary>
        PCAN_TYPE_ISA = 0x01,
        /// <summary>
        /// PCAN-ISA SJA1000
        /// </summary>
        PCAN_TYPE_ISA_SJA = 0x09,
        /// <summary>
        /// PHYTEC ISA
        /// </summary>
        PCAN_TYPE_ISA_PHYTEC = 0x04,
        /// <summary>
        /// PCAN-Dongle
        /// </summary>
        PCAN_TYPE_DNG = 0x02,
        /// <summary>
        /// PCAN-Dongle EPP
        /// </summary>
        PCAN_TYPE_DNG_EPP = 0x03,
        /// <summary>
        /// PCAN-Dongle SJA
        /// </summary>
        PCAN_TYPE_DNG_SJA = 0x05,
        /// <summary>
        /// PCAN-Dongle SJA EPP
        /// </summary>
        PCAN_TYPE_DNG_SJA_EPP = 0x06
    }
}
