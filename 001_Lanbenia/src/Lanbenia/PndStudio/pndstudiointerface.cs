using System;
using System.Runtime.CompilerServices;
using Peak.Can.Basic;           //PeakCAN
using System.IO.Ports;
using Lanbenia;

namespace Lanbenia.PndStudio
{
    /// <summary>
    /// This class is used by PND-Studio GUI and implements a wrapper for several functions in NanoFieldbus API.<br/>
    /// <b>CONSIDERATION:</b> The functions in this class can easily be adapted and extended by other functions.<br/>
    /// <br/>
    /// NanoFieldbus API Documentation can be found under: "Documentation\NanoFieldbus_API.pdf"
    /// </summary>
    internal interface PNDStudioInterface
    {
        //
        // global
        //
        void InterruptExecution();


        //
        // create hardware
        //


        /// <summary>
        /// Create a bootloader instance<br/>
        /// 
        /// (Antique function, don't use it!)
        /// </summary>
        /// <param name="bootloaderBus">Bus type (only "Dummy" tested)</param>
        /// <returns>Execution result</returns>
        bool CreateBootloader(string bootloaderBus);

        /// <summary>
        /// Create a firmware instance<br/>
        /// 
        /// (Antique function, don't use it!)
        /// </summary>
        /// <param name="firmwareBus">Bus type (only "Dummy" tested)</param>
        /// <returns>Execution result</returns>
        bool CreateFirmware(string firmwareBus);

        /// <summary>
        /// Create a key changer instance<br/>
        /// 
        /// (Antique function, don't use it!)
        /// </summary>
        /// <param name="bootloaderBus">Bus type (only "Dummy" tested)</param>
        /// <returns>Execution result</returns>
        bool CreateKeychanger(string bootloaderBus);


        //
        // configuration layer
        //


        /// <summary>
        /// Gets the bootloader configuration as a string containing all parameters<br/>
        /// <br/>
        /// Example input: "CommandBufferId = 0x005C0000, StatusBufferId = 0x005C0001, ProgressBufferId = 0x005C0002, FirmwareCrcBufferId = 0x005C0003, InfoBufferId = 0x005C0004, MasterNodeId = 350, _SlaveNodeId = 346, BaudRate = 500000, LogFilename =, LogFileAppend = 1"
        /// </summary>
        /// <returns>string with all parameters</returns>
        string GetBootloaderConfiguration();

        /// <summary>
        /// Gets the firmware configuration as a string containing all parameters<br/>
        /// <br/>
        /// Example input: "CommandBufferId = 0x005C0000, StatusBufferId = 0x005C0001, ProgressBufferId = 0x005C0002, FirmwareCrcBufferId = 0x005C0003, InfoBufferId = 0x005C0004, MasterNodeId = 350, _SlaveNodeId = 346, BaudRate = 500000, LogFilename =, LogFileAppend = 1"
        /// </summary>
        /// <returns>string with all parameters</returns>
        string GetFirmwareConfiguration();

        /// <summary>
        /// Gets the keychanger configuration as a string containing all parameters<br/>
        /// <br/>
        /// Example input: "CommandBufferId = 0x005C0000, StatusBufferId = 0x005C0001, ProgressBufferId = 0x005C0002, FirmwareCrcBufferId = 0x005C0003, InfoBufferId = 0x005C0004, MasterNodeId = 350, _SlaveNodeId = 346, BaudRate = 500000, LogFilename =, LogFileAppend = 1"
        /// </summary>
        /// <returns>string with all parameters</returns>
        string GetKeychangerConfiguration();

        /// <summary>
        /// Sets the bootloader configuration with a string containing the desired parameters<br/>
        /// <br/>
        /// Example config: "CommandBufferId = 0x005C0000, StatusBufferId = 0x005C0001, ProgressBufferId = 0x005C0002, FirmwareCrcBufferId = 0x005C0003, InfoBufferId = 0x005C0004, MasterNodeId = 350, _SlaveNodeId = 346, BaudRate = 500000, LogFilename =, LogFileAppend = 1"
        /// </summary>
        /// <param name="config">String with all configuration parameters</param>
        /// <returns>true, if configuration was successfully set</returns>
        bool SetBootloaderConfiguration(string config);

