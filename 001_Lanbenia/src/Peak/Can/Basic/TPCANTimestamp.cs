using System.Runtime.InteropServices;
using Peak.Can.Basic;

namespace Peak.Can.Basic
{
    /// <summary>
    /// Represents the time stamp of a CAN message
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct TPCANTimestamp
    {
        /// <summary>
        /// Base-value: milliseconds
        /// Giving more detail about when a CAN message associated to this timestamp
        /// was received in the bus - see remarks.
        /// 
        /// </summary>
        public uint millis;
        /// <summary>
        /// Roll-around counter for the milliseconds overflow, great than 0x0FFFF
        /// - every 0x10000 increments the <code>millis</code> value increases by 1 
        /// and <code>millis_overflow</code> decreases by 0x10.
        /// This increases the timestamp precision from 1ms to about 15us.
        /// </summary>
        public ushort millis_overflow;
        /// <summary>
        /// Timestamp counter in microseconds multiplied by 10.
        /// This value is used to create the timestamp.
        /// </summary>
        public ushort micros;
    }
}
