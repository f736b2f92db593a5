using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Reflection;

namespace Lanbenia
{
    /// <summary>
    /// This class implements the User Interface for the odaccess. The Mass Storage driver offers the possibility to 
    /// communicate with the motor controller, as long as it is as USB mass storage device. This is not a native 
    /// USB protocol. The drive emulates a USB flash drive, which is supposed to be a FAT16 formatted drive.
    /// A hidden file, called "VMMCODE.USR" is used to transmit commands in both ways.
    /// </summary>
    /// <remarks>This class is intended to read/write over an OD from a hardware
    /// device using USB mass storage protocol.</remarks>
    internal class OdAccessMassStorage : OdAccess
    {
        #region Properties

        private string usbPort;

        /// <summary>
        /// Unbuffered file access (FILE_FLAG_NO_BUFFERING).
        /// </summary>
        private const FileOptions FileFlagNoBuffering = (FileOptions)0x20000000;

        #endregion

        #region Constructors

        /// <summary>
        /// Class constructor
        /// </summary>
        public OdAccessMassStorage() : base()
        {
            // The file system hardware is registered as a module, but reads and writes in this
            // class do not use it; they run the external tool.
            mHardware = (Hardware)AddModule(new HardwareFilesystem());     //"FileSystem" Hardware is used to access mass storage device
        }

        #endregion

        #region Methods

        /// <summary>
        /// Get the length of ODEntry
        /// </summary>
        /// <returns>Length in byte</returns>
        public override byte GetOdEntryLengthInByte(UInt16 index, byte subindex)
        {
			// This access path has no entry length, so callers always get NotImplemented.
			throw new LanbeniaException("function is not not implemented", LanbeniaException.ExceptionCause.NotImplemented);
        }

        /// <summary>
        /// Used to get custom attributes/parameters of the module.
        /// </summary>
        /// <param name="config">Configuration to be set.</param>
        /// <remarks>This method is used internally to add parameters, etc. to the module.</remarks>
        protected override void SetConfiguration(ConfigurationValues config)
        {
            // The key is the module prefix plus "usbPort". The value is passed unchanged as the
            // tool's first argument, ahead of the command.
            usbPort = config.GetAsString(mConfigurationPrefix + "usbPort");
        }

        /// <summary>
        /// Used to set custom attributes/parameters of the module.
        /// </summary>
        /// <returns>the config</returns>
        /// <remarks>This method is used internally to read/obtain parameters, etc. from the module.</remarks>
        protected override ConfigurationTypes GetConfiguration()
        {
            ConfigurationTypes config = new ConfigurationTypes();
            // With the empty default, the tool receives only a leading space before the command.
            config.AddConfig(mConfigurationPrefix + "usbPort", "String", "");

            return config;
        }

        /// <summary>
        /// Write id:subid object of controller
        /// </summary>
        /// <param name="index">ID</param>
        /// <param name="subindex">Subindex</param>
        /// <param name="value">Value</param>
        /// <param name="lengthInByte">Value - which indicates the length/type in bytes.</param>
        public override void OdWrite(UInt16 index, byte subindex, Int64 value, byte lengthInByte = 0)
        {
            // build cmd
            string cmd = index.ToString("X4") + ":" + subindex.ToString("X2") + "=" + value.ToString();
            // send cmd
            RunPd4CmdExtern(usbPort, cmd);
        }

        /// <summary>
        /// Read id:subid object of motorcontroller
        /// </summary>
        /// <param name="index">ID</param>
        /// <param name="subindex">Subindex</param>
        /// <param name="lengthInByte">Value - which indicates the length/type in bytes.</param>
        /// <returns>Value read by OdAccess</returns>
        public override UInt32 OdRead(UInt16 index, byte subindex, byte lengthInByte = 0)
        {
            // Read commands are the index as four hex digits, a colon and the subindex as two hex
            // digits; e.g. index 0x1008, subindex 1 gives "1008:01". Writes append "=" and the
            // value in signed decimal.
            string cmd = index.ToString("X4") + ":" + subindex.ToString("X2");

            string answer = RunPd4CmdExtern(usbPort, cmd);
            string[] answerParts;
            UInt32 value;

            try
            {
                // Only the first space-separated token is parsed, as an unsigned decimal; e.g.
                // "1234 rest" gives 1234. A negative number, one above 4294967295 or a non-numeric
                // token is rethrown as Unspecified, keeping its message.
                answerParts = answer.Split(' ');
                value = Convert.ToUInt32(answerParts[0]);
            }
            catch (Exception ex)
            {
				throw new LanbeniaException(ex.Message, LanbeniaException.ExceptionCause.Unspecified);
            }           

            return value;
        }

