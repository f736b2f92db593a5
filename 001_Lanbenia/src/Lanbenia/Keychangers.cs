/*
 * Drives a key change through a keychanger device whose replies are forwarded to a separate
 * Bootloader. Each variant registers a hardware module and a protocol Stack through AddModule.
 * Keychange in both working variants sends through mBootloader, so AttachBootloader must be called
 * first. KeychangerNormal relays messages back and forth between keychanger and bootloader until
 * the bootloader reports completion. KeychangerFilesystem sends one request per key part, with
 * challenge bytes read through the bootloader's hardware, and counts success by whether its own
 * hardware can be closed and reopened. Every request first sets the inner layer's encryption flag,
 * protocol version and command code, then sends with the configured attempt count.
 */
using System;
using System.Collections.Generic;

namespace Lanbenia
{
    abstract class Keychanger : Module
    {
        /// <summary>
        /// Stack over mHardware; subclasses build it in their constructors.
        /// </summary>
        protected Stack mStack = null;
        public Hardware mHardware;
        /// <summary>
        /// Null until AttachBootloader is called.
        /// </summary>
        public Bootloader mBootloader;

        public abstract void Keychange(ushort subCmd, List<byte> keyData);
        public abstract void SelectMasterKey(ushort masterKeyNr);
        public abstract List<byte> Encrypt(byte[] inputData, byte[] keyData, ref byte[] saltdata);

        public void AttachBootloader(Bootloader bootloader)
        {
            mBootloader = bootloader;
        }
    }

    class KeychangerDummy : Keychanger
    {    
        public KeychangerDummy()
        {
            // Wraps a HardwareDummy in a stack with no layers, and every operation below throws
            // NotImplemented.
            mHardware = (HardwareDummy)AddModule(new HardwareDummy());
            mStack = (Stack)AddModule(new Stack(0, mHardware));
        }

        protected override void SetConfiguration(ConfigurationValues config)
        {
        }

        protected override ConfigurationTypes GetConfiguration()
        {
            //this module doesn't have any configuration values
            return null;
        }

        public override void SelectMasterKey(ushort masterKeyNr)
        {
            throw new LanbeniaException("function is not not implemented", LanbeniaException.ExceptionCause.NotImplemented);
        }

        public override List<byte> Encrypt(byte[] inputData, byte[] keyData, ref byte[] saltdata)
        {
            throw new LanbeniaException("function is not not implemented", LanbeniaException.ExceptionCause.NotImplemented);
        }

        public override void Keychange(ushort subCmd, List<byte> keyData)
        {
            throw new LanbeniaException("function is not not implemented", LanbeniaException.ExceptionCause.NotImplemented);
        }
    }

    class KeychangerNormal : Keychanger
    {
        /// <summary>
        /// Attempt count passed to every Stack.Send; it defaults to 5.
        /// </summary>
        ushort maximalSendingAttemptsKeychanger;
        /// <summary>
        /// Sent as the inner layer's CONFIG_VERSION on each request; it defaults to 512.
        /// </summary>
        ushort bootloaderProtocolVersion;

        public KeychangerNormal()
        {
            mHardware = (HardwareVirtualComViaUsb)AddModule(new HardwareVirtualComViaUsb());
            // Two layers: LayerComToSpi at index 0 and LayerLanbeniaIntern at index 1, which later
            // calls address by LAYER_NAME.
            Stack stack = new Stack(2, mHardware);
            stack.AddLayer(new LayerComToSpi(0), 0);
            stack.AddLayer(new LayerLanbeniaIntern(1), 1);
            mStack = (Stack)AddModule(stack);
        }

        protected override void SetConfiguration(ConfigurationValues config)
        {
            maximalSendingAttemptsKeychanger = config.GetAsUInt16(mConfigurationPrefix + "maximalSendingAttemptsKeychanger");
            bootloaderProtocolVersion = config.GetAsUInt16(mConfigurationPrefix + "bootloaderProtocolVersion");
        }

        protected override ConfigurationTypes GetConfiguration()
        {

            ConfigurationTypes returnConfig = new ConfigurationTypes();
            returnConfig.AddConfig(mConfigurationPrefix + "maximalSendingAttemptsKeychanger", "UInt16", "5");
            returnConfig.AddConfig(mConfigurationPrefix + "bootloaderProtocolVersion", "UInt16", "512");
            return returnConfig;
        }

