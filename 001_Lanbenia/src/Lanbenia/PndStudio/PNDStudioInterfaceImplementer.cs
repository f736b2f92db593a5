/*
 * Exposes the nano fieldbus API to PND Studio through an interface of strings and signed integers,
 * forwarding each call to one NanoFieldbusAPI instance owned by this object. Bus names arrive as
 * strings and are matched against enum names before a bootloader, firmware or keychanger is
 * created. The other methods pass their arguments through, narrowing signed integers to the
 * unsigned widths the API expects. Whatever state the API keeps between calls is shared by all
 * these methods and is separate for each implementer instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Lanbenia;

namespace Lanbenia.PndStudio
{
    public class PNDStudioInterfaceImplementer : PNDStudioInterface
    {
        /// <summary>
        /// Created with the object and never reassigned, so error text, exception mode and created
        /// modules all refer to this one instance.
        /// </summary>
        private NanoFieldbusAPI nanoApi = new NanoFieldbusAPI();

        public string GetErrorMessage()
        {
            return nanoApi.GetErrorMessage();
        }

        public void EnableExceptions(bool exceptionsEnabled)
        {
            nanoApi.EnableExceptions(exceptionsEnabled);
        }

        public void InterruptExecution()
        {
            nanoApi.InterruptExecution();
        }

        #region Bootloader & Keychanger
        #region Create

        /// <summary>
        /// Matching is exact and case-sensitive against the enum member names, so "canixxat" or a
        /// null name falls through to the exception. A null name shows as an empty name in the
        /// message. BootloaderBus.Dummy is not among the accepted names, so it cannot be selected
        /// through this interface.
        /// </summary>
        public bool CreateBootloader(string bootloaderBus)
        {
            if (bootloaderBus == BootloaderBus.CanIxxat.ToString())
                return nanoApi.CreateBootloader(BootloaderBus.CanIxxat);
            else if (bootloaderBus == BootloaderBus.Ethernet.ToString())
                return nanoApi.CreateBootloader(BootloaderBus.Ethernet);
            else if (bootloaderBus == BootloaderBus.Com2Spi.ToString())
                return nanoApi.CreateBootloader(BootloaderBus.Com2Spi);
            else if (bootloaderBus == BootloaderBus.FileSystem.ToString())
                return nanoApi.CreateBootloader(BootloaderBus.FileSystem);
            else
                throw new LanbeniaException("invalid bus \"" + bootloaderBus + "\"", LanbeniaException.ExceptionCause.Unspecified);
        }

        /// <summary>
        /// Only CanIxxat, Ethernet and FileSystem are accepted. FirmwareBus.Com2Spi and Dummy
        /// cannot be reached from here and get the invalid-bus exception.
        /// </summary>
        public bool CreateFirmware(string firmwareBus)
        {
            if (firmwareBus == FirmwareBus.CanIxxat.ToString())
                return nanoApi.CreateFirmware(FirmwareBus.CanIxxat);
            else if (firmwareBus == FirmwareBus.Ethernet.ToString())
                return nanoApi.CreateFirmware(FirmwareBus.Ethernet);
            else if (firmwareBus == FirmwareBus.FileSystem.ToString())
                return nanoApi.CreateFirmware(FirmwareBus.FileSystem);
            else
                throw new LanbeniaException("invalid bus \"" + firmwareBus + "\"", LanbeniaException.ExceptionCause.Unspecified);
        }

        public bool CreateKeychanger(string bootloaderBus)
        {
            if (bootloaderBus == BootloaderBus.CanIxxat.ToString())
                return nanoApi.CreateKeychanger(BootloaderBus.CanIxxat);
            else if (bootloaderBus == BootloaderBus.Ethernet.ToString())
                return nanoApi.CreateKeychanger(BootloaderBus.Ethernet);
            else if (bootloaderBus == BootloaderBus.Com2Spi.ToString())
                return nanoApi.CreateKeychanger(BootloaderBus.Com2Spi);
            else if (bootloaderBus == BootloaderBus.FileSystem.ToString())
                return nanoApi.CreateKeychanger(BootloaderBus.FileSystem);
            else
                throw new LanbeniaException("invalid bus \"" + bootloaderBus + "\"", LanbeniaException.ExceptionCause.Unspecified);
        }
        #endregion
        #region Config

        public string GetBootloaderConfiguration()
        {
            return nanoApi.GetBootloaderConfiguration();
        }
        public string GetFirmwareConfiguration()
        {
            return nanoApi.GetFirmwareConfiguration();
        }
        public string GetKeychangerConfiguration()
        {
            return nanoApi.GetKeychangerConfiguration();
        }

        public bool SetBootloaderConfiguration(string config)
        {
            return nanoApi.SetBootloaderConfiguration(config);
        }
        public bool SetFirmwareConfiguration(string config)
        {
            return nanoApi.SetFirmwareConfiguration(config);
        }
        public bool SetKeychangerConfiguration(string config)
        {
            return nanoApi.SetKeychangerConfiguration(config);
        }

        #endregion
        #region Bootloader

        public bool BootloaderConnect(bool viaOdAccess)
        {
            return nanoApi.BootloaderConnect(viaOdAccess);
        }

        public bool BootloaderUploadFirmware(string filename)
        {
            return nanoApi.BootloaderUploadFirmware(filename);
        }

        public bool BootloaderSendReboot()
        {
            return nanoApi.BootloaderSendReboot();
        }

        public bool BootloaderSendContinue()
        {
            return nanoApi.BootloaderSendContinue();
        }

        public bool BootloaderAssignIpAddress(string ipAddress, string netmask, string gatewayIp)
        {
            return nanoApi.BootloaderAssignIpAddress(ipAddress, netmask, gatewayIp);
        }

        public bool BootloaderWriteSerialToOTP(string serial, short attempt)
        {
            return nanoApi.BootloaderWriteSerialToOTP(serial, attempt);
        }

        /// <summary>
        /// Convert.ToUInt16 throws OverflowException for values outside 0..65535, such as 70000 or
        /// -1, before the API is called.
        /// </summary>
        public bool BootloaderWriteProductCodeToOTP(long productCode, short attempt)
        {
            return nanoApi.BootloaderWriteProductCodeToOTP(Convert.ToUInt16(productCode), attempt);
        }
        public bool BootloaderWriteHardwareIdToOTP(long hardwareId, short attempt)
        {
            return nanoApi.BootloaderWriteHardwareIdToOTP(Convert.ToUInt16(hardwareId), attempt);
        }

        public bool BootloaderWriteMacToOTP(string macAddress, short attempt)
        {
            return nanoApi.BootloaderWriteMacToOTP(macAddress, attempt);
        }

        #endregion
        #region Keychanger

        /// <summary>
        /// Each short becomes one byte. Convert.ToByte throws OverflowException for any element
        /// outside 0..255, such as 256 or -1, so nothing is sent for that key. An empty array is
        /// forwarded as an empty byte array, and subCmd must be non-negative.
        /// </summary>
        public bool Keychange(short subCmd, short[] keyData)
        {
            List<byte> dataBytes = new List<byte>();
            for (int i = 0; i < keyData.Length; i++)
                dataBytes.Add(Convert.ToByte(keyData[i]));
            return nanoApi.Keychange(Convert.ToUInt16(subCmd), dataBytes.ToArray());
        }

        public bool KeychangerSelectMasterKey(short masterKeyIndex)
        {
            return nanoApi.KeychangerSelectMasterKey(Convert.ToUInt16(masterKeyIndex));
        }

        #endregion
        #endregion
        #region OD Access

        /// <summary>
        /// The signed index is converted to UInt16 with overflow checking, so only 0x0000..0x7FFF
        /// are reachable. For example, 0x6040 (24640) works, 0x8000 does not fit in a short, and
        /// negative values throw. subindex must be 0..255.
        /// </summary>
        public byte OdGetEntryLengthInByte(Int16 index, short subindex, bool closeHardwareAfterwards)
        {
            return nanoApi.OdGetEntryLengthInByte(Convert.ToUInt16(index), Convert.ToByte(subindex), closeHardwareAfterwards);
        }

        /// <summary>
        /// Has the same index and subindex limits as OdGetEntryLengthInByte. The last API argument
        /// is fixed to true and cannot be set by callers.
        /// </summary>
        public Int64 OdRead(short index, short subindex, bool closeHardwareAfterwards)
        {
            return nanoApi.OdRead(Convert.ToUInt16(index), Convert.ToByte(subindex), closeHardwareAfterwards, true);
        }

        /// <summary>
        /// lengthInByte must be 0..255 or Convert.ToByte throws. value passes through unchanged,
        /// and the trailing true is fixed as in OdRead.
        /// </summary>
        public bool OdWrite(short index, short subindex, Int64 value, short lengthInByte, bool closeHardwareAfterwards)
        {
            return nanoApi.OdWrite(Convert.ToUInt16(index), Convert.ToByte(subindex), value, Convert.ToByte(lengthInByte), closeHardwareAfterwards, true);
        }

        #endregion
    }
}
