/*
 * Drives a controller that is reached as a drive, where files on that drive take the place of bus
 * messages. usbPort holds the drive, and its first character serves as the drive letter in every
 * path. ConnectWithMagic clears the attributes of firmware.bin and polls until BOOTMODE.!!! shows
 * up. UploadFw hands the file to HardwareFilesystem, while GetVersion and CheckIfInBootloaderMode
 * read info.bin and BOOTMODE.!!! directly. SendReboot and WriteToOTP instead set version, command
 * and address on the one filesystem layer of the stack and send through it. SetConfiguration must
 * run first, since it supplies usbPort.
 */
using System;
using System.Collections.Generic;
using System.Net.Sockets;
using System.Runtime.Remoting.Messaging;
using Lanbenia;
using System.Threading;
using System.Diagnostics;
using System.IO;


namespace Lanbenia
{
    class BootloaderFilesystem : Bootloader
    {
        /// <summary>
        /// Only the first character is used, as the drive letter. ConnectWithMagic replaces the
        /// value with the letter found again by serial number.
        /// </summary>
        private string usbPort;
        /// <summary>
        /// Base added to the offset in WriteToOTP; its default is written in decimal.
        /// </summary>
        private UInt32 otpStartAddress;   // OTP start address


        public BootloaderFilesystem()
            : base()
        {
            // add all modules here
            mOdAccess = (OdAccess)AddModule(new OdAccessDummy());
            // The OD access is a dummy here: files on the drive and the filesystem hardware do the
            // work.
            mHardware = (Hardware)AddModule(new HardwareFilesystem());

            // create stack
            Stack lStack = new Stack(1, mHardware);
            lStack.AddLayer(new LayerLanbeniaInternFilesystem(0), 0);
            mStack = (Stack)AddModule(lStack);
        }


        protected override void SetConfiguration(ConfigurationValues config)
        {
            // Reads the two keys that GetConfiguration declares, under the same prefix.
            usbPort = config.GetAsString(mConfigurationPrefix + "usbPort");
            otpStartAddress = config.GetAsUInt32(mConfigurationPrefix + "otpStartAddress");
        }


        protected override ConfigurationTypes GetConfiguration()
        {

            ConfigurationTypes configurationTypes = new ConfigurationTypes();

            configurationTypes.AddConfig(mConfigurationPrefix + "usbPort", "String", "");
            configurationTypes.AddConfig(mConfigurationPrefix + "otpStartAddress", "UInt32", "536836096");
          
            return configurationTypes;
        }


