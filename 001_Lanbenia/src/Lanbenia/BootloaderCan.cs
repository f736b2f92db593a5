/*
 * Drives a controller's bootloader over CAN through an OdAccessCanIxxat module. The constructor
 * wires one hardware object into both the OD access and a one-layer stack, and most operations
 * pass straight to a BootloaderFunctionsCan built around this instance. ConnectWithMagic is the
 * one piece of real logic here. Unless bootup detection is off, it listens on the OD access's
 * stack until a bootup message arrives, checks object 0x1000 for the bootloader device type, then
 * writes 0x1F51 and sends the magic command. SetConfiguration must run before connecting, since it
 * supplies the node id and the detection flag.
 */
using System;
using System.Collections.Generic;

namespace Lanbenia
{
    class BootloaderCan : Bootloader
    {
        /// <summary>
        /// Holds the protocol steps. Its maximalSendingAttemptsBootloader sets the attempt count
        /// for the sends made in this class.
        /// </summary>
        private BootloaderFunctions bootloaderFunctions;
        /// <summary>
        /// CAN node id from configuration. It is pushed into the CAN layer before the bootup wait.
        /// </summary>
        private UInt32 mNodeId;
        private Boolean bootupMessageDetection;


        public BootloaderCan()
            : base()
        {
            this.bootloaderFunctions = new BootloaderFunctionsCan(this);

            // add all modules here
            mOdAccess = (OdAccess)AddModule(new OdAccessCanIxxat());
            // The hardware is taken from the OD-access module rather than created here, so the
            // stack below and the OD access share one hardware object.
            mHardware = (Hardware)AddModule(this.mOdAccess.mHardware);

            // create stack
            Stack lStack = new Stack(1, mHardware);
            lStack.AddLayer(new LayerLanbeniaIntern(0), 0);
            mStack = (Stack)AddModule(lStack);
        }


        protected override void SetConfiguration(ConfigurationValues config)
        {
            // The helper reads its own keys under the same prefix first; then nodeId and
            // bootupMessageDetection are read.
            this.bootloaderFunctions.SetConfiguration(config, this.mConfigurationPrefix);
            mNodeId = config.GetAsUInt32(mConfigurationPrefix + "nodeId");
            bootupMessageDetection = config.GetAsBool(mConfigurationPrefix + "bootupMessageDetection");
        }


        protected override ConfigurationTypes GetConfiguration()
        {
            // Starts from the helper's key list and adds two keys. If the helper already
            // registered either name, AddConfig throws on the duplicate. nodeId gets an empty
            // default.
            ConfigurationTypes configurationTypes = this.bootloaderFunctions.GetConfiguration(mConfigurationPrefix);
            configurationTypes.AddConfig(mConfigurationPrefix + "nodeId", "UInt32" );
            configurationTypes.AddConfig(mConfigurationPrefix + "bootupMessageDetection", "bool", "true");
            return configurationTypes;
        }


        public override void SendMagicCommando()
        {
            bootloaderFunctions.SendMagicCommando(bootloaderFunctions.maximalSendingAttemptsBootloader);
        }


