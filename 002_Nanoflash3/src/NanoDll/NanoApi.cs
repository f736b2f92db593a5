using System;
using System.Collections.Generic;
using Lanbenia;
using System.IO;

namespace NanoDll
{
    /// <summary>
    /// Thin wrapper over NanoFieldbusAPI. Each Init method sets up the bootloader first and then
    /// the firmware object for the same bus, so both use the same port with matching parameters.
    /// </summary>
    public class NanoAPI
    {
        public static string CAN_ADAPTER_IXXAT = "ixxat";

        /// <summary>
        /// Kept public so callers can reach NanoFieldbusAPI functions that this wrapper does not
        /// forward.
        /// </summary>
        public NanoFieldbusAPI nano; //public for directly call of Api functions

        public NanoAPI()
        {
            nano = new NanoFieldbusAPI();
        }

        /// <summary>
        /// Asks NanoFieldbusAPI for its message on every read, since nothing is cached here.
        /// </summary>
        public string ErrorString
        {
            get
            {
                return nano.GetErrorMessage();
            }
        }
        
        /// <summary>
        /// Only forwards the interrupt request; NanoFieldbusAPI decides how running work reacts.
        /// </summary>
        public void StopWork()
        {
            nano.InterruptExecution();
        }

        #region bootloader
        /// <summary>
        /// Maps the prescaler to a serial baud rate, e.g. 16 gives 38400. Any value not listed,
        /// including 0, falls back to 9600, the same as the default of 256.
        /// </summary>
        public void InitSPIBootloader(string comPort, ushort waitingTimeIfBusy, ushort waitingTimeBetweenCmdAndDummy, ushort baudratePrescaler=256)
        {
            int baudrate;
            if (baudratePrescaler == 2)
                baudrate = 115200;
            else if (baudratePrescaler == 4)
                baudrate = 57600;
            else if (baudratePrescaler == 8)
                baudrate = 56000;
            else if (baudratePrescaler == 16)
                baudrate = 38400;
            else if (baudratePrescaler == 32)
                baudrate = 28800;
            else if (baudratePrescaler == 64)
                baudrate = 19200;
            else if (baudratePrescaler == 128)
                baudrate = 14400;
            else if (baudratePrescaler == 256) //standard value
                baudrate = 9600;
            else
                baudrate = 9600;

            //bootloader
            nano.CreateBootloader(BootloaderBus.Com2Spi);
            // Starts from the defaults reported after CreateBootloader and replaces only the named
            // parameters. Every other parameter keeps its default value.
            Lanbenia.ConfigurationValues configBootloader = new Lanbenia.ConfigurationValues();
            configBootloader.AddDefaultValues(new Lanbenia.ConfigurationTypes(nano.GetBootloaderConfiguration()));
            configBootloader.ReplaceAllParameters("comPort", comPort);
            configBootloader.ReplaceAllParameters("baudrate", baudrate.ToString());
            configBootloader.ReplaceAllParameters("waitingTimeIfBusy", waitingTimeIfBusy.ToString());
            configBootloader.ReplaceAllParameters("waitingTimeBetweenCmdAndDummy", waitingTimeBetweenCmdAndDummy.ToString());
            
            // Applied as one parameter string. The firmware below is configured separately.
            nano.SetBootloaderConfiguration(configBootloader.ToParameterString());

            // The firmware link reuses the same port and the derived baud rate, not the raw
            // prescaler.
            InitSpiFirmware(comPort, baudrate);
        }

        private void InitSpiFirmware(string comPort, int baudrate)
        {
            //Firmware
            nano.CreateFirmware(FirmwareBus.Com2Spi);
            // Same pattern as the bootloader: defaults first, then only the port and baud rate are
            // replaced.
            Lanbenia.ConfigurationValues configFirmware = new Lanbenia.ConfigurationValues();
            configFirmware.AddDefaultValues(new Lanbenia.ConfigurationTypes(nano.GetFirmwareConfiguration()));
            configFirmware.ReplaceAllParameters("comPort", comPort);
            configFirmware.ReplaceAllParameters("baudrate", baudrate.ToString());

            nano.SetFirmwareConfiguration(configFirmware.ToParameterString());
        }