        public override void ConnectWithMagic()
        {
            Log("trying to connect to Bootloader...", Logger.DEBUG);

            try
            {
                // The serial number is taken before anything changes, so the drive can be found
                // again afterwards by serial number alone.
                String serialNumber = HardwareFilesystem.GetSerialNumber(usbPort);
                //Set controller into bootloader mode
                var attributes = File.GetAttributes(usbPort[0] + ":/firmware.bin");

                // All three attributes must be set for the switch to be triggered. If any is
                // missing, nothing is done and the method still logs that it connected.
                if (((attributes & FileAttributes.System) == FileAttributes.System)
                    && ((attributes & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
                    && ((attributes & FileAttributes.Hidden) == FileAttributes.Hidden))
                    {
                    // ExecuteCommand does not wait for attrib to finish, so the loop below is what
                    // observes the result.
                    ExecuteCommand("attrib " + usbPort[0] + ":/firmware.bin -s -h -r");
                        
                    Stopwatch lTimer = new Stopwatch();
                    lTimer.Start();
                    while (true)
                        {
                            // The letter is looked up afresh on each pass. A null result only
                            // means the drive is not there yet, and the loop keeps polling.
                            usbPort = HardwareFilesystem.GetDriveLetter(serialNumber, false);
                            if ((usbPort != null) && (File.Exists(usbPort[0] + ":/BOOTMODE.!!!")))
                            {
                                break;
                            }

                            // Gives up once more than 8000 ms have passed since the attrib call,
                            // polling every 100 ms.
                            if (lTimer.ElapsedMilliseconds > 8000)
                            {                    
                                throw new LanbeniaException("unable to set controller to bootloader mode", LanbeniaException.ExceptionCause.Unspecified);
                            }
                        Thread.Sleep(100);
                    }
                }
            }
            catch (DirectoryNotFoundException)
            {
                throw new LanbeniaException("no controller found at drive " + usbPort[0], LanbeniaException.ExceptionCause.Unspecified);
            }
            catch (Exception e)
            {
                // Every other failure, including the timeout thrown above, is re-wrapped with its
                // message kept and cause Unspecified.
                throw new LanbeniaException(e.Message, LanbeniaException.ExceptionCause.Unspecified);
            }


            Log("...connected", Logger.DEBUG);
        }


        public override void UploadFw(String filename)
        {
            Log("trying to upload data...", Logger.DEBUG);

            // A missing file is reported by name before the hardware is touched.
            if (File.Exists(filename) == false)
            {
                throw new LanbeniaException("File " + filename + " not found", LanbeniaException.ExceptionCause.Unspecified);
            }

            mHardware.Send(filename, 0x01);

            Log("...success. PLEASE RESTART CONTROLLER!", Logger.APPLICATION);
        }


        public override void SendContinue()
        {
            throw new LanbeniaException("function is not not implemented", LanbeniaException.ExceptionCause.NotImplemented);
        }


        public override void SendReboot()
        {
            Log("Reboot controller..", Logger.DEBUG);


            // The values reach the layer as decimal strings; e.g. 0x0201 becomes "513" and
            // 0x08020000 becomes "134348800".
            mStack.SetLayerParameters(LayerLanbeniaInternFilesystem.LAYER_NAME, LayerLanbeniaInternFilesystem.CONFIG_VERSION, 0x0201.ToString());
            mStack.SetLayerParameters(LayerLanbeniaInternFilesystem.LAYER_NAME, LayerLanbeniaInternFilesystem.CONFIG_COMMAND, 0xCBE1.ToString());
            mStack.SetLayerParameters(LayerLanbeniaInternFilesystem.LAYER_NAME, LayerLanbeniaInternFilesystem.CONFIG_ADDRESS, 0x08020000.ToString());

            // Empty payload, attempt count 0, and no answer expected.
            mStack.Send(new List<Byte>(), 0, false, true);

            Log("...ok", Logger.DEBUG);
        }


        public override void UploadImg(String filename)
        {
            throw new LanbeniaException("function is not not implemented", LanbeniaException.ExceptionCause.NotImplemented);
        }


        public override void WriteToOTP(List<Byte> dataToSend, UInt16 otpOffset)
        {
            Log("write to OTP...", Logger.DEBUG);


            mStack.SetLayerParameters(LayerLanbeniaInternFilesystem.LAYER_NAME, LayerLanbeniaInternFilesystem.CONFIG_VERSION, 0x0201.ToString());
            mStack.SetLayerParameters(LayerLanbeniaInternFilesystem.LAYER_NAME, LayerLanbeniaInternFilesystem.CONFIG_COMMAND, 0x4826.ToString());
            // The address is offset plus otpStartAddress as a UInt32. With the default 536836096
            // and offset 16 it is 536836112, passed as that decimal string.
            mStack.SetLayerParameters(LayerLanbeniaInternFilesystem.LAYER_NAME, LayerLanbeniaInternFilesystem.CONFIG_ADDRESS, (otpOffset + otpStartAddress).ToString());

            // Sends a copy of the caller's list and, unlike SendReboot, asks for an answer.
            mStack.Send(new List<Byte>(dataToSend), 0, true, true);

            Log("...OTP written.", Logger.DEBUG);
        }


        public override void AssignIpAddress(String ipAddress, String netmask, String gatewayIp)
        {
            throw new LanbeniaException("function is not not implemented", LanbeniaException.ExceptionCause.NotImplemented);
        }

        public override List<Byte> GetVersion()
        {
            // Layout: productCode and hwRevision as 4 bytes each, most significant first, then
            // four 0xFF bytes, then the build version.
            List<byte> result = new List<byte>();
            var filepath = usbPort[0] + ":/info.bin";

            InfoBinInfo info = InfoBinParser.parse(filepath);

            // e.g. productCode 0x12345678 gives the bytes 0x12, 0x34, 0x56, 0x78.
            result.Add((byte)((info.productCode >> 24) & 0xFF));
            result.Add((byte)((info.productCode >> 16) & 0xFF));
            result.Add((byte)((info.productCode >> 8) & 0xFF));
            result.Add((byte)(info.productCode & 0xFF));

            result.Add((byte)((info.hwRevision >> 24) & 0xFF));
            result.Add((byte)((info.hwRevision >> 16) & 0xFF));
            result.Add((byte)((info.hwRevision >> 8) & 0xFF));
            result.Add((byte)(info.hwRevision & 0xFF));

            for (int i = 0; i < 4; i++)
            {
                result.Add(0xFF);
            }
            // Each character contributes its low 8 bits only, so the result length is 12 plus the
            // length of buildVersion.
            foreach (char character in info.buildVersion)
            {
                result.Add((byte)character);
            }
            return result;
        }

        private void ExecuteCommand(string command)
        {
            // Starts cmd.exe hidden with /C, so the shell ends after the one command. The Process
            // object is disposed right after starting, without waiting for exit.
            Process proc = new Process();
            ProcessStartInfo pStartInfo = new ProcessStartInfo();

            pStartInfo.WindowStyle = ProcessWindowStyle.Hidden;
            pStartInfo.FileName = "cmd.exe";
            pStartInfo.Arguments = "/C " + command;

            proc.StartInfo = pStartInfo;
            proc.Start();
            proc.Dispose();
        }

        public override void SkipInnerLayerForKeychange()
        {
            mStack.SetLayerParameters(LayerLanbeniaInternFilesystem.LAYER_NAME, LayerLanbeniaInternFilesystem.CONFIG_SKIP_LAYER, "true");
        }


        public override List<Byte> Send(List<Byte> dataToSend, Boolean receive, Boolean doDeconstructAnswer)
        {
            // A single sending attempt.
            return mStack.Send(dataToSend, 1, receive, doDeconstructAnswer );
        }
        public override UInt16 GetCommand()
        {
            throw new LanbeniaException("function is not not implemented", LanbeniaException.ExceptionCause.NotImplemented);
        }


        public override Boolean GetIsEncrypted()
        {
            throw new LanbeniaException("function is not not implemented", LanbeniaException.ExceptionCause.NotImplemented);
        }


        public override List<Byte> GetPlainData()
        {
            throw new LanbeniaException("function is not not implemented", LanbeniaException.ExceptionCause.NotImplemented);
        }

        public override Boolean CheckIfInBootloaderMode()
        {
            // If info.bin is missing, the drive is not treated as a controller, and this throws
            // rather than returning false.
            var filepath = usbPort[0] + ":/info.bin";
            
            if (!File.Exists(filepath))
            {
                throw new LanbeniaException("no info.bin found at drive " + usbPort[0], LanbeniaException.ExceptionCause.Unspecified);
            }

            // Bootloader mode is signalled only by BOOTMODE.!!! being present.
            filepath = usbPort[0] + ":/BOOTMODE.!!!";

            if (File.Exists(filepath))
            {
                return true;
            }
            return false;
        }


        /// <summary>
        /// Nothing is sent for this variant; switching to bootloader mode happens in
        /// ConnectWithMagic.
        /// </summary>
        public override void SendMagicCommando()
        {

        }




    }
}
