using System;
using System.Collections;

namespace Lanbenia
{
    /// <summary>
    /// Class in which several lists of key-value-pairs can be stored. These key-value-pairs must be commonly known by all klasses which are going to exchange data.
    /// </summary>
    internal class LayerAttributes
    {
        /// <summary>
        /// Index of the configuration list. Settings in this list are checked by CheckAttributes
        /// and cleared again after each send.
        /// </summary>
        public static ushort typeConfig = 0;
        /// <summary>
        /// Index of the info list, which receive code fills and which is cleared before each
        /// receive.
        /// </summary>
        public static ushort typeInfo = 1;
        private byte[] mPlainData;
        /// <summary>
        /// Number of lists; typeConfig and typeInfo must stay below this or every indexing call
        /// throws IndexOutOfRangeException.
        /// </summary>
        private static byte attribCnt = 2;
        private Hashtable[] mHashtables = new Hashtable[attribCnt];

        /// <summary>
        /// Constructor.
        /// </summary>
        public LayerAttributes()
        {
            for (byte i = 0; i < attribCnt; i++)
            {
                mHashtables[i] = new Hashtable();
            }
        }

        public byte[] PlainData
        {
            get
            {
                return mPlainData;
            }
            set
            {
                mPlainData = value;
            }
        }

        /// <param name="type">Specifies which list to add to. Constant typeConfig or constant typeInfo can be used.</param>
        public void Set(ushort type, string key, string value)
        {
            // Indexer assignment overwrites an existing key instead of throwing on duplicates.
            mHashtables[type][key] = value;
        }

        /// <param name="type">Specifies which list to add to. Constant typeConfig or constant typeInfo can be used.</param>
        public void Set(ushort type, Hashtable hashtable)
        {
            // Replaces the list by reference, so later Set or Clear calls on this type also change
            // the passed-in hashtable.
            mHashtables[type] = hashtable;
        }

        /// <param name="type">Specifies which list to add to. Constant typeConfig or constant typeInfo can be used.</param>
        public void Set(ushort type, string[] key, string[] value)
        {
            // Pairs are taken only up to the shorter array; surplus keys or values are ignored.
            for (uint i = 0; (i < key.Length) && (i < value.Length); i++)
            {
                mHashtables[type][key[i]] = value[i];
            }
        }

        /// <param name="type">Specifies which list to clear. Constant typeConfig or constant typeInfo can be used.</param>
        public void Clear(ushort type)
        {
            mHashtables[type].Clear();
        }

        /// <param name="type">Specifies which list to return. Constant typeConfig or constant typeInfo can be used.</param>
        public string Get(ushort type, string key)
        {
            // Returns null for a missing key; a stored non-string value makes the cast throw.
            return (string)mHashtables[type][key];
        }

        /// <param name="position">0: LSB... 3: MSB</param>
        public byte GetAsByte(ushort type, string key, byte position)
        {
            switch (position)
            {
                case 0:
                    // The value must parse as an unsigned 32-bit number, e.g. "4660" gives 0x1234,
                    // so position 0 is 0x34 and position 1 is 0x12. A missing key converts to 0;
                    // text that is not a number or is out of range throws.
                    return (byte)((Convert.ToUInt32(mHashtables[type][key]) & 0x000000FF));
                case 1:
                    return (byte)((Convert.ToUInt32(mHashtables[type][key]) & 0x0000FF00) >> 8);
                case 2:
                    return (byte)((Convert.ToUInt32(mHashtables[type][key]) & 0x00FF0000) >> 16);
                case 3:
                    return (byte)((Convert.ToUInt32(mHashtables[type][key]) & 0xFF000000) >> 24);
                default:
                    // Positions above 3 yield 0 rather than an error.
                    return 0;
            }
        }

        /// <param name="type">Specifies which list to search in. Constant typeConfig or constant typeInfo can be used.</param>
        public bool Contains(ushort type, string key)
        {
            return mHashtables[type].ContainsKey(key);
        }

        /// <summary>
        /// Don't modify the returned hashtable.
        /// </summary>
        public Hashtable GetConfig()
        {
            // Copies only the outer table, so callers can add or remove keys without touching the
            // stored configuration.
            return new Hashtable(mHashtables[typeConfig]);
        }
    }
}
