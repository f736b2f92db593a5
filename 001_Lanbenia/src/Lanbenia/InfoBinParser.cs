/*
 * Decodes an INFO.bin image into build version, serial number, product code and hardware revision.
 * The byte at offset 112 chooses the layout. 0xFF selects the old layout, which holds only strings
 * at offsets 0 and 32. Any other value selects the new layout: serial at 16, little-endian
 * integers at 48 and 56, and the build version at 112. Fields a layout lacks keep their defaults,
 * an empty string or 0.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace Lanbenia
{
    /// <summary>
    /// return type of the InfoBinParser-Method 'parse'
    /// </summary>
    public class InfoBinInfo
    {
        public string buildVersion = "";
        public string serialNumber = "";
        public long productCode = 0;
        public long hwRevision = 0;
    }

    public class InfoBinParser
    {
        public static InfoBinInfo parse(string filePath)
        {
            List<byte> bytes = new List<byte>(System.IO.File.ReadAllBytes(filePath));
            return InfoBinParser.parse(bytes);
        }
        
        /// <summary>
        /// The data must hold at least 113 bytes, or indexing position 112 throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        public static InfoBinInfo parse(List<byte> bytes)
        {
            if( bytes[112] == 0xFF )
            {
                // OLD FORMAT
                return parseOldFormat(bytes);
            }
            else
            {
                // NEW FORMAT
                return parseNewFormat(bytes);
            }
        }

        private static Boolean isPrintable(byte b)
        {
            return (b >= 32 && b <= 126);
        }
		
		private static string ReadString(List<byte> bytes, int startindex)
        {
			string str = "";
            // Stops at the first byte outside 32..126 or at the end of the list, so a zero
            // terminator or padding ends the string. There is no length limit.
            for (int i = startindex; i < bytes.Count && InfoBinParser.isPrintable(bytes[i]); i++)
            {
				str += Convert.ToChar(bytes[i]);
            }
            return str;
        }
		
		private static long ReadInt32(List<byte> bytes, int startindex)
        {
			long l = 0;
            // Little-endian: bytes 01 02 00 00 give 1 + (2 << 8) = 513.
            l += (int)bytes[startindex +0];
            l += bytes[startindex +1] << 8;
            l += bytes[startindex +2] << 16;
            l += bytes[startindex +3] << 24;
            return l;
        }
        
        private static InfoBinInfo parseOldFormat(List<byte> bytes)
        {
            InfoBinInfo info  = new InfoBinInfo();

            info.buildVersion = InfoBinParser.ReadString(bytes, 0);
            info.serialNumber = InfoBinParser.ReadString(bytes, 32);

            return info;
        }

        private static InfoBinInfo parseNewFormat(List<byte> bytes)
        {
            InfoBinInfo info = new InfoBinInfo();

            info.serialNumber = InfoBinParser.ReadString(bytes, 16);
            info.productCode = InfoBinParser.ReadInt32(bytes, 48);
            info.hwRevision = InfoBinParser.ReadInt32(bytes, 56);
            info.buildVersion = InfoBinParser.ReadString(bytes, 112);

            return info;
        }
    }
}