        public override void SelectMasterKey(ushort masterKeyNr)
        {
            Log("select master key " + masterKeyNr + "...", Logger.DEBUG);

            // These calls set encryption, version and command but not CONFIG_SKIP_LAYER, which
            // Keychange sets to true after its first round.
            mStack.SetLayerParameters(LayerLanbeniaIntern.LAYER_NAME, LayerLanbeniaIntern.CONFIG_IS_ENCRYPTED, "false");
            mStack.SetLayerParameters(LayerLanbeniaIntern.LAYER_NAME, LayerLanbeniaIntern.CONFIG_VERSION, bootloaderProtocolVersion.ToString());
            mStack.SetLayerParameters(LayerLanbeniaIntern.LAYER_NAME, LayerLanbeniaIntern.CONFIG_COMMAND, 0xC8BA.ToString());
            List<byte> sendData = new List<byte>();
            // Big-endian two bytes, so master key 0x0102 is sent as 0x01, 0x02.
            sendData.Add((byte)((masterKeyNr >> 8) & 0xFF));
            sendData.Add((byte)((masterKeyNr >> 0) & 0xFF));
            mStack.Send(sendData, maximalSendingAttemptsKeychanger, true, true);
            // Success requires the reply's first four bytes to read "OKAY". Any other value is
            // reported in the exception.
            if (mStack.GetInfo(LayerLanbeniaIntern.LAYER_NAME, LayerLanbeniaIntern.INFO_FIRST4BYTEOFDATA) != "OKAY")
            {
                throw new Lanbenia.LanbeniaException("answer was " + mStack.GetInfo(LayerLanbeniaIntern.LAYER_NAME, LayerLanbeniaIntern.INFO_FIRST4BYTEOFDATA), LanbeniaException.ExceptionCause.Unspecified);
            }

            Log("...okay", Logger.DEBUG);
        }

        public override List<byte> Encrypt(byte[] inputData, byte[] keyData, ref byte[] saltdata)
        {
            Log("encrypt " + inputData.Length + " byte...", Logger.DEBUG);

            mStack.SetLayerParameters(LayerLanbeniaIntern.LAYER_NAME, LayerLanbeniaIntern.CONFIG_IS_ENCRYPTED, "false");
            mStack.SetLayerParameters(LayerLanbeniaIntern.LAYER_NAME, LayerLanbeniaIntern.CONFIG_VERSION, bootloaderProtocolVersion.ToString());
            mStack.SetLayerParameters(LayerLanbeniaIntern.LAYER_NAME, LayerLanbeniaIntern.CONFIG_COMMAND, (0x55A7).ToString());
            List<byte> sendData = new List<byte>();
            // The payload is the key followed by the data, with no length fields at this level.
            sendData.AddRange(keyData);           
            sendData.AddRange(inputData);
            List<byte> receiveData = mStack.Send(sendData, maximalSendingAttemptsKeychanger, true, true);

            // INFO_SALT is read as space-separated hex bytes, so "0A 1F" sets saltdata[0] = 10 and
            // saltdata[1] = 31.
            string[] salt = mStack.GetInfo(LayerLanbeniaIntern.LAYER_NAME, LayerLanbeniaIntern.INFO_SALT).Split(' ');
            saltdata = new byte[16];
            // saltdata is replaced by a new 16-byte array. Fewer tokens leave trailing zeros, and
            // more than 16 throw IndexOutOfRangeException.
            for (int i = 0; i < salt.Length; i++)
            {
                saltdata[i] = Convert.ToByte(salt[i], 16);
            }

            Log("...okay", Logger.DEBUG);
            
            return receiveData;
        }