        /// <summary>
        /// The bootloader is reached by MAC address and network adapter index, the firmware by IP
        /// address.
        /// </summary>
        public void InitEthernetBootloader(string macAddress, int adapterIndex, string ipAddress)
        {
            //bootloader
            nano.CreateBootloader(BootloaderBus.Ethernet);
            Lanbenia.ConfigurationValues configBootloader = new Lanbenia.ConfigurationValues();
            configBootloader.AddDefaultValues(new Lanbenia.ConfigurationTypes(nano.GetBootloaderConfiguration()));
            configBootloader.ReplaceAllParameters("macAddress", macAddress);
            configBootloader.ReplaceAllParameters("networkAdapterIndex", adapterIndex.ToString());

            nano.SetBootloaderConfiguration(configBootloader.ToParameterString());

            InitEthernetFirmware(ipAddress);
        }

        private void InitEthernetFirmware(string ipAddress)
        {
            //Firmware
            nano.CreateFirmware(FirmwareBus.Ethernet);
            Lanbenia.ConfigurationValues configFirmware = new Lanbenia.ConfigurationValues();
            configFirmware.AddDefaultValues(new Lanbenia.ConfigurationTypes(nano.GetFirmwareConfiguration()));
            // Commas become dots, so an address entered with commas as separators is passed on in
            // dotted form.
            configFirmware.ReplaceAllParameters("ipAddress", ipAddress.Replace(",", "."));

            nano.SetFirmwareConfiguration(configFirmware.ToParameterString());
        }

        /// <summary>
        /// The drive letter is passed as a one-character string, e.g. 'E' becomes "E".
        /// </summary>
        public void InitUsbBootloader(char driveLetter)
        {
            //bootloader
            nano.CreateBootloader(BootloaderBus.FileSystem);

            Lanbenia.ConfigurationValues configBootloader = new Lanbenia.ConfigurationValues();
            configBootloader.AddDefaultValues(new Lanbenia.ConfigurationTypes(nano.GetBootloaderConfiguration()));
            configBootloader.ReplaceAllParameters("usbPort", driveLetter.ToString());
            // This start address is fixed here and replaces whatever default the bootloader
            // configuration reports.
            configBootloader.ReplaceAllParameters("otpStartAddress", "536836096");

            nano.SetBootloaderConfiguration(configBootloader.ToParameterString());

            InitUsbFirmware(driveLetter);
        }

        private void InitUsbFirmware(char driveLetter)
        {
            //Firmware
            nano.CreateFirmware(FirmwareBus.FileSystem);
            Lanbenia.ConfigurationValues configFirmware = new Lanbenia.ConfigurationValues();
            configFirmware.AddDefaultValues(new Lanbenia.ConfigurationTypes(nano.GetFirmwareConfiguration()));
            configFirmware.ReplaceAllParameters("usbPort", driveLetter.ToString());

            nano.SetFirmwareConfiguration(configFirmware.ToParameterString());
        }

        /// <summary>
        /// adapterSerial must not be null, because StartsWith is called on it.
        /// </summary>
        public void InitCanBootloader(uint bitrate, uint nodeId, string canAdapter, uint maximalSendingAttemptsOdAccess, string adapterSerial)
        {
            // A serial that does not start with "HW" (case-sensitive) is cleared. The cleared
            // value goes to both the bootloader and the firmware.
            if (!adapterSerial.StartsWith("HW")) 
                adapterSerial = "";

            //bootloader
            nano.CreateBootloader(BootloaderBus.CanIxxat);
            Lanbenia.ConfigurationValues configBootloader = new Lanbenia.ConfigurationValues();
            configBootloader.AddDefaultValues(new Lanbenia.ConfigurationTypes(nano.GetBootloaderConfiguration()));
            // The bitrate argument is stored under the parameter name "baudrate".
            configBootloader.ReplaceAllParameters("baudrate", bitrate.ToString());
            configBootloader.ReplaceAllParameters("nodeId", nodeId.ToString());
            configBootloader.ReplaceAllParameters("adapterSerial", adapterSerial);

            nano.SetBootloaderConfiguration(configBootloader.ToParameterString());

            InitCanFirmware(bitrate, nodeId, maximalSendingAttemptsOdAccess,adapterSerial);
        }

