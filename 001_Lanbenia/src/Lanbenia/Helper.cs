/*
 * Static utilities. One starts an external program with no window and captured standard output,
 * and returns the output reader. Another reads that output into a single string. The remaining two
 * convert hexadecimal text to bytes.
 */
using System;
using System.Text;
using System.IO;
using System.Diagnostics;

namespace Lanbenia
{
    /// <summary>
    /// various helper functions for Lanbenia DLL's
    /// </summary>
    public static class Helper
    {

        public static StreamReader ExecuteCommandLine(string file, string arguments)
        {
            ProcessStartInfo pStart = new ProcessStartInfo();
            pStart.CreateNoWindow = true;
            pStart.WindowStyle = ProcessWindowStyle.Hidden;
            pStart.UseShellExecute = false;
            pStart.RedirectStandardOutput = true;
            pStart.FileName = file;
            pStart.Arguments = arguments;

            Process p = Process.Start(pStart);
            // Returns without waiting for the process to exit. Reading the stream blocks until
            // output arrives or the stream ends.
            return p.StandardOutput;
        }

        public static string ExecuteCommandLineAndReturnAsString(string file, string arguments = "")
        {
            StreamReader reader = Helper.ExecuteCommandLine(file, arguments);
            StringBuilder sb = new StringBuilder();
            while (!reader.EndOfStream)
            {
                // Lines are trimmed and joined with no separator, so output " a \n b " becomes
                // "ab".
                sb.Append(reader.ReadLine().Trim());
            }
            return sb.ToString();
        }

        public static byte[] StringToByteArray(string hex)
        {
            // An odd length returns null, as does any non-hex character below. An empty string
            // gives an empty array.
            if (hex.Length % 2 == 1)
                return null;

            byte[] arr = new byte[hex.Length >> 1];

            for (int i = 0; i < hex.Length >> 1; ++i)
            {
                if (GetHexVal(hex[i << 1]) == -1 || GetHexVal(hex[(i << 1) + 1]) == -1) return null;
                // The high nibble comes from the even-indexed character and the low nibble from
                // the next, so "1A" gives (1 << 4) + 10 = 26.
                arr[i] = (byte)((GetHexVal(hex[i << 1]) << 4) + (GetHexVal(hex[(i << 1) + 1])));
            }

            return arr;
        }

        public static int GetHexVal(char hex)
        {
            int val = hex;
            // Accepts '0'-'9' (48-57), 'A'-'F' (65-70) and 'a'-'f' (97-102). 'B' (66) gives 66 -
            // 55 = 11 and 'b' (98) gives 98 - 87 = 11. Any other character returns -1.
            if ((val > 47 && val < 58) || (val > 64 && val < 71) || (val > 96 && val < 103))
            {
                return val - (val < 58 ? 48 : (val < 97 ? 55 : 87));
            }
            return -1;
        }
    }
}
