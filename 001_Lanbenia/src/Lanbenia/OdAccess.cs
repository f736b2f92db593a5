/*
 * Converts between integer values and the byte forms used for object dictionary entries, and
 * declares the read and write operations that concrete transports implement. The shared mHardware
 * and mStack fields hold the transport objects those implementations work through.
 */
using System;
using System.Collections.Generic;

namespace Lanbenia
{
    abstract class OdAccess : Module
    {
        public Hardware mHardware;
        public Stack mStack;

        public abstract void OdWrite(UInt16 index, Byte subindex, Int64 value, Byte lengthInByte = 0);
        public abstract void OdWriteArray(UInt16 index, Byte subindex, List<Byte> value);
        public abstract UInt32 OdRead(UInt16 index, Byte subindex, Byte lengthInByte=0);


        public abstract List<Byte> OdReadArray(UInt16 index, Byte subindex);
        public abstract string OdReadString(UInt16 index, Byte subindex);

        public abstract Byte GetOdEntryLengthInByte(UInt16 index, Byte subindex);

        /// <summary>
        /// Packs the low bytes of value most significant first, giving 4 bytes for lengths of 4 or
        /// more, 2 bytes for 2 or 3, and 1 byte otherwise, including 0. For example, 0x12345678
        /// with length 4 gives 12 34 56 78, and with length 2 gives 56 78. Bits above 32 are always
        /// dropped.
        /// </summary>
        public List<Byte> ConvertInt64ToListOfByte(Int64 value, Byte lengthInByte)
        {
            List<Byte> buffer = new List<Byte>();
            if (lengthInByte >= 4)
            {
                buffer.Add(Convert.ToByte((value >> 24) & 0xFF));
                buffer.Add(Convert.ToByte((value >> 16) & 0xFF));
            }
            if (lengthInByte >= 2)
            {
                buffer.Add(Convert.ToByte((value >> 8) & 0xFF));
            }
            buffer.Add(Convert.ToByte(value & 0xFF));

            return buffer;
        }


        /// <summary>
        /// Masks value to the given width, so -1 with length 2 becomes 0xFFFF (65535). Any length
        /// other than 1, 2 or 4 throws.
        /// </summary>
        protected UInt32 ConvertToUnsigned(Int64 value, Byte lengthInByte)
        {
            if (lengthInByte == 4)
            {
                return Convert.ToUInt32(value & 0xFFFFFFFF);
            }
            else if (lengthInByte == 2)
            {
                return Convert.ToUInt32(value & 0xFFFF);
            }
            else if (lengthInByte == 1)
            {
                return Convert.ToUInt32(value & 0xFF);
            }
            throw new LanbeniaException("invalid bytelength " + lengthInByte, LanbeniaException.ExceptionCause.Unspecified);
        }
    }
}
