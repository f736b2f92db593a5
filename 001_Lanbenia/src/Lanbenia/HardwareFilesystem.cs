/*
 * Treats a device that appears as a drive as hardware. Reading loads its INFO.bin, and writing
 * places FIRMWARE.BIN at the drive root. Only the first character of usbPort is used, as a drive
 * letter, so "E" and "E:\" produce the same paths. Open and close do no work. The static helpers
 * find a drive by the serial number stored in its 512-byte INFO.BIN. They choose that number's
 * offset from the build version string at offset 0, and read zero-terminated strings out of the
 * file.
 */
using System;
using System.IO;
using System.IO.Ports;
using System.Threading;
using System.Collections.Generic;
using System.Text;

namespace Lanbenia
{
    class HardwareFilesystem : Hardware
    {
        string usbPort;
        uint receiveTimeout;
        uint transmitTimeout;

        protected override void SetConfiguration(ConfigurationValues config)
        {
            usbPort = config.GetAsString(mConfigurationPrefix + "usbPort");
            receiveTimeout = config.GetAsUInt32(mConfigurationPrefix + "receiveTimeout");
            transmitTimeout = config.GetAsUInt32(mConfigurationPrefix + "transmitTimeout");
        }

        protected override ConfigurationTypes GetConfiguration()
        {
            ConfigurationTypes returnConfig = new ConfigurationTypes();
            returnConfig.AddConfig(mConfigurationPrefix + "usbPort", "String", "");
            returnConfig.AddConfig(mConfigurationPrefix + "receiveTimeout", "Int64", "2000");
            returnConfig.AddConfig(mConfigurationPrefix + "transmitTimeout", "Int64", "2000");
            return returnConfig;
        }

        protected override void MyOpen()
        {
        }

        protected override void MyClose()
        {
        }

        protected override List<byte> MyReceive()
        {
            // For example, usbPort "E" gives "E:/INFO.bin".
            string infoBinPath = usbPort[0] + ":/INFO.bin";
            if (File.Exists(infoBinPath) == false)
            {
                throw new LanbeniaException("File " + infoBinPath + " could not be found", LanbeniaException.ExceptionCause.Unspecified);
            }

            byte[] returnArray;
            using (var stream = new FileStream(infoBinPath, FileMode.Open, FileAccess.Read))
            using (var reader = new BinaryReader(stream))
            {
                // Reads the whole file in one call. A file longer than Int32.MaxValue bytes makes
                // the conversion throw.
                returnArray = reader.ReadBytes(Convert.ToInt32(stream.Length));
            }

            return new List<byte>(returnArray);
        }

        protected override void MySend(List<byte> data)
        {
            Log("copy data to \"FIRMWARE.BIN\"", Logger.HARDWARE);
            try
            {
                File.WriteAllBytes(usbPort[0] + ":/FIRMWARE.BIN", data.ToArray());
                // The one-second pause runs only after a successful write. A failed write skips it
                // and is rewrapped below.
                Thread.Sleep(1000);
            }
            catch (Exception e)
            {
                throw new LanbeniaException(e.Message, LanbeniaException.ExceptionCause.Unspecified);
            }
        }

        protected override void MySend(string file)
        {
            Log("copy file to \"FIRMWARE.BIN\"", Logger.HARDWARE);
            try
            {
                string destination = usbPort[0] + ":/FIRMWARE.BIN";
                // File.Copy without overwrite fails if the target exists, so any earlier
                // FIRMWARE.BIN is removed first. File.Delete does not fail when the file is
                // missing.
                File.Delete(destination);
                File.Copy(file, destination);
            }
            catch (Exception e)
            {
                throw new LanbeniaException(e.Message, LanbeniaException.ExceptionCause.Unspecified);
            }
        }

        /// <summary>
        /// iterate through all drive letters and return the one which equals 'serialNumber'
        /// </summary>
        /// <param name="serialNumber"></param>
        /// <param name="throwExceptionIfUnableToFind"></param>
        /// <returns></returns>
        public static string GetDriveLetter(string serialNumber, bool throwExceptionIfUnableToFind = true)
        {
            DriveInfo[] allDrives = DriveInfo.GetDrives();

            foreach (DriveInfo d in allDrives)
            {
                // Only drives with an INFO.BIN of exactly 512 bytes are examined, which keeps
                // GetStringFromInfoBin's reads up to index 510 inside the array. The path is the
                // drive name, such as "E:\", followed by "INFO.BIN".
                if (File.Exists(d.Name + "INFO.BIN") && File.ReadAllBytes(d.Name + "INFO.BIN").Length == 512)
                {
                    string tryingSerialNumber = GetSerialNumber(d.Name);
                    // Both sides are trimmed, so padding in the stored number or in the argument
                    // does not block a match.
                    if (tryingSerialNumber.Trim() == serialNumber.Trim())
                    {
                        // Returns only the letter, for example "E" from drive name "E:\", in the
                        // form usbPort expects.
                        return d.Name[0].ToString();
                    }
                }
            }
            if (throwExceptionIfUnableToFind)
            {
                throw new LanbeniaException("there is no drive with an info.bin containing serial number \"" + serialNumber.Trim() + "\"", LanbeniaException.ExceptionCause.Unspecified);
            }
            // Reached only when throwExceptionIfUnableToFind is false, so callers must check for
            // null.
            return null;
        }

        public static string GetStringFromInfoBin(string usbDrive, int start)
        {
            byte[] bytes = File.ReadAllBytes(usbDrive[0] + ":/INFO.BIN");
            int strStart = start;
            int strEnd = start;
            // Scans up to index 510 for the terminating zero. For example, text at offset 0 with a
            // zero at index 5 gives a 5-character string. If no zero is found, strEnd stays equal
            // to start and the result is empty.
            for (int i = strStart; i < 511; i++)
            {
                if (bytes[i] == 0)
                {
                    strEnd = i;
                    break;
                }
            }
            // Decodes with Encoding.Default, so the characters produced depend on the runtime's
            // default encoding.
            return Encoding.Default.GetString(bytes, strStart, strEnd - strStart);
        }

        public static string GetSerialNumber(string usbDrive)
        {
            string returnString;
            string buildVersion = GetStringFromInfoBin(usbDrive, 0);
            // The prefix test ignores case, so "FW…" and "fw…" both take offset 16.
            if (buildVersion.ToLower().StartsWith("fw"))
            {
                // This device already has software variant <Build version>-<Software variant>-<Software Type>, i.e. inside the firmware production plant
                returnString = GetStringFromInfoBin(usbDrive, 16);
            }
            else
            {
                // Old standard without software variant <Build version>-<???>, i.e. from production plant
                string version = buildVersion.Substring(buildVersion.IndexOf('V') + 1, 3);
                // The three characters after the first 'V' are parsed, so "…V1.4…" yields major 1
                // and minor 4. If there is no 'V', IndexOf returns -1 and those three characters
                // start at index 0.
                int major = Convert.ToInt32((version.Split('.'))[0]);
                int minor = Convert.ToInt32((version.Split('.'))[1]);
                // Versions up to 1.4, such as 0.9 and 1.4, read offset 32, while 1.5 and 2.0 read
                // offset 16.
                if (major < 1 || (major == 1 && minor <= 4))
                {
                    returnString = GetStringFromInfoBin(usbDrive, 32);
                }
                else
                {
                    returnString = GetStringFromInfoBin(usbDrive, 16);
                }
            }

            // Keeps the first 28 characters. A shorter string makes Substring throw
            // ArgumentOutOfRangeException.
            return returnString.Substring(0, 28);
        }
    }
} 
