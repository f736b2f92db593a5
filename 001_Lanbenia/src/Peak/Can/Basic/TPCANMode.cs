namespace Peak.Can.Basic
{
    /// <summary>
    /// Represents the type of filter to be used when using the function CAN_FilterMessages.
    /// </summary>
    public enum TPCANMode : byte
    {
        /// <summary>
        /// The PCAN message is a CAN Standard Frame (11-bit identifier)
        /// </summary>
        PCAN_MODE_STANDARD = 0x00,

        /// <summary>
        /// The PCAN message is a CAN Extended Frame (29-bit identifier)
        /// </summary>
        PCAN_MODE_EXTENDED = 0x02
    }
}