        /// <summary>
        /// Sets the firmware configuration with a string containing the desired parameters<br/>
        /// <br/>
        /// Example config: "CommandBufferId = 0x005C0000, StatusBufferId = 0x005C0001, ProgressBufferId = 0x005C0002, FirmwareCrcBufferId = 0x005C0003, InfoBufferId = 0x005C0004, MasterNodeId = 350, _SlaveNodeId = 346, BaudRate = 500000, LogFilename =, LogFileAppend = 1"
        /// </summary>
        /// <param name="config">String with all configuration parameters</param>
        /// <returns>true, if configuration was successfully set</returns>
        bool SetFirmwareConfiguration(string config);

        /// <summary>
        /// Sets the keychanger configuration with a string containing the desired parameters<br/>
        /// <br/>
        /// Example config: "CommandBufferId = 0x005C0000, StatusBufferId = 0x005C0001, ProgressBufferId = 0x005C0002, FirmwareCrcBufferId = 0x005C0003, InfoBufferId = 0x005C0004, MasterNodeId = 350, _SlaveNodeId = 346, BaudRate = 500000, LogFilename =, LogFileAppend = 1"
        /// </summary>
        /// <param name="config">String with all configuration parameters</param>
        /// <returns>true, if configuration was successfully set</returns>
        bool SetKeychangerConfiguration(string config);


        //
        // bootloader
        //


        /// <summary>
        /// Connect to the bootloader<br/>
        /// 
        /// <b>Consideration for command sequences:</b><br/>
        /// Bootloader 4.x.x images<br/>
        /// 1. call ConnectBootloader() - use internal connectFunction<br/>
        /// or<br/>
        /// 1. call ConnectBootloader() - use bootloader (based on odaccess)<br/>
        /// 2. call Boot2SendReboot()<br/>
        /// 3. wait a second<br/>
        /// 4. ConnectBootloader()<br/>
        /// 5. UploadFirmwareToBootloader()<br/>
        /// 6. AssignIpAddress()<br/>
        /// 7. Boot2SendContinue()<br/>
        /// <br/>
        /// Bootloader 3.x.x images<br/>
        /// 1. call ConnectBootloader() - use internal connectFunction<br/>
        /// or<br/>
        /// 1. call ConnectBootloader() - use bootloader (based on odaccess)<br/>
        /// 2. call Boot2SendReboot()<br/>
        /// 3. wait a second<br/>
        /// 4. ConnectBootloader()<br/>
        /// 5. UploadFirmwareToBootloader()<br/>
        /// 6. Boot2SendContinue()<br/>
        /// 
        /// </summary>
        /// <param name="viaOdAccess">true for bootloader based on odaccess</param>
        /// <returns>true if bootloader is connected</returns>
        bool BootloaderConnect(bool viaOdAccess);

        /// <summary>
        /// Sends COMMAND_FIRMWARE_TRANSFER_START and COMMAND_TRANSFER_FIRMWARE_TO_MEM_DATA to Motorcontroller<br/>
        /// </summary>
        /// <param name="filename">Firmware</param>
        /// <returns>true if execution was successful</returns>
        bool BootloaderUploadFirmware(string filename);

        /// <summary>
        /// Sends command to go back to bootloader<br/>
        /// <br/>
        /// if you wish to get back to bootloader state after a restart, then first call pDsODevice->NmtStopNode(slaveNodeId); followed by pDsODevice->NmtResetNode(slaveNodeId); <br/>
        /// basically the same sequence as in the flashcommander: m_device.NmtStopNode(m_slaveNodeId); m_device.NmtResetNode(m_slaveNodeId);<br/>
        /// we wait with the method SetSlaveNodeId() until the hardware is reset again and the controller is in boot loader<br/>
        /// </summary>
        bool BootloaderSendReboot();