        /// <summary>
        /// Receives the serial already filtered by InitCanBootloader, so both objects use the same
        /// adapter.
        /// </summary>
        private void InitCanFirmware(uint bitrate, uint nodeId, uint maximalSendingAttemptsOdAccess, string adapterSerial)
        {
            //Firmware
            nano.CreateFirmware(FirmwareBus.CanIxxat);
            Lanbenia.ConfigurationValues configFirmware = new Lanbenia.ConfigurationValues();
            configFirmware.AddDefaultValues(new Lanbenia.ConfigurationTypes(nano.GetFirmwareConfiguration()));
            configFirmware.ReplaceAllParameters("maximalSendingAttemptsOdAccess", maximalSendingAttemptsOdAccess.ToString());
            configFirmware.ReplaceAllParameters("nodeId", nodeId.ToString());
            configFirmware.ReplaceAllParameters("baudrate", bitrate.ToString());
            configFirmware.ReplaceAllParameters("adapterSerial", adapterSerial);

            nano.SetFirmwareConfiguration(configFirmware.ToParameterString());
        }
        #endregion

        #region keychanger
        /// <summary>
        /// Returns true whenever the calls below return normally, so the result carries no status
        /// of its own.
        /// </summary>
        public bool InitKeychanger(string comPort, Lanbenia.BootloaderBus bootloaderBus)
        {
            //Keychanger
            nano.CreateKeychanger(bootloaderBus);
            // Only the port is replaced; all other keychanger parameters keep their defaults.
            Lanbenia.ConfigurationValues configKeychanger = new Lanbenia.ConfigurationValues();
            configKeychanger.AddDefaultValues(new Lanbenia.ConfigurationTypes(nano.GetKeychangerConfiguration()));
            configKeychanger.ReplaceAllParameters("comPort", comPort);
            nano.SetKeychangerConfiguration(configKeychanger.ToParameterString());
            return true;
        }
        #endregion


        //! Reference to the logger which shall be used fro logging output. If NULL, logging is disabled
        public void AttachLogger(Logger logListener)
        {
            nano.AttachLogger(logListener);
        }

        public void AttachUserInterface(UserInterface userInterfaceListener)
        {
            nano.AttachUserInterface(userInterfaceListener);
        }

        /*!
         * \fn bool firmwareUpload()
         * \brief Checks whether the firmware file begins with the necessary file signature. Then it erases the programming section of the
         * Flash memory and writes the new firmware, finally it compares this data with the file contents.
         * 
         * \return bool TRUE if everthing went well, FALSE if an error occured
         * \param filename Path to the firmware file
         * \exception FirmwareException An exception occured which prevents firmware update 
         * \exception BootloaderException An exception occured which only effects an specific connection (f.ex. a connection gets lost) 
         * \exception LoaderException An exception occured which breaks the whole process - use if we have uncountable bootloader instances
         */
        public bool FirmwareUpload(string filename)
        {
            return nano.BootloaderUploadFirmware(filename);
        }

        public bool StartKeychangeProcess(ushort subCmd, byte[] keyData)
        {
            return nano.Keychange(subCmd, keyData);
        }

        /*!
        * \fn bool sendRebootToBootloader()
        * \brief Sends a reboot signal to the device. If every went well a new ACK signal will be sent afterwards.
        * 
        * \return bool TRUE if command was sent succesfully, FALSE if an error occured
        * \exception FirmwareException An exception occured which prevents firmware update 
        * \exception BootloaderException An exception occured which only effects an specific connection (f.ex. a connection gets lost) 
        * \exception LoaderException An exception occured which breaks the whole process - use if we have uncountable bootloader instances
        */
        public bool SendRebootToBootloader()
        {
            return nano.BootloaderSendReboot();
        }

