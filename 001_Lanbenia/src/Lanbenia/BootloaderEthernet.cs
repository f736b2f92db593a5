using System;
using System.Collections.Generic;

namespace Lanbenia
{
    /// <summary>
    /// class to provide functions to interact with the bootloader of spiderdrives and motor modules
    /// </summary>
    internal class BootloaderEthernet : Bootloader
    {
        BootloaderFunctions bootloaderFunctions;

        /// <summary>
        /// constructor
        /// </summary>
        public BootloaderEthernet()
            : base()
        {
            // Created first because the functions object is handed this instance.
            bootloaderFunctions = new BootloaderFunctionsEthernet(this);

            mOdAccess = (OdAccess)AddModule(new OdAccessDummy());
            mHardware = (Hardware)AddModule(new HardwareEthernet());

            // A one-layer stack on Ethernet hardware; layer 0 is the internal layer that
            // SkipInnerLayerForKeychange later bypasses.
            Stack myStack = new Stack(1, mHardware);
            myStack.AddLayer(new LayerLanbeniaIntern(0), 0);

            mStack = (Stack)AddModule(myStack);
        }

        /// <summary>
        /// try to connect with magic commando
        /// </summary>
        public override void ConnectWithMagic()
        {
            bootloaderFunctions.SendMagicCommando(bootloaderFunctions.maximalSendingAttemptsBootloader);
        }

        /// <summary>
        /// uploads the firmware to the module
        /// </summary>
        /// <param name="filename">firmware binary file</param>
        public override void UploadFw(string filename)
        {
            bootloaderFunctions.UploadFw(filename);
        }

        /// <summary>
        /// sends a continue to finish the bootloader mode and start the firmware
        /// </summary>
        public override void SendContinue()
        {
            bootloaderFunctions.SendContinue();
        }

        /// <summary>
        /// sends reboot to finish the bootloader mode and restart into bootloader mode
        /// </summary>
        public override void SendReboot()
        {
            bootloaderFunctions.SendReboot();
        }

        public override void UploadImg(string filename)
        {
            bootloaderFunctions.UploadImg(filename);
        }

        public override void WriteToOTP(List<byte> userdata, ushort otpOffset)
        {
            bootloaderFunctions.WriteToOTP(userdata, otpOffset);
        }

        public override void AssignIpAddress(string ipAddress, string netmask, string gatewayIp)
        {
            bootloaderFunctions.AssignIpAddress(ipAddress, netmask, gatewayIp);
        }

        public override List<byte> GetVersion()
        {
            return bootloaderFunctions.GetVersion();
        }

        /// <summary>
        /// skips the internal layer info. this is needed for the keychange
        /// </summary>
        public override void SkipInnerLayerForKeychange()
        {
            // With the inner layer skipped, key-change data goes out without that layer's header.
            mStack.SetLayerParameters(LayerLanbeniaIntern.LAYER_NAME, LayerLanbeniaIntern.CONFIG_SKIP_LAYER, "true");
        }

        /// <summary>
        /// sends a command to the module and returns the response
        /// </summary>
        /// <param name="dataToSend">data that should be sent</param>
        /// <param name="receive">expect a response from the module?</param>
        /// <param name="doDeconstructAnswer">wait for the full layer stack or deleted the internal attributes while parsing the response?</param>
        /// <returns>the response</returns>
        public override List<byte> Send(List<byte> dataToSend, bool receive, bool doDeconstructAnswer)
        {
            return bootloaderFunctions.Send(dataToSend, bootloaderFunctions.maximalSendingAttemptsBootloader, receive, doDeconstructAnswer);
        }

        /// <summary>
        /// returns the command of the last parsed response
        /// </summary>
        /// <returns>command</returns>
        public override UInt16 GetCommand()
        {
            // Parses the info string from the last response; this throws if no response has been
            // parsed yet.
            return System.Convert.ToUInt16(mStack.GetInfo(LayerLanbeniaIntern.LAYER_NAME, LayerLanbeniaIntern.INFO_COMMAND));
        }

        /// <summary>
        /// returns whether the response from the module was encrypted
        /// </summary>
        /// <returns>true if encrypted</returns>
        public override bool GetIsEncrypted()
        {
            if (mStack.GetInfo(LayerLanbeniaIntern.LAYER_NAME, LayerLanbeniaIntern.INFO_IS_ENCRYPTED) == "true")
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// returns the decrypted command data of the last parsed response
        /// </summary>
        /// <returns>the decrypted command data</returns>
        public override List<byte> GetPlainData()
        {
            return mStack.GetPlainData(LayerLanbeniaIntern.LAYER_NAME);
        }

        protected override void SetConfiguration(ConfigurationValues config)
        {
            bootloaderFunctions.SetConfiguration(config, mConfigurationPrefix);
        }

        protected override ConfigurationTypes GetConfiguration()
        {
            return bootloaderFunctions.GetConfiguration(mConfigurationPrefix);
        }

        public override bool CheckIfInBootloaderMode()
        {
            Log("CheckIfInBootloaderMode", Logger.DEBUG);
            // Any failure except an interruption counts as not being in bootloader mode, so a user
            // abort still propagates.
            try
            {
                bootloaderFunctions.SendMagicCommando(bootloaderFunctions.maximalSendingAttemptsBootloader);
            }
            catch (LanbeniaException exception)
            {
                if (exception.GetExceptionCause == LanbeniaException.ExceptionCause.Interrupted) throw exception;
                return false;
            }
            return true;
        }

        public override void SendMagicCommando()
        {
            Log("SendMagicCommando", Logger.DEBUG);
            bootloaderFunctions.SendMagicCommando(bootloaderFunctions.maximalSendingAttemptsBootloader);
        }
    }
}