        /// <summary>
        /// Send command to continue booting to Motorcontroller<br/>
        /// 
        /// If you stay in boot mode, then the Motiontool and the bootloader will be not on the device at the same time, and in this case<br/>
        /// <br/>
        /// if you wish to get back to bootloader state after a restart, then first call pDsODevice->NmtStopNode(slaveNodeId); followed by pDsODevice->NmtResetNode(slaveNodeId); <br/>
        /// basically the same sequence as in the flashcommander: <br/>
        /// m_device.NmtStopNode(m_slaveNodeId); m_device.NmtResetNode(m_slaveNodeId);<br/>
        /// we wait with the method SetSlaveNodeId() until the hardware is reset again and the controller is in boot loader<br/>
        /// </summary>
        bool BootloaderSendContinue();

        /// <summary>
        /// Sends IP-Address, Netmask and Gateway to Motorcontroller.<br/>
        /// 
        /// If you stay in boot mode, then the Motiontool and the bootloader will be not on the device at the same time.
        /// (So it is maybe adviced to say store the IP address in OTP or flash for motiontool)
        /// </summary>
        /// <param name="ipAddress">IP-Address</param>
        /// <param name="netmask">Netmask</param>
        /// <param name="gatewayIp">Gateway</param>
        bool BootloaderAssignIpAddress(string ipAddress, string netmask, string gatewayIp);

        /// <summary>
        /// Write serial number to OTP memory<br/>
        /// </summary>
        /// <param name="serial">Serial number</param>
        /// <param name="attempt">Attempts</param>
        /// <returns>Execution result</returns>
        bool BootloaderWriteSerialToOTP(string serial, Int16 attempt);

        /// <summary>
        /// Write product code to OTP memory<br/>
        /// </summary>
        /// <param name="productCode">Product code</param>
        /// <param name="attempt">Attempts</param>
        /// <returns>Execution result</returns>
        bool BootloaderWriteProductCodeToOTP(Int64 productCode, Int16 attempt);

        /// <summary>
        /// Write Hardware ID to OTP memory<br/>
        /// </summary>
        /// <param name="hardwareId">HardwareId</param>
        /// <param name="attempt">Attempts</param>
        /// <returns>Execution result</returns>
        bool BootloaderWriteHardwareIdToOTP(Int64 hardwareId, Int16 attempt);

        /// <summary>
        /// Write Mac Address to OTP memory<br/>
        /// </summary>
        /// <param name="macAddress">MacAddress</param>
        /// <param name="attempt">Attempts</param>
        /// <returns>Execution result</returns>
        bool BootloaderWriteMacToOTP(string macAddress, Int16 attempt);


        //
        // key changer
        //


        /// <summary>
        /// Method for Key changing (<u>Options</u>: None = 0, ReadDevice = 1, Strict = 2, NewSalt = 3)
        /// </summary>
        /// <param name="subCmd">Options</param>
        /// <param name="keyData">key data</param>
        /// <returns>Execution result</returns>
        bool Keychange(Int16 subCmd, Int16[] keyData);


        //
        // OdAccess
        //


        /// <summary>
        /// KeychangerSelectMasterKey
        /// </summary>
        bool KeychangerSelectMasterKey(Int16 masterKeyIndex);

        /// <summary>
        /// OdGetEntryLengthInByte
        /// </summary>
        /// <returns>get length in bytes</returns>
        byte OdGetEntryLengthInByte(Int16 index, Int16 subindex, bool closeHardwareAfterwards);

        /// <summary>
        /// OdRead
        /// </summary>
        Int64 OdRead(Int16 index, Int16 subindex, bool closeHardwareAfterwards);

        /// <summary>
        /// OdWrite
        /// </summary>
        bool OdWrite(Int16 index, Int16 subindex, Int64 value, Int16 lengthInByte, bool closeHardwareAfterwards);
    }
}