        public bool SelectMasterKey(ushort masterKeyIndex)
        {
            return nano.KeychangerSelectMasterKey(masterKeyIndex);
        }

        /// <summary>
        /// salt is passed by reference, so the call may replace the caller's array.
        /// </summary>
        public byte[] EncryptByKeychanger(byte[] input, ref byte[] salt, byte[] key, bool closeKeychangerPortAfterwards)
        {
            return nano.KeychangerEncrypt(input, ref salt, key, closeKeychangerPortAfterwards);
        }

        public bool AssignIpAddress(string ipAddress, string netmask, string gatewayIp)
        {
            // All three addresses get the same comma-to-dot conversion as InitEthernetFirmware.
            return nano.BootloaderAssignIpAddress(ipAddress.Replace(",", "."), netmask.Replace(",", "."), gatewayIp.Replace(",", "."));
        }

        public List<byte> GetVersion()
        {
            return nano.BootloaderGetVersionsData();
        }

        public bool SendContinueToBootloader()
        {
            return nano.BootloaderSendContinue();
        }

        public bool CheckConnection(bool odAccess)
        {
            return nano.BootloaderConnect(odAccess);
        }

        #region write OTP region
        /// <summary>
        /// Each OTP write has a text overload and a raw-byte overload. tryNumber defaults to 1 and
        /// is passed through unchanged.
        /// </summary>
        public bool WriteSerialToOTP(string serial, int tryNumber = 1)
        {
            return nano.BootloaderWriteSerialToOTP(serial, tryNumber);
        }
        
        public bool WriteSerialToOTP(byte[] data, int tryNumber = 1)
        {
            return nano.BootloaderWriteSerialToOTP(data, tryNumber);
        }

        public bool WriteMacToOTP(string macAddress, int tryNumber = 1)
        {
            return nano.BootloaderWriteMacToOTP(macAddress, tryNumber);
        }
        
        public bool WriteMacToOTP(byte[] data, int tryNumber = 1)
        {
            return nano.BootloaderWriteMacToOTP(data, tryNumber);
        }

        public bool WriteProductCodeToOTP(uint productCode, int tryNumber = 1)
        {
            return nano.BootloaderWriteProductCodeToOTP(productCode, tryNumber);
        }
        
        public bool WriteProductCodeToOTP(byte[] data, int tryNumber = 1)
        {
            return nano.BootloaderWriteProductCodeToOTP(data, tryNumber);
        }

        public bool WriteHardwareIdToOTP(uint hardwareId, int tryNumber = 1)
        {
            return nano.BootloaderWriteHardwareIdToOTP(hardwareId, tryNumber);
        }
        
        public bool WriteHardwareIdToOTP(byte[] data, int tryNumber = 1)
        {
            return nano.BootloaderWriteHardwareIdToOTP(data, tryNumber);
        }
        #endregion

        public bool ChangeCanBitrate(ushort bitrate)
        {
            throw new LanbeniaException("not implemented", LanbeniaException.ExceptionCause.NotImplemented);
        }

        public bool ChangeCanNodeId(byte nodeId)
        {
            throw new LanbeniaException("not implemented", LanbeniaException.ExceptionCause.NotImplemented);
        }

        public bool VmmUpload(string filename)
        {
            return nano.VmmUpload(filename);
        }

        /*!
        * \fn bool VmmErase()
        * \brief Sends a command which erases the Flashcodeblock of the VMM.
        * \return bool true if everything went well, FALSE if an error occured
        * \exception FirmwareException An exception occured which prevents firmware update 
        * \exception BootloaderException An exception occured which only effects an specific connection (f.ex. a connection gets lost) 
        * \exception LoaderException An exception occured which breaks the whole process - use if we have uncountable bootloader instances
        */
        public bool VmmErase()
        {
            return nano.VmmErase();
        }
    }
}