        public override void Keychange(ushort subCmd, List<byte> keyData)
        {
            Log("starting keychange process...", Logger.DEBUG);
            List<byte> sendData = new List<byte>();
            List<byte> receiveData = new List<byte>();
            List<byte> receiveDataFromBootloader = new List<byte>();

            mStack.SetLayerParameters(LayerLanbeniaIntern.LAYER_NAME, LayerLanbeniaIntern.CONFIG_IS_ENCRYPTED, "false");
            mStack.SetLayerParameters(LayerLanbeniaIntern.LAYER_NAME, LayerLanbeniaIntern.CONFIG_VERSION, bootloaderProtocolVersion.ToString());
            mStack.SetLayerParameters(LayerLanbeniaIntern.LAYER_NAME, LayerLanbeniaIntern.CONFIG_COMMAND, (0x6329).ToString());
            // The payload is subCmd in big-endian order followed by the key bytes.
            sendData.Add((byte)((subCmd >> 8) & 0xFF));
            sendData.Add((byte)((subCmd >> 0) & 0xFF));
            for (int i = 0; i < keyData.Count; i++)
            {
                sendData.Add(keyData[i]);
            }

            // Each round sends to the keychanger, checks its reply and forwards the plain payload
            // to the bootloader. The bootloader's plain reply becomes the next keychanger payload.
            // Only bootloader command 0x6F28 ends the loop normally; every other exit is an
            // exception.
            while (true)
            {
                //keychanger
                receiveData = mStack.Send(sendData, maximalSendingAttemptsKeychanger, true, true);

                //bootloader
                UInt16 command = Convert.ToUInt16(mStack.GetInfo(LayerLanbeniaIntern.LAYER_NAME, LayerLanbeniaIntern.INFO_COMMAND));
                if( command != 0x7392 && command != 0x5104 && command != 0xF86B)
                {
                    throw new LanbeniaException("expected command 0x7392 or 0x5104 or 0xF86B, but received command " + String.Format("0x{0:X4}", command), LanbeniaException.ExceptionCause.Unspecified);
                }
                // The first-byte check applies only to unencrypted replies. An encrypted reply is
                // passed on without it.
                bool isEncrypted = mStack.GetInfo(LayerLanbeniaIntern.LAYER_NAME, LayerLanbeniaIntern.INFO_IS_ENCRYPTED) == "true";
                if (isEncrypted == false && receiveData[0] != 0x4F)
                {
                    //we send plain data to the bootloader, but got 'FAIL' from bootloader. -> end
                    throw new LanbeniaException("received 'FAIL' from Keychanger", LanbeniaException.ExceptionCause.Unspecified);
                }

                // Runs before every forward, in each round.
                mBootloader.SkipInnerLayerForKeychange();
                // What goes to the bootloader is the named layer's plain data, not the list that
                // Send returned.
                receiveData = mStack.GetPlainData(LayerLanbeniaIntern.LAYER_NAME);
                receiveDataFromBootloader = mBootloader.Send(receiveData, true, true);

                command = mBootloader.GetCommand();
                if (command == 0x6F28)
                {
                    Log("...keychange complete", Logger.DEBUG);                    
                    return;
                }

                if (command != 0xE4D1 && command != 0xC647)
                {
                    throw new LanbeniaException("expected command 0xE4D1 or 0xC647, but received command " + String.Format("0x{0:X4}", command), LanbeniaException.ExceptionCause.Unspecified);
                }
                isEncrypted = mBootloader.GetIsEncrypted();
                if (isEncrypted == false && receiveDataFromBootloader[0] != 0x4F)
                {
                    //we send plain data to the bootloader, but got 'FAIL' from bootloader. -> end
                    throw new LanbeniaException("received 'FAIL' from Bootloader", LanbeniaException.ExceptionCause.Unspecified);
                }

                // From the second round on, the internal layer runs with skip-layer set when the
                // bootloader's data is sent to the keychanger.
                mStack.SetLayerParameters(LayerLanbeniaIntern.LAYER_NAME, LayerLanbeniaIntern.CONFIG_SKIP_LAYER, "true");
                sendData = mBootloader.GetPlainData();
            }
        }
    }

    class KeychangerFilesystem : Keychanger
    {
        ushort maximalSendingAttemptsKeychanger;
        ushort bootloaderProtocolVersion;

        public KeychangerFilesystem()
        {
            // Same hardware as KeychangerNormal, but layer 1 is
            // LayerLanbeniaInternMassStorageKeychanger.
            mHardware = (HardwareVirtualComViaUsb)AddModule(new HardwareVirtualComViaUsb());
            Stack stack = new Stack(2, mHardware);
            stack.AddLayer(new LayerComToSpi(0), 0);
            stack.AddLayer(new LayerLanbeniaInternMassStorageKeychanger(1), 1);
            mStack = (Stack)AddModule(stack);
        }

        protected override void SetConfiguration(ConfigurationValues config)
        {
            maximalSendingAttemptsKeychanger = config.GetAsUInt16(mConfigurationPrefix + "maximalSendingAttemptsKeychanger");
            bootloaderProtocolVersion = config.GetAsUInt16(mConfigurationPrefix + "bootloaderProtocolVersion");
        }

