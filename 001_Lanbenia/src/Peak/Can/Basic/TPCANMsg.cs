using System.Runtime.InteropServices;
    
namespace Peak.Can.Basic
{
    /// <summary>
    /// Represents a PCAN message
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct TPCANMsg
    {
        /// <summary>
        /// 11/29 bit Message Identifier
        /// </summary>
        public uint ID;
        /// <summary>
        /// Type of the Message - See values bellow (MessageType)
        /// </summary>
        [MarshalAs(UnmanagedType.U1)]
        public TPCANMessageType MSGTYPE;
        /// <summary>
        /// Data Length Code of the Message (0..8)
        /// </summary>
        public byte LEN;
        /// <summary>
        /// Data of the Message (DATA[0]..DATA[7])
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
        public byte[] DATA;
    }
}
