/*
 * Drives a controller's bootloader through HardwareComToSpi using a three-layer stack:
 * LayerComToSpi at position 0, LayerNanoSpi at 1 and LayerLanbeniaIntern at 2. Nearly every
 * operation, configuration included, passes straight to a BootloaderFunctionsSpi created with this
 * instance. Connecting is the magic command alone, with no bootup wait or device-type check. The
 * layer-info getters and SkipInnerLayerForKeychange work on the LayerLanbeniaIntern layer, and
 * UploadImg and AssignIpAddress throw NotImplemented.
 */
using System;
using System.Collections.Generic;
using System.IO.Ports;

namespace Lanbenia
{
    class BootloaderSpi : Bootloader
    {
        /// <summary>
        /// Its maximalSendingAttemptsBootloader sets how many attempts the sends in this class
        /// make.
        /// </summary>
        BootloaderFunctions bootloaderFunctions;

        public BootloaderSpi()
            : base()
        {
            this.bootloaderFunctions = new BootloaderFunctionsSpi(this);

            // add all modules here
            mOdAccess = (OdAccess)AddModule(new OdAccessDummy());
            mHardware = (Hardware)AddModule(new HardwareComToSpi());

            // create stack
            Stack lStack = new Stack(3, mHardware);
            lStack.AddLayer(new LayerComToSpi(0), 0);
            lStack.AddLayer(new LayerNanoSpi(1), 1);
            lStack.AddLayer(new LayerLanbeniaIntern(2), 2);
            mStack = (Stack)AddModule(lStack);
        }


        protected override void SetConfiguration(ConfigurationValues config)
        {
            // Only the helper's keys are read; this class adds none.
            this.bootloaderFunctions.SetConfiguration(config, this.mConfigurationPrefix);
        }


        protected override ConfigurationTypes GetConfiguration()
        {
            return bootloaderFunctions.GetConfiguration(mConfigurationPrefix);
        }


        public override void ConnectWithMagic()
        {
            // The same call as SendMagicCommando, so connecting and the mode check both come down
            // to sending the magic command.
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


        public override List<Byte> GetVersion()
        {
            return bootloaderFunctions.GetVersion();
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
            // Convert.ToUInt16 parses the info string, so text outside 0..65535 throws
            // OverflowException and non-numeric text throws FormatException.
            return Convert.ToUInt16(mStack.GetInfo(LayerLanbeniaIntern.LAYER_NAME, LayerLanbeniaIntern.INFO_COMMAND));
        }


        public override Boolean GetIsEncrypted()
        {
            // Only the exact string "true" counts; any other text gives false.
            return mStack.GetInfo(LayerLanbeniaIntern.LAYER_NAME, LayerLanbeniaIntern.INFO_IS_ENCRYPTED) == "true" ? true : false;
        }


        public override List<Byte> GetPlainData()
        {
            return mStack.GetPlainData(LayerLanbeniaIntern.LAYER_NAME);
        }

        /// <summary>
        /// Answers by sending the magic command. An interruption is rethrown, and any other
        /// failure reads as not in bootloader mode.
        /// </summary>
        public override Boolean CheckIfInBootloaderMode()
        {
            try
            {

                bootloaderFunctions.SendMagicCommando(bootloaderFunctions.maximalSendingAttemptsBootloader);
            }
            catch (LanbeniaException e)
            {
                if (e.GetExceptionCause == LanbeniaException.ExceptionCause.Interrupted)
                {
                    throw e;
                }
                return false;
            }
            return true;
        }

        public override void SendMagicCommando()
        {
            bootloaderFunctions.SendMagicCommando(bootloaderFunctions.maximalSendingAttemptsBootloader);
        }


    }
}