        protected override ConfigurationTypes GetConfiguration()
        {

            ConfigurationTypes returnConfig = new ConfigurationTypes();
            returnConfig.AddConfig(mConfigurationPrefix + "maximalSendingAttemptsKeychanger", "UInt16", "5");
            returnConfig.AddConfig(mConfigurationPrefix + "bootloaderProtocolVersion", "UInt16", "512");
            return returnConfig;
        }

        public override void SelectMasterKey(ushort masterKeyNr)
        {
            // Master-key selection needs the standard internal layer, so it runs on a stack of its
            // own. mStack keeps the mass-storage layer that Keychange sets by name.
            Stack stack = new Stack(2, mHardware);
            stack.AddLayer(new LayerComToSpi(0), 0);
            stack.AddLayer(new LayerLanbeniaIntern(1), 1);
            stack.SetLayerParameters(LayerLanbeniaIntern.LAYER_NAME, LayerLanbeniaIntern.CONFIG_IS_ENCRYPTED, "false");
            stack.SetLayerParameters(LayerLanbeniaIntern.LAYER_NAME, LayerLanbeniaIntern.CONFIG_VERSION, bootloaderProtocolVersion.ToString());
            stack.SetLayerParameters(LayerLanbeniaIntern.LAYER_NAME, LayerLanbeniaIntern.CONFIG_COMMAND, 0xC8BA.ToString());
            List<byte> sendData = new List<byte>();
            sendData.Add((byte)((masterKeyNr >> 8) & 0xFF));
            sendData.Add((byte)((masterKeyNr >> 0) & 0xFF));
            // Same two-byte big-endian payload and "OKAY" check as KeychangerNormal, on the shared
            // mHardware.
            stack.Send(sendData, maximalSendingAttemptsKeychanger, true, true);
            if (stack.GetInfo(LayerLanbeniaIntern.LAYER_NAME, LayerLanbeniaIntern.INFO_FIRST4BYTEOFDATA) != "OKAY")
            {
                throw new Lanbenia.LanbeniaException("answer was " + stack.GetInfo(LayerLanbeniaIntern.LAYER_NAME, LayerLanbeniaIntern.INFO_FIRST4BYTEOFDATA), LanbeniaException.ExceptionCause.Unspecified);
            }
        }

        public override List<byte> Encrypt(byte[] inputData, byte[] keyData, ref byte[] saltdata)
        {
            throw new LanbeniaException("function is not not implemented", LanbeniaException.ExceptionCause.NotImplemented);
        }

        public override void Keychange(ushort subCmd, List<byte> keyDataList)
        {
            Log("starting keychange process...", Logger.DEBUG);

            bool isMixed = false;
            byte[] highPart = null;

            byte[] keyData = keyDataList.ToArray();

            // For example, subCmd 5 with a 32-byte key sends bytes 0-15 as subCmd 3, then bytes
            // 16-31 as subCmd 4. With an odd length each half has length/2 bytes, and the last
            // byte goes in neither.
            if (subCmd == 5) // MixedKeychange
            {
                isMixed = true;
                subCmd = 3; // Field Key

                highPart = new byte[keyData.Length / 2];
                // The upper half is copied out first; keyData is then replaced by the lower half.
                Array.Copy(keyData, highPart.Length, highPart, 0, highPart.Length);

                byte[] temp = keyData;

                keyData = new byte[highPart.Length];
                Array.Copy(temp, 0, keyData, 0, highPart.Length);
            }

            // If the first part fails, the method throws before the second part is tried.
            bool success = RealKeychange(subCmd, keyData, maximalSendingAttemptsKeychanger);

            if (success)
            {
                if (!isMixed)
                    Log("...keychange complete", Logger.DEBUG);
            }
            else // Failed
            {
                throw new LanbeniaException("keychange failed. Wrong key?", LanbeniaException.ExceptionCause.Unspecified);
            }

            if (isMixed) // Mixed Keyschange
            {
                success = RealKeychange(4, highPart, maximalSendingAttemptsKeychanger);

                if (success)
                    Log("...keychange complete.", Logger.DEBUG);
                else
                    throw new LanbeniaException("keychange failed. Wrong key?", LanbeniaException.ExceptionCause.Unspecified);
            }
        }