        /// <summary>
        /// write id:subid object of motor controller array
        /// </summary>
        /// <param name="index">ID</param>
        /// <param name="subindex">Subindex</param>
        /// <param name="value">Length in byte</param>
        public override void OdWriteArray(UInt16 index, byte subindex, List<byte> value)
        {
			throw new LanbeniaException("function is not not implemented", LanbeniaException.ExceptionCause.NotImplemented);
        }

        /// <summary>
        /// read id:subid object of motor controller array
        /// </summary>
        /// <param name="index">ID</param>
        /// <param name="subindex">Subindex</param>
        /// <returns>Length in byte</returns>
        public override List<byte> OdReadArray(UInt16 index, byte subindex)
        {
			throw new LanbeniaException("function is not not implemented", LanbeniaException.ExceptionCause.NotImplemented);
        }

        /// <summary>
        /// Read id:subid object of motor controller array
        /// </summary>
        /// <param name="index">ID</param>
        /// <param name="subindex">Subindex</param>
        /// <returns>String</returns>
        public override String OdReadString(UInt16 index, byte subindex)
        {
            StringBuilder str = new StringBuilder();
            // Subindex 0 holds the character count. A count of 0 is taken as unknown, and reading
            // then runs up to subindex 255. A count above 255 is also cut at 255, the highest
            // subindex a byte can address.
            UInt32 strLen = OdRead(index, 0, 0);
            if (strLen == 0)
            {
                strLen = 0xFF;
            }
            for (int subId = 1; subId <= strLen && subId <= 0xFF; subId++)
            {
                UInt32 value = OdRead(index, (byte)subId, 0);
                // A zero value ends the string early, even inside the declared length. Each
                // nonzero value is cast to a char, which keeps only its low 16 bits.
                if (value > 0)
                {
                    str.Append((char)value);
                }
                else
                {
                    return str.ToString();
                }
            }
            return str.ToString();
        }

        //#########################################################################################

        private string RunPd4CmdExtern(string usbPort, string command)
        {
            // The tool is looked up again on every read and write.
            string path = FindPd4Cmd();

            string args = "";
            args += usbPort;
            args += " ";
            args += command;

            // get the output of the external executable
            string answer = Helper.ExecuteCommandLineAndReturnAsString(path, args);

            // handle error message
            if (answer.ToLower().Contains("error"))
            {
                // Any output containing "error" in any letter case counts as a failure, even a
                // value line that only happens to contain the word. The whole output becomes the
                // exception message.
                throw new LanbeniaException("PD4Cmd " + answer, LanbeniaException.ExceptionCause.Unspecified);
            }

            return answer;
        }

        private string FindPd4Cmd()
        {
            //get the location of the current executing application
            string entryAssemblyPath = Assembly.GetEntryAssembly().Location;

            //got path up to the dll file
            DirectoryInfo dr = Directory.GetParent(entryAssemblyPath);

            //get full name with start path
            string path = dr.FullName;

            //set start path of data directory
            path = path + @"\pd4cmd_extern.exe";

            // The first place looked is the folder of the entry assembly, so a host executable in
            // another folder needs the tool placed beside it.
            if (File.Exists(path))
            {
                return path;
            }

            // The fallback is a relative path and resolves against the current working directory.
            path = "pd4cmd_extern.exe";

            if (File.Exists(path))
            {
                return path;
            }

            throw new LanbeniaException("could not find \"pd4cmd_extern.exe\\pd4cmd_extern.exe\"", LanbeniaException.ExceptionCause.Unspecified);
        }

        //#########################################################################################

        private byte[] ToBytes(string str, int length)
        {
            byte[] array = new byte[length];
            System.Buffer.BlockCopy(str.ToCharArray(), 0, array, 0, str.Length);
            return array;
        }

        private string RunCmd(string usbPort, string command)
        {
            Console.WriteLine("RunCmd...");

            string file = usbPort + @":\" + "debug123.txt";

            using (FileStream fs = new FileStream(file, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.None, 1024, FileOptions.WriteThrough | FileFlagNoBuffering))
            {

                byte[] inp = ToBytes(command, 512);

                Console.WriteLine("Writing... " + command);
                try
                {
                    fs.Write(inp, 0, 512);
                }
                catch (Exception)
                {
                    throw new LanbeniaException("Error. Cannot write data. Storage full? Consider deleting CFG.TXT or VMMCODE.USR to free up some space.", LanbeniaException.ExceptionCause.Unspecified);
                }
                // Wait for Command to be executed
                System.Threading.Thread.Sleep(10);
                fs.Seek(0, SeekOrigin.Begin);

                Console.WriteLine("Reading...");
                fs.Read(inp, 0, 512);

                Console.WriteLine("Parsing...");
                string answer = Encoding.ASCII.GetString(inp);
                Console.WriteLine("answer=" + answer);
                return answer;
            }
        }

        #endregion
    }
}