        public override void ConnectWithMagic()
        {
            // send magic word if bootup-message detection is off
            if (!bootupMessageDetection)
            {
                // Detection off: this writes 1 to 0x1F51 subindex 1 and returns. No bootup wait,
                // device-type check or magic command follows in this path.
                mOdAccess.OdWrite(0x1F51, 1, 1, 0);
                return;
            }


            // wait for bootup message
            Log("waiting for bootup-message. Please restart controller...", Logger.APPLICATION);
            // The node id goes to the OD access's stack, not mStack, because that is the stack the
            // bootup message is received on.
            mOdAccess.mStack.SetLayerParameters(LayerCan.LAYER_NAME, LayerCan.CONFIG_NODE_ID, this.mNodeId.ToString());
            while (true)
            {
                // Checked once per pass. On interruption the flag is cleared and the hardware
                // closed before throwing.
                if (this.IsThreadInterrupted())
                {
                    Log("interrupted", Logger.DEBUG);
                    this.InterruptThread(false);
                    this.mHardware.Close();
                    throw new LanbeniaException("interrupted by user", LanbeniaException.ExceptionCause.Interrupted);
                } 

                try
                {
                    // A configured attempt count of 0 becomes 1, so each pass waits at least once;
                    // e.g. 5 passes 5 and 0 passes 1.
                    mOdAccess.mStack.Receive(bootloaderFunctions.maximalSendingAttemptsBootloader == 0 ? (UInt16)1 : bootloaderFunctions.maximalSendingAttemptsBootloader, true);
                    try {
                        // Any received message that is not a bootup message is dropped, and the
                        // loop receives again.
                        if (mOdAccess.mStack.GetInfo(LayerCan.LAYER_NAME, LayerCan.INFO_MESSAGE_TYPE) == LayerCan.MESSAGETYPE_BOOTUP)
                            {
                                Log("... bootup-message received.", Logger.DEBUG);
                                break;
                            }
                        }
                        catch (LanbeniaException e)
                        {
                           throw e;
                        }

                    }

                catch (LanbeniaException e)
                {
                    // An empty input buffer only means nothing has arrived yet; any other cause
                    // ends the connect attempt.
                    if (e.GetExceptionCause == LanbeniaException.ExceptionCause.InputBufferEmpty)
                    {
                        continue;
                    }
                    throw e;
                }
            }
            
            // The device must report the bootloader device-type value before anything is written
            // or the magic command is sent.
            UInt32 deviceType = mOdAccess.OdRead(0x1000, 0, 0);
            if (deviceType != 0x746F6F62 /* 'boot' */ )
            {
                throw new LanbeniaException("device type is not bootloader (OD 0x0100 is 0x" + deviceType.ToString("X") + " instead of 0x746F6F62)", LanbeniaException.ExceptionCause.Unspecified);
            }

            mOdAccess.OdWrite(0x1F51, 1, 1, 0);
            bootloaderFunctions.SendMagicCommando(bootloaderFunctions.maximalSendingAttemptsBootloader);
        }



        public override void UploadFw(String filename)
        {
            bootloaderFunctions.UploadFw(filename);
        }

        public override void SendContinue()
        {
            bootloaderFunctions.SendContinue();
        }

        public override void SendReboot()
        {           
            bootloaderFunctions.SendReboot();
        }

        public override List<Byte> GetVersion()
        {       
            return bootloaderFunctions.GetVersion();
        }

        public override void UploadImg(String filename)
        {
            throw new LanbeniaException("function is not not implemented", LanbeniaException.ExceptionCause.NotImplemented);
        }


        public override void WriteToOTP(List<Byte> userdata, UInt16 otpOffset)
        {
            bootloaderFunctions.WriteToOTP(userdata, otpOffset);
        }


        public override void AssignIpAddress(String ipAddress, String netmask, String gatewayIp)
        {
            throw new LanbeniaException("function is not not implemented", LanbeniaException.ExceptionCause.NotImplemented);
        }


        public override void SkipInnerLayerForKeychange()
        {
            mStack.SetLayerParameters(LayerLanbeniaIntern.LAYER_NAME, LayerLanbeniaIntern.CONFIG_SKIP_LAYER, "true");
        }


        public override List<Byte> Send(List<Byte> dataToSend, Boolean receive, Boolean doDeconstructAnswer)
        {
            return bootloaderFunctions.Send(dataToSend, bootloaderFunctions.maximalSendingAttemptsBootloader, receive, doDeconstructAnswer);
        }


        public override UInt16 GetCommand()
        {
            // The layer info is a string. Text outside 0..65535 makes Convert.ToUInt16 throw
            // OverflowException, and non-numeric text throws FormatException.
            return Convert.ToUInt16(mStack.GetInfo(LayerLanbeniaIntern.LAYER_NAME, LayerLanbeniaIntern.INFO_COMMAND));
        }


        public override Boolean GetIsEncrypted()
        {
            // Only the exact string "true" counts; "True" or an empty value gives false.
            return mStack.GetInfo(LayerLanbeniaIntern.LAYER_NAME, LayerLanbeniaIntern.INFO_IS_ENCRYPTED) == "true" ? true : false;
        }


        public override List<Byte> GetPlainData()
        {
            return mStack.GetPlainData(LayerLanbeniaIntern.LAYER_NAME);
        }


        public override Boolean CheckIfInBootloaderMode()
        {
            // One read of object 0x1000, compared with the same value ConnectWithMagic checks,
            // with no bootup wait.
            UInt32 deviceType = mOdAccess.OdRead(0x1000, 0, 0);
            if (deviceType == 0x746F6F62 /* 'boot' */ )
            {
                return true;
            }
            return false;
        }






    }
}