        /// <summary>
        /// Builds subCmd in big-endian order, the key bytes and eight challenge bytes, and sends
        /// them once to the keychanger. It checks the reply command and first byte, then forwards
        /// the plain payload to the bootloader without inspecting the answer. After one second it
        /// closes and reopens the hardware. Only a LanbeniaException from that close and reopen
        /// returns false; the other checks throw instead.
        /// </summary>
        private bool RealKeychange(ushort subCmd, byte[] keyData, ushort sendingRepetitionsKC)
        {
            List<byte> sendData = new List<byte>();
            List<byte> receiveData = new List<byte>();

            mStack.SetLayerParameters(LayerLanbeniaInternMassStorageKeychanger.LAYER_NAME, LayerLanbeniaInternMassStorageKeychanger.CONFIG_IS_ENCRYPTED, "false");
            mStack.SetLayerParameters(LayerLanbeniaInternMassStorageKeychanger.LAYER_NAME, LayerLanbeniaInternMassStorageKeychanger.CONFIG_VERSION, bootloaderProtocolVersion.ToString());
            mStack.SetLayerParameters(LayerLanbeniaInternMassStorageKeychanger.LAYER_NAME, LayerLanbeniaInternMassStorageKeychanger.CONFIG_COMMAND, (0x6329).ToString());
            sendData.Add((byte)((subCmd >> 8) & 0xFF));
            sendData.Add((byte)((subCmd >> 0) & 0xFF));
            for (int i = 0; i < keyData.Length; i++)
            {
                sendData.Add(keyData[i]);
            }

            // The challenge is read through the bootloader's hardware, so that hardware must be
            // usable at this point.
            byte[] challengeBytes = GetChallengeBytes();
            for (int i = 0; i < challengeBytes.Length; i++)
            {
                sendData.Add(challengeBytes[i]);
            }

            //keychanger
            receiveData = mStack.Send(sendData, maximalSendingAttemptsKeychanger, true, true);

            //bootloader

            UInt16 command = Convert.ToUInt16(mStack.GetInfo(LayerLanbeniaInternMassStorageKeychanger.LAYER_NAME, LayerLanbeniaInternMassStorageKeychanger.INFO_COMMAND));
            // Accepts one more reply command, 0xF86C, than KeychangerNormal does.
            if (command != 0x7392 && command != 0x5104 && command != 0xF86B && command != 0xF86C)
            {
                throw new LanbeniaException("expected command 0x7392 or 0x5104 or 0xF86B or 0xF86C, but received command " + String.Format("0x{0:X4}", command), LanbeniaException.ExceptionCause.Unspecified);
            }
            bool isEncrypted = mStack.GetInfo(LayerLanbeniaInternMassStorageKeychanger.LAYER_NAME, LayerLanbeniaInternMassStorageKeychanger.INFO_IS_ENCRYPTED) == "true";
            if (isEncrypted == false && receiveData[0] != 0x4F)
            {
                //we send plain data to the bootloader, but got 'FAIL' from bootloader. -> end
                throw new LanbeniaException("received 'FAIL' from Keychanger", LanbeniaException.ExceptionCause.Unspecified);
            }

            mBootloader.SkipInnerLayerForKeychange();
            receiveData = mStack.GetPlainData(LayerLanbeniaInternMassStorageKeychanger.LAYER_NAME);
            // The bootloader's reply is discarded; the outcome rests on the reopen below.
            mBootloader.Send(new List<byte>(receiveData), true, true);

            bool success = true;
            try
            {
                // If mHardware cannot be closed and opened again after this pause, the key change
                // counts as failed.
                System.Threading.Thread.Sleep(1000);
                mHardware.Close();
                mHardware.Open();
            }
            catch (LanbeniaException)
            {
                success = false;
            }

            return success;
        }

        private byte[] GetChallengeBytes()
        {
			byte[] fileContent;
            try
            {
                // Read failures are rewrapped with context about the challenge bytes.
                fileContent = mBootloader.mHardware.Receive().ToArray();
            }
            catch (LanbeniaException e)
            {
                throw new LanbeniaException("unable to read challenge bytes from info.bin: " + e.Message, LanbeniaException.ExceptionCause.Unspecified);
            }
            
			byte[] challengeBytes = new byte[8];
            // Takes the last eight bytes of what Receive returned. Fewer than eight bytes makes
            // Array.Copy throw.
            Array.Copy(fileContent, fileContent.Length - 8, challengeBytes, 0, 8);

            return challengeBytes;
        }
    }
}
