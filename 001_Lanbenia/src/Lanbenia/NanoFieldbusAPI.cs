/*
 * Wraps a SuperModule's bootloader, firmware and keychanger objects behind one facade whose
 * methods report failure as false, null or 0, or as a thrown LanbeniaException. Most public calls
 * run a guard chain first. The module must exist and be configured, and for device operations the
 * controller must also be in the matching mode. Every failing guard and every caught error goes to
 * ExceptionHandler. That method closes the hardware of all three modules unless an attached hook
 * declines, then passes a LanbeniaException to SetErrorMessage. SetErrorMessage records the
 * message and rethrows it while exceptions are enabled. The usual order is Create*, then
 * Set*Configuration, then BootloaderConnect before bootloader commands, or running firmware before
 * OD and VMM calls.
 */
namespace Lanbenia
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Text;
    using System.Text.RegularExpressions;
    using System.Threading;

    public class NanoFieldbusAPI
    {
        /// <summary>
        /// Set by IsFirmwareFullyConfigured after a live firmware-mode probe succeeds, and cleared
        /// by the bootloader connect methods. While it is true, OD calls skip the probe before each
        /// request.
        /// </summary>
        private bool mIsFirmwareFullyConfigured;
        /// <summary>
        /// Optional hook that ExceptionHandler asks whether to close hardware. When it is null,
        /// hardware is always closed on failure.
        /// </summary>
        private IExceptionHook exceptionHook;
        /// <summary>
        /// Holds the bootloader, firmware and keychanger objects. Each one is null until its Create
        /// method has run, which is what the Is...Created guards test.
        /// </summary>
        private SuperModule mSuperModule;
        /// <summary>
        /// Message of the last recorded failure. Successful calls never reset it, so it only
        /// describes the most recent failure, not the most recent call.
        /// </summary>
        private string mErrorMessage;
        /// <summary>
        /// When true, SetErrorMessage throws after recording the message. When false, failures show
        /// only through return values and GetErrorMessage.
        /// </summary>
        private bool mExceptionsEnabled;

        public NanoFieldbusAPI()
        {
            this.mSuperModule = new SuperModule();
            this.mErrorMessage = "";
            // Exceptions start enabled, so until EnableExceptions(false) is called every guard or
            // device failure throws LanbeniaException instead of returning.
            this.mExceptionsEnabled = true;
            new LoggerHolder().ClearLogger();
            new UserInterfaceHolder().ClearUserInterface();
        }

        /// <summary>
        /// Requires the controller to already be in bootloader mode. The three address strings go
        /// to the bootloader unchanged, and its connection is closed after success.
        /// </summary>
        public bool BootloaderAssignIpAddress(string ipAddress, string netmask, string gatewayIp)
        {
            // Order matters: IsBootloaderConfigured dereferences mBootloader, so it may only run
            // after IsBootloaderCreated has passed. Each guard either returns true or reports
            // through ExceptionHandler, which throws when exceptions are enabled.
            if ((!this.IsBootloaderCreated() || !this.IsBootloaderConfigured()) || !this.IsInBootloaderMode())
            {
                return false;
            }
            this.mSuperModule.Log("trying to assing ip address...", Logger.APPLICATION);
            try
            {
                this.mSuperModule.mBootloader.AssignIpAddress(ipAddress, netmask, gatewayIp);
                // The connection is closed after each successful command rather than kept open
                // between calls.
                this.mSuperModule.mBootloader.mHardware.Close();
            }
            catch (Exception exception)
            {
                return this.ExceptionHandler(exception);
            }
            return true;
        }

        public bool BootloaderCheckIfInBootloaderMode()
        {
            // Needs only an existing, configured bootloader. It does not require bootloader mode,
            // since that mode is what it probes.
            if (!this.IsBootloaderCreated() || !this.IsBootloaderConfigured())
            {
                return false;
            }
            this.mSuperModule.Log("trying to check if controller is in bootloader mode...", Logger.APPLICATION);
            try
            {
                this.mSuperModule.mBootloader.CheckIfInBootloaderMode();
                this.mSuperModule.mBootloader.mHardware.Close();
            }
            catch (Exception exception)
            {
                return this.ExceptionHandler(exception);
            }
            return true;
        }

        /// <summary>
        /// Brings the controller into bootloader mode, either directly with the magic connect or,
        /// with viaOdAccess, by asking the running firmware to restart into the bootloader. It then
        /// polls until the bootloader answers, and returns true once it does.
        /// </summary>
        public bool BootloaderConnect(bool viaOdAccess)
        {
            if (!this.IsBootloaderCreated() || !this.IsBootloaderConfigured())
            {
                return false;
            }
            // The OD route also needs a configured firmware, because the restart request is sent
            // through the firmware's OD access.
            if (viaOdAccess && (!this.IsFirmwareCreated() || !this.IsFirmwareConfigured()))
            {
                return false;
            }
            // Cleared before anything is sent. Once the controller leaves firmware mode, the next
            // OD call then probes firmware mode again instead of trusting the cached result.
            this.mIsFirmwareFullyConfigured = false;
            this.mSuperModule.Log("trying to connect to bootloader...", Logger.APPLICATION);
            try
            {
                if (viaOdAccess)
                {
                    // Skips the firmware restart when the controller already answers as a
                    // bootloader. The bootloader connection is closed before the firmware's OD
                    // access is used, and the OD connection is closed before the bootloader is
                    // addressed again.
                    if (!this.mSuperModule.mBootloader.CheckIfInBootloaderMode())
                    {
                        this.mSuperModule.mBootloader.mHardware.Close();
                        this.mSuperModule.mFirmware.SetToBootloaderModeViaOdAccess();
                        this.mSuperModule.mFirmware.mOdAccess.mHardware.Close();
                    }
                    this.mSuperModule.mBootloader.SendMagicCommando();
                }
                else
                {
                    this.mSuperModule.mBootloader.ConnectWithMagic();
                }
                // Polls every 50 ms for at most 10000 ms, about 200 attempts. A probe that throws
                // counts as not yet in bootloader mode and polling continues.
                int timeoutMs = 10000;
                int pollIntervalMs = 50;
                DateTime start = DateTime.Now;
                bool isInBootloaderMode = false;
                while (!isInBootloaderMode && (DateTime.Now.Subtract(start).TotalMilliseconds < timeoutMs))
                {
                    try
                    {
                        isInBootloaderMode = this.mSuperModule.mBootloader.CheckIfInBootloaderMode();
                    }
                    catch (Exception)
                    {
                    }
                    if (!isInBootloaderMode)
                    {
                        Thread.Sleep(pollIntervalMs);
                    }
                }
                // Checks once more outside the swallowing try. After a timeout, a false answer or
                // a probe exception then reaches the outer catch and ExceptionHandler.
                if (!this.mSuperModule.mBootloader.CheckIfInBootloaderMode())
                {
                    throw new LanbeniaException("could not set controller to bootloader mode", LanbeniaException.ExceptionCause.Unspecified);
                }
                this.mSuperModule.mBootloader.mHardware.Close();
            }
            catch (Exception exception)
            {
                return this.ExceptionHandler(exception);
            }
            return true;
        }

        /// <summary>
        /// Tries the magic connect first and restarts through firmware OD only when
        /// allowSwitchFromFirmware is true. A BootloaderFilesystem bootloader uses ConnectWithMagic
        /// and all others SendMagicCommando. Errors from this first attempt are ignored; the mode
        /// check that follows decides the outcome.
        /// </summary>
        public bool BootloaderConnectExperimental(bool allowSwitchFromFirmware = false)
        {
            if (!this.IsBootloaderCreated() || !this.IsBootloaderConfigured())
            {
                return false;
            }
            try
            {
                try
                {
                    if (this.mSuperModule.mBootloader is BootloaderFilesystem)
                    {
                        this.mSuperModule.mBootloader.ConnectWithMagic();
                    }
                    else
                    {
                        this.mSuperModule.mBootloader.SendMagicCommando();
                    }
                }
                catch (Exception)
                {
                }
                if (!this.mSuperModule.mBootloader.CheckIfInBootloaderMode())
                {
                    // Without permission to switch from firmware, this closes the connection and
                    // returns false without recording an error message.
                    if (!allowSwitchFromFirmware)
                    {
                        this.mSuperModule.mBootloader.mHardware.Close();
                        return false;
                    }
                    // Checked only on the restart path, so a controller that is already in
                    // bootloader mode needs no firmware configuration.
                    if (!this.IsFirmwareCreated() || !this.IsFirmwareConfigured())
                    {
                        throw new LanbeniaException("you need to configure the firmware", LanbeniaException.ExceptionCause.Unspecified);
                    }
                    this.mSuperModule.Log("restarting the controller in bootloader mode via OD...", Logger.APPLICATION);
                    this.mSuperModule.mBootloader.mHardware.Close();
                    this.mSuperModule.mFirmware.SetToBootloaderModeViaOdAccess();
                    this.mSuperModule.mFirmware.mOdAccess.mHardware.Close();
                    this.mSuperModule.mBootloader.SendMagicCommando();
                    // Waits a fixed 2000 ms after the magic command, with no polling, before the
                    // single mode check below.
                    Thread.Sleep(2000);
                }
                // Reached only when the early false return was not taken, so that return leaves a
                // confirmed firmware state cached.
                this.mIsFirmwareFullyConfigured = false;
                this.mSuperModule.Log("trying to connect to bootloader...", Logger.APPLICATION);
                if (!this.mSuperModule.mBootloader.CheckIfInBootloaderMode())
                {
                    throw new LanbeniaException("could not set controller to bootloader mode", LanbeniaException.ExceptionCause.Unspecified);
                }
                this.mSuperModule.mBootloader.mHardware.Close();
            }
            catch (Exception exception)
            {
                return this.ExceptionHandler(exception);
            }
            return true;
        }

        /// <summary>
        /// Returns the raw version block that the BootloaderGet* parsers below slice up: bytes 0-3,
        /// 4-7 and 8-11 as big-endian numbers, then a zero-terminated build string from byte 12.
        /// The return of null is reached only when exceptions are disabled.
        /// </summary>
        public List<byte> BootloaderGetVersionsData()
        {
            if ((!this.IsBootloaderCreated() || !this.IsBootloaderConfigured()) || !this.IsInBootloaderMode())
            {
                return null;
            }
            this.mSuperModule.Log("trying to get version from bootloader...", Logger.APPLICATION);
            try
            {
                List<byte> versionsData = this.mSuperModule.mBootloader.GetVersion();
                this.mSuperModule.mBootloader.mHardware.Close();
                return versionsData;
            }
            catch (Exception exception)
            {
                this.ExceptionHandler(exception);
                return null;
            }
        }

        /// <summary>
        /// Fetch the block once and pass the same list to all four parsers to avoid one bootloader
        /// round trip per field. Without data the parser returns 0, the same value a real product
        /// code of 0 gives, and prints a notice to standard error.
        /// </summary>
        public uint BootloaderGetProductCode(List<byte> bytes = null)
        {
            if (bytes == null)
            {
                bytes = this.BootloaderGetVersionsData();
            }
            if (bytes == null)
            {
                Console.Error.WriteLine("Unable to retrieve information from the bootloader");
                return 0;
            }
            uint productCode = 0;
            for (int i = 0; i < 4; i++)
            {
                // Big-endian accumulation: bytes 00 00 01 02 give ((0*256+0)*256+1)*256+2 = 258. A
                // list shorter than 4 bytes makes the indexer throw ArgumentOutOfRangeException,
                // which nothing here catches.
                productCode = (productCode * 256) + bytes[i];
            }
            return productCode;
        }

        public uint BootloaderGetHardwareVersion(List<byte> bytes = null)
        {
            if (bytes == null)
            {
                bytes = this.BootloaderGetVersionsData();
            }
            if (bytes == null)
            {
                Console.Error.WriteLine("Unable to retrieve information from the bootloader");
                return 0;
            }
            uint hardwareVersion = 0;
            // Same big-endian accumulation over bytes 4 to 7, so the list must hold at least 8
            // bytes.
            for (int i = 4; i < 8; i++)
            {
                hardwareVersion = (hardwareVersion * 256) + bytes[i];
            }
            return hardwareVersion;
        }

        public uint BootloaderGetVersion(List<byte> bytes = null)
        {
            if (bytes == null)
            {
                bytes = this.BootloaderGetVersionsData();
            }
            if (bytes == null)
            {
                Console.Error.WriteLine("Unable to retrieve information from the bootloader");
                return 0;
            }
            uint version = 0;
            // Bytes 8 to 11: for example 00 01 02 03 gives 0x00010203 = 66051. The list needs at
            // least 12 bytes.
            for (int i = 8; i < 12; i++)
            {
                version = (version * 256) + bytes[i];
            }
            return version;
        }

        public string BootloaderGetBuild(List<byte> bytes = null)
        {
            if (bytes == null)
            {
                bytes = this.BootloaderGetVersionsData();
            }
            if (bytes == null)
            {
                Console.Error.WriteLine("Unable to retrieve information from the bootloader");
                return null;
            }
            string build = "";
            // Stops at the first zero byte or at the end of the list. A list of 12 or fewer bytes,
            // or a zero at index 12, gives an empty string, not null. Each byte becomes the char
            // with the same code, so 0x41 becomes 'A'.
            for (int i = 12; (i < bytes.Count) && (bytes[i] != 0); i++)
            {
                build = build + Convert.ToChar(bytes[i]).ToString();
            }
            return build;
        }

        public bool BootloaderSendContinue()
        {
            if ((!this.IsBootloaderCreated() || !this.IsBootloaderConfigured()) || !this.IsInBootloaderMode())
            {
                return false;
            }
            this.mSuperModule.Log("trying to send continue command to bootloader...", Logger.APPLICATION);
            try
            {
                // Like the other bootloader commands, this runs only after a live bootloader-mode
                // probe and closes the connection afterwards.
                this.mSuperModule.mBootloader.SendContinue();
                this.mSuperModule.mBootloader.mHardware.Close();
            }
            catch (Exception exception)
            {
                return this.ExceptionHandler(exception);
            }
            return true;
        }

        public bool BootloaderSendReboot()
        {
            if ((!this.IsBootloaderCreated() || !this.IsBootloaderConfigured()) || !this.IsInBootloaderMode())
            {
                return false;
            }
            this.mSuperModule.Log("trying to send reboot command to bootloader...", Logger.APPLICATION);
            try
            {
                this.mSuperModule.mBootloader.SendReboot();
                this.mSuperModule.mBootloader.mHardware.Close();
            }
            catch (Exception exception)
            {
                return this.ExceptionHandler(exception);
            }
            return true;
        }

        public bool BootloaderUploadFirmware(string filename)
        {
            // Chooses by case-sensitive suffix: .fw and .bin go to UploadFw, .img goes to
            // UploadImg, and a name such as APP.FW is rejected. This happens before any guard, so
            // a bad name never touches the hardware.
            if (filename.EndsWith(".fw") || filename.EndsWith(".bin"))
            {
                return this.BootloaderUploadFirmwareFile(filename);
            }
            if (filename.EndsWith(".img"))
            {
                return this.BootloaderUploadFirmwareImage(filename);
            }
            // Recorded through SetErrorMessage directly, so no hardware is closed on this path.
            this.SetErrorMessage(new LanbeniaException("Invalid file type. Valid file types are: .fw, .img, .bin", LanbeniaException.ExceptionCause.Unspecified));
            return false;
        }

        public bool BootloaderUploadFirmwareFile(string file)
        {
            if ((!this.IsBootloaderCreated() || !this.IsBootloaderConfigured()) || !this.IsInBootloaderMode())
            {
                return false;
            }
            this.mSuperModule.Log("trying to upload firmware...", Logger.APPLICATION);
            try
            {
                this.mSuperModule.mBootloader.UploadFw(file);
                this.mSuperModule.mBootloader.mHardware.Close();
            }
            catch (Exception exception)
            {
                return this.ExceptionHandler(exception);
            }
            return true;
        }

        public bool BootloaderUploadFirmwareImage(string file)
        {
            if ((!this.IsBootloaderCreated() || !this.IsBootloaderConfigured()) || !this.IsInBootloaderMode())
            {
                return false;
            }
            this.mSuperModule.Log("trying to upload firmware image...", Logger.APPLICATION);
            try
            {
                this.mSuperModule.mBootloader.UploadImg(file);
                this.mSuperModule.mBootloader.mHardware.Close();
            }
            catch (Exception exception)
            {
                return this.ExceptionHandler(exception);
            }
            return true;
        }

        public bool BootloaderWriteHardwareIdToOTP(byte[] data, int attempt = 1)
        {
            if ((!this.IsBootloaderCreated() || !this.IsBootloaderConfigured()) || !this.IsInBootloaderMode())
            {
                return false;
            }
            // The attempt number picks one of three OTP offsets: 1 gives 0x4c, 2 gives 0x54 and 3
            // gives 0x5c. Any other number is rejected after the mode probe, without closing
            // hardware.
            switch (attempt)
            {
                case 1:
                    return this.BootloaderWriteToOTP(data, 0x4c);

                case 2:
                    return this.BootloaderWriteToOTP(data, 0x54);

                case 3:
                    return this.BootloaderWriteToOTP(data, 0x5c);
            }
            this.SetErrorMessage(new LanbeniaException("invalid attempt number, must be 1, 2 or 3", LanbeniaException.ExceptionCause.Unspecified));
            return false;
        }

        public bool BootloaderWriteHardwareIdToOTP(uint hardwareId, int attempt = 1)
        {
            if ((!this.IsBootloaderCreated() || !this.IsBootloaderConfigured()) || !this.IsInBootloaderMode())
            {
                return false;
            }
            // Splits the ID into big-endian bytes: 0x12345678 becomes 12 34 56 78. The delegated
            // overload runs the guard chain again, including another mode probe.
            byte[] data = new byte[] { Convert.ToByte((hardwareId >> 24) & 0xff), Convert.ToByte((hardwareId >> 16) & 0xff), Convert.ToByte((hardwareId >> 8) & 0xff), Convert.ToByte(hardwareId & 0xff) };
            return this.BootloaderWriteHardwareIdToOTP(data, attempt);
        }

        public bool BootloaderWriteMacToOTP(byte[] data, int attempt = 1)
        {
            if ((!this.IsBootloaderCreated() || !this.IsBootloaderConfigured()) || !this.IsInBootloaderMode())
            {
                return false;
            }
            // Thrown directly rather than through SetErrorMessage, so it escapes even with
            // exceptions disabled and is not stored for GetErrorMessage.
            if (data.Length != 6)
            {
                throw new FormatException("The MAC address bytes are not 6 bytes long, but " + data.Length + " , array=" + data);
            }
            // Builds an 8-byte slot by putting 0xff after each three-byte half: MAC 00 11 22 33 44
            // 55 is written as 00 11 22 FF 33 44 55 FF.
            byte[] paddedMac = new byte[data.Length + 2];
            Array.Copy(data, 0, paddedMac, 0, 3);
            paddedMac[3] = 0xff;
            Array.Copy(data, 3, paddedMac, 4, 3);
            paddedMac[7] = 0xff;
            // MAC slots sit at offsets 0, 8 and 0x60 for attempts 1 to 3.
            switch (attempt)
            {
                case 1:
                    return this.BootloaderWriteToOTP(paddedMac, 0);

                case 2:
                    return this.BootloaderWriteToOTP(paddedMac, 8);

                case 3:
                    return this.BootloaderWriteToOTP(paddedMac, 0x60);
            }
            this.SetErrorMessage(new LanbeniaException("invalid attempt number, must be 1, 2 or 3", LanbeniaException.ExceptionCause.Unspecified));
            return false;
        }

        public bool BootloaderWriteMacToOTP(string macAddress, int attempt = 1)
        {
            if ((!this.IsBootloaderCreated() || !this.IsBootloaderConfigured()) || !this.IsInBootloaderMode())
            {
                return false;
            }
            // Requires exactly twelve hex digits with no separators, so 00:11:22:33:44:55 throws
            // FormatException, again outside SetErrorMessage.
            string pattern = "^[0-9a-fA-F]{12}$";
            if (!Regex.IsMatch(macAddress, pattern))
            {
                throw new FormatException("Invalid format for MAC address: " + macAddress + " (it doesn't match " + pattern + ")");
            }
            long.Parse(macAddress, NumberStyles.HexNumber, CultureInfo.CurrentCulture.NumberFormat);
            // The bytes from Helper.StringToByteArray go through the byte overload, so its
            // six-byte check applies to them too.
            byte[] data = Helper.StringToByteArray(macAddress);
            return this.BootloaderWriteMacToOTP(data, attempt);
        }

        public bool BootloaderWriteProductCodeToOTP(byte[] data, int attempt = 1)
        {
            if ((!this.IsBootloaderCreated() || !this.IsBootloaderConfigured()) || !this.IsInBootloaderMode())
            {
                return false;
            }
            // Product code slots: 0x48, 0x50 and 0x58, each 4 bytes.
            switch (attempt)
            {
                case 1:
                    return this.BootloaderWriteToOTP(data, 0x48);

                case 2:
                    return this.BootloaderWriteToOTP(data, 0x50);

                case 3:
                    return this.BootloaderWriteToOTP(data, 0x58);
            }
            this.SetErrorMessage(new LanbeniaException("invalid attempt number, must be 1, 2 or 3", LanbeniaException.ExceptionCause.Unspecified));
            return false;
        }

        public bool BootloaderWriteProductCodeToOTP(uint productCode, int attempt = 1)
        {
            if ((!this.IsBootloaderCreated() || !this.IsBootloaderConfigured()) || !this.IsInBootloaderMode())
            {
                return false;
            }
            // Same big-endian split as for the hardware ID: 0x00ABCDEF becomes 00 AB CD EF.
            byte[] data = new byte[] { Convert.ToByte((productCode >> 24) & 0xff), Convert.ToByte((productCode >> 16) & 0xff), Convert.ToByte((productCode >> 8) & 0xff), Convert.ToByte(productCode & 0xff) };
            return this.BootloaderWriteProductCodeToOTP(data, attempt);
        }

        public bool BootloaderWriteSerialToOTP(byte[] data, int attempt = 1)
        {
            if ((!this.IsBootloaderCreated() || !this.IsBootloaderConfigured()) || !this.IsInBootloaderMode())
            {
                return false;
            }
            // Serial slots are 28 bytes wide and are filled first with ASCII spaces (0x20).
            byte[] serialField = new byte[28];
            for (int i = 0; i < serialField.Length; i++)
            {
                serialField[i] = 0x20;
            }
            // An over-long serial goes through ExceptionHandler, which also closes all hardware.
            if (data.Length > serialField.Length)
            {
                return this.ExceptionHandler(new LanbeniaException("serial is longer than 28 bytes", LanbeniaException.ExceptionCause.Unspecified));
            }
            // Right-aligns the data. For example, AB12 fills bytes 24 to 27 after 24 spaces, and
            // empty input writes 28 spaces.
            for (int j = 0; j < data.Length; j++)
            {
                serialField[(serialField.Length - data.Length) + j] = data[j];
            }
            // Serial slots sit at offsets 0x10, 0x2c and 0x68 for attempts 1 to 3.
            switch (attempt)
            {
                case 1:
                    return this.BootloaderWriteToOTP(serialField, 0x10);

                case 2:
                    return this.BootloaderWriteToOTP(serialField, 0x2c);

                case 3:
                    return this.BootloaderWriteToOTP(serialField, 0x68);
            }
            this.SetErrorMessage(new LanbeniaException("invalid attempt number, must be 1, 2 or 3", LanbeniaException.ExceptionCause.Unspecified));
            return false;
        }

        public bool BootloaderWriteSerialToOTP(string serial, int attempt = 1)
        {
            if ((!this.IsBootloaderCreated() || !this.IsBootloaderConfigured()) || !this.IsInBootloaderMode())
            {
                return false;
            }
            // Encoding.ASCII turns each non-ASCII character into '?', so the byte count always
            // equals the string length.
            byte[] data = Encoding.ASCII.GetBytes(serial);
            return this.BootloaderWriteSerialToOTP(data, attempt);
        }

        /// <summary>
        /// Shared writer behind all the OTP helpers. It copies data into a List&lt;byte&gt; for the
        /// bootloader, passes the offset as given, and closes the bootloader connection after
        /// success.
        /// </summary>
        public bool BootloaderWriteToOTP(byte[] data, ushort otpOffset)
        {
            if ((!this.IsBootloaderCreated() || !this.IsBootloaderConfigured()) || !this.IsInBootloaderMode())
            {
                return false;
            }
            this.mSuperModule.Log("trying to write to otp...", Logger.APPLICATION);
            try
            {
                this.mSuperModule.mBootloader.WriteToOTP(new List<byte>(data), otpOffset);
                this.mSuperModule.mBootloader.mHardware.Close();
            }
            catch (Exception exception)
            {
                return this.ExceptionHandler(exception);
            }
            return true;
        }

        /// <summary>
        /// Each close has its own empty catch, so a module that was never created, or a close that
        /// throws, does not stop the remaining closes.
        /// </summary>
        public void CloseAllHardware()
        {
            try
            {
                this.mSuperModule.mBootloader.mHardware.Close();
            }
            catch (Exception)
            {
            }
            try
            {
                this.mSuperModule.mKeychanger.mHardware.Close();
            }
            catch (Exception)
            {
            }
            try
            {
                this.mSuperModule.mFirmware.mOdAccess.mHardware.Close();
            }
            catch (Exception)
            {
            }
        }

        public bool CreateBootloader(BootloaderBus bootloaderBus)
        {
            try
            {
                // Guarded calls still require the configured check to pass afterwards, not just
                // creation.
                this.mSuperModule.CreateBootloader(bootloaderBus);
            }
            catch (Exception exception)
            {
                return this.ExceptionHandler(exception);
            }
            return true;
        }

        public bool CreateFirmware(FirmwareBus firmwareBus)
        {
            try
            {
                this.mSuperModule.CreateFirmware(firmwareBus);
            }
            catch (Exception exception)
            {
                return this.ExceptionHandler(exception);
            }
            return true;
        }

        public bool CreateKeychanger(BootloaderBus bootloaderBus)
        {
            try
            {
                // The keychanger is created from a BootloaderBus, the same bus type the bootloader
                // uses.
                this.mSuperModule.CreateKeychanger(bootloaderBus);
            }
            catch (Exception exception)
            {
                return this.ExceptionHandler(exception);
            }
            return true;
        }

        /// <summary>
        /// Affects only failures routed through SetErrorMessage. The FormatException and indexer
        /// errors thrown elsewhere in this class are not affected.
        /// </summary>
        public void EnableExceptions(bool exceptionsEnabled)
        {
            this.mExceptionsEnabled = exceptionsEnabled;
        }

        /// <summary>
        /// Central failure path for guards and catch blocks. With no hook, or a hook whose
        /// CloseHardware returns true, it closes the bootloader, keychanger and firmware OD
        /// hardware, each in its own try so a null module does not block the rest. It returns
        /// false, which lets guards write check || ExceptionHandler(...). With exceptions enabled,
        /// SetErrorMessage throws before that return.
        /// </summary>
        private bool ExceptionHandler(Exception exception)
        {
            if ((this.exceptionHook == null) || this.exceptionHook.CloseHardware(exception))
            {
                try
                {
                    this.mSuperModule.mBootloader.mHardware.Close();
                }
                catch (Exception)
                {
                }
                try
                {
                    this.mSuperModule.mKeychanger.mHardware.Close();
                }
                catch (Exception)
                {
                }
                try
                {
                    this.mSuperModule.mFirmware.mOdAccess.mHardware.Close();
                }
                catch (Exception)
                {
                }
            }
            // Non-library exceptions are converted first, so that GetErrorMessage and callers only
            // ever see LanbeniaException.
            if (exception is LanbeniaException)
            {
                this.SetErrorMessage((LanbeniaException) exception);
            }
            else
            {
                this.SetErrorMessage(LanbeniaException.ConvertToLanbeniaException(exception));
            }
            return false;
        }

        public void AttachLogger(Logger logger)
        {
            // Forwarded to SuperModule; no bootloader, firmware or keychanger needs to exist
            // first.
            this.mSuperModule.AttachLogger(logger);
        }

        public void UpdateLoggerFilter(ushort filter)
        {
            this.mSuperModule.UpdateLoggerFilter(filter);
        }

        public void AttachUserInterface(UserInterface userInterface)
        {
            this.mSuperModule.AttachUserInterface(userInterface);
        }

        public void InterruptExecution()
        {
            this.mSuperModule.InterruptThread(true);
        }

        /// <summary>
        /// Only LanbeniaException is caught here, so any other exception propagates to the caller
        /// even when exceptions are disabled. Hardware is not closed on this path.
        /// </summary>
        public bool ChangeBootloaderParameter(string parameterNameEnding, string newValue)
        {
            if ((!this.IsBootloaderCreated() || !this.IsBootloaderConfigured()))
            {
                return false;
            }
            try
            {
                this.mSuperModule.mBootloader.ChangeConfigurationParameter(parameterNameEnding, newValue, "");
            }
            catch (LanbeniaException exception)
            {
                this.SetErrorMessage(exception);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Follows the same catch rule as ChangeBootloaderParameter, but first requires a created
        /// and configured firmware.
        /// </summary>
        public bool ChangeFirmwareParameter(string parameterNameEnding, string newValue)
        {
            if ((!this.IsFirmwareCreated() || !this.IsFirmwareConfigured()))
            {
                return false;
            }
            try
            {
                this.mSuperModule.mFirmware.ChangeConfigurationParameter(parameterNameEnding, newValue, "");
            }
            catch (LanbeniaException exception)
            {
                this.SetErrorMessage(exception);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Same catch rule again, guarded by the keychanger checks.
        /// </summary>
        public bool ChangeKeychangerParameter(string parameterNameEnding, string newValue)
        {
            if ((!this.IsKeychangerCreated() || !this.IsKeychangerConfigured()))
            {
                return false;
            }
            try
            {
                this.mSuperModule.mKeychanger.ChangeConfigurationParameter(parameterNameEnding, newValue, "");
            }
            catch (LanbeniaException exception)
            {
                this.SetErrorMessage(exception);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Needs only an existing module, not a configured one, so it also works before any
        /// configuration has been set.
        /// </summary>
        public string GetBootloaderConfiguration()
        {
            if (!this.IsBootloaderCreated())
            {
                return null;
            }
            try
            {
                return this.mSuperModule.mBootloader.GetModuleConfiguration("").ToParameterString();
            }
            catch (Exception exception)
            {
                this.ExceptionHandler(exception);
                return null;
            }
        }

        public string GetBootloaderModuleNames()
        {
            if (!this.IsBootloaderCreated())
            {
                return null;
            }
            // There is no try block here, so an exception from GetModuleNames reaches the caller
            // unrecorded and no hardware is closed.
            return this.mSuperModule.mBootloader.GetModuleNames("");
        }

        /// <summary>
        /// Requires a live firmware-mode probe. Unlike VmmErase and VmmUpload, it closes no
        /// hardware after success.
        /// </summary>
        public string GetDeviceName()
        {
            if ((!this.IsFirmwareCreated() || !this.IsFirmwareConfigured()) || !this.IsInFirmwareMode(true))
            {
                return null;
            }
            this.mSuperModule.Log("trying to get device name", Logger.APPLICATION);
            try
            {
                return this.mSuperModule.mFirmware.GetDeviceName();
            }
            catch (Exception exception)
            {
                this.ExceptionHandler(exception);
                return null;
            }
        }

        public string GetErrorMessage()
        {
            // Returns the empty string until the first failure, then the latest failure message.
            return this.mErrorMessage;
        }

        public string GetFirmwareConfiguration()
        {
            if (!this.IsFirmwareCreated())
            {
                return null;
            }
            try
            {
                return this.mSuperModule.mFirmware.GetModuleConfiguration("").ToParameterString();
            }
            catch (Exception exception)
            {
                this.ExceptionHandler(exception);
                return null;
            }
        }

        public string GetFirmwareModuleNames()
        {
            if (!this.IsFirmwareCreated())
            {
                return null;
            }
            return this.mSuperModule.mFirmware.GetModuleNames("");
        }

        /// <summary>
        /// Same guard and error pattern as GetDeviceName.
        /// </summary>
        public string GetFirmwareVersion()
        {
            if ((!this.IsFirmwareCreated() || !this.IsFirmwareConfigured()) || !this.IsInFirmwareMode(true))
            {
                return null;
            }
            this.mSuperModule.Log("trying to get firmware version", Logger.APPLICATION);
            try
            {
                return this.mSuperModule.mFirmware.GetFirmwareVersion();
            }
            catch (Exception exception)
            {
                this.ExceptionHandler(exception);
                return null;
            }
        }

        /// <summary>
        /// Same guard and error pattern as GetDeviceName.
        /// </summary>
        public string GetHardwareVersion()
        {
            if ((!this.IsFirmwareCreated() || !this.IsFirmwareConfigured()) || !this.IsInFirmwareMode(true))
            {
                return null;
            }
            this.mSuperModule.Log("trying to get hardware version", Logger.APPLICATION);
            try
            {
                return this.mSuperModule.mFirmware.GetHardwareVersion();
            }
            catch (Exception exception)
            {
                this.ExceptionHandler(exception);
                return null;
            }
        }

        public string GetKeychangerConfiguration()
        {
            if (!this.IsKeychangerCreated())
            {
                return null;
            }
            try
            {
                // Like the other configuration getters, this needs only an existing keychanger.
                return this.mSuperModule.mKeychanger.GetModuleConfiguration("").ToParameterString();
            }
            catch (Exception exception)
            {
                this.ExceptionHandler(exception);
                return null;
            }
        }

        public string GetKeychangerModuleNames()
        {
            if (!this.IsKeychangerCreated())
            {
                return null;
            }
            // No try block here either, so errors propagate unrecorded.
            return this.mSuperModule.mKeychanger.GetModuleNames("");
        }

        public string GetSerialNumber()
        {
            if ((!this.IsFirmwareCreated() || !this.IsFirmwareConfigured()) || !this.IsInFirmwareMode(true))
            {
                return null;
            }
            this.mSuperModule.Log("trying to get serial number", Logger.APPLICATION);
            try
            {
                string input = this.mSuperModule.mFirmware.GetSerialNumber();
                // Strips leading and trailing whitespace: '   AB12 ' becomes 'AB12', while inner
                // spaces stay.
                input = new Regex("^\\s+").Replace(input, "");
                return new Regex("\\s+$").Replace(input, "");
            }
            catch (Exception exception)
            {
                this.ExceptionHandler(exception);
                return null;
            }
        }

        public string GetVersion(bool getRevisionNumber = false)
        {
            return (System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.Major.ToString() + "." + System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.Minor.ToString() + "." + System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.Build.ToString() + (getRevisionNumber ? ("." + System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.Revision.ToString()) : ""));
        }

        private bool IsBootloaderConfigured()
        {
            // Callers must have passed IsBootloaderCreated first, since this line dereferences
            // mBootloader.
            return (this.mSuperModule.mBootloader.HasModuleBeenConfigured() || this.ExceptionHandler(new LanbeniaException("bootloader has not been configured yet", LanbeniaException.ExceptionCause.Unspecified)));
        }

        private bool IsBootloaderCreated()
        {
            // The result is true, or false after a recorded failure, or a throw when exceptions
            // are enabled.
            return ((this.mSuperModule.mBootloader != null) || this.ExceptionHandler(new LanbeniaException("bootloader has not been created yet", LanbeniaException.ExceptionCause.Unspecified)));
        }

        /// <summary>
        /// Caches success. Once firmware mode has been confirmed, later OD calls skip the
        /// controller check until BootloaderConnect clears the flag. Passing false skips the live
        /// check but still requires the firmware to be created and configured; that success is not
        /// cached.
        /// </summary>
        public bool IsFirmwareFullyConfigured(bool checkIfControllerIsInFirmwareMode = true)
        {
            if (this.mIsFirmwareFullyConfigured)
            {
                return true;
            }
            if (!this.IsInFirmwareMode(checkIfControllerIsInFirmwareMode))
            {
                return false;
            }
            this.mIsFirmwareFullyConfigured = checkIfControllerIsInFirmwareMode;
            return true;
        }

        /// <summary>
        /// Repeats the created and configured checks so it can be used on its own. A false answer
        /// and a probe exception both become failures through ExceptionHandler, which closes
        /// hardware.
        /// </summary>
        private bool IsInBootloaderMode()
        {
            if (!this.IsBootloaderCreated() || !this.IsBootloaderConfigured())
            {
                return false;
            }
            try
            {
                if (!this.mSuperModule.mBootloader.CheckIfInBootloaderMode())
                {
                    return this.ExceptionHandler(new LanbeniaException("controller has not been set to bootloader mode. please connect to bootloader first.", LanbeniaException.ExceptionCause.Unspecified));
                }
            }
            catch (Exception exception)
            {
                return this.ExceptionHandler(exception);
            }
            return true;
        }

        private bool IsInFirmwareMode(bool checkIfControllerIsInFirmwareMode = true)
        {
            if (!this.IsFirmwareCreated() || !this.IsFirmwareConfigured())
            {
                return false;
            }
            // When false is passed, only existence and configuration are checked and the
            // controller is not contacted.
            if (checkIfControllerIsInFirmwareMode)
            {
                try
                {
                    if (!this.mSuperModule.mFirmware.CheckIfInFirmwareMode())
                    {
                        return this.ExceptionHandler(new LanbeniaException("firmware is not running. please start firmware first.", LanbeniaException.ExceptionCause.Unspecified));
                    }
                }
                catch (Exception exception)
                {
                    // Any probe exception is replaced by a new LanbeniaException that keeps only
                    // its message, so the original exception type is not passed on.
                    return this.ExceptionHandler(new LanbeniaException("Can not connect to firmware (" + exception.Message + ")", LanbeniaException.ExceptionCause.Unspecified));
                }
            }
            return true;
        }

        private bool IsFirmwareConfigured()
        {
            // Must follow IsFirmwareCreated, since it dereferences mFirmware.
            return (this.mSuperModule.mFirmware.HasModuleBeenConfigured() || this.ExceptionHandler(new LanbeniaException("firmware has not been configured yet", LanbeniaException.ExceptionCause.Unspecified)));
        }

        private bool IsFirmwareCreated()
        {
            return ((this.mSuperModule.mFirmware != null) || this.ExceptionHandler(new LanbeniaException("firmware has not been created yet", LanbeniaException.ExceptionCause.Unspecified)));
        }

        private bool IsKeychangerConfigured()
        {
            // Must follow IsKeychangerCreated, since it dereferences mKeychanger.
            return (this.mSuperModule.mKeychanger.HasModuleBeenConfigured() || this.ExceptionHandler(new LanbeniaException("keychanger has not been configured yet", LanbeniaException.ExceptionCause.Unspecified)));
        }

        private bool IsKeychangerCreated()
        {
            return ((this.mSuperModule.mKeychanger != null) || this.ExceptionHandler(new LanbeniaException("keychanger has not been created yet", LanbeniaException.ExceptionCause.Unspecified)));
        }

        /// <summary>
        /// Needs both a bootloader in bootloader mode and a configured keychanger. keyData is
        /// copied into a List&lt;byte&gt;, and after success the keychanger connection is closed
        /// before the bootloader connection.
        /// </summary>
        public bool Keychange(ushort subCmd, byte[] keyData)
        {
            if ((!this.IsBootloaderCreated() || !this.IsBootloaderConfigured()) || !this.IsInBootloaderMode())
            {
                return false;
            }
            if (!this.IsKeychangerCreated() || !this.IsKeychangerConfigured())
            {
                return false;
            }
            this.mSuperModule.Log("trying to perform keychange...", Logger.APPLICATION);
            try
            {
                this.mSuperModule.mKeychanger.Keychange(subCmd, new List<byte>(keyData));
                this.mSuperModule.mKeychanger.mHardware.Close();
                this.mSuperModule.mBootloader.mHardware.Close();
            }
            catch (Exception exception)
            {
                return this.ExceptionHandler(exception);
            }
            return true;
        }

        public bool KeychangerSelectMasterKey(ushort masterKeyIndex)
        {
            // Unlike Keychange, this needs no bootloader and no bootloader mode.
            if ((!this.IsKeychangerCreated() || !this.IsKeychangerConfigured()))
            {
                return false;
            }
            this.mSuperModule.Log("trying to select master key index " + masterKeyIndex + "...", Logger.APPLICATION);
            try
            {
                this.mSuperModule.mKeychanger.SelectMasterKey(masterKeyIndex);
                this.mSuperModule.mKeychanger.mHardware.Close();
            }
            catch (Exception exception)
            {
                return this.ExceptionHandler(exception);
            }
            return true;
        }

        /// <summary>
        /// salt is passed by ref into Encrypt, so the caller sees any value Encrypt assigns. The
        /// keychanger port is closed only when closeKeychangerPortAfterwards is true; otherwise it
        /// stays open after the call.
        /// </summary>
        public byte[] KeychangerEncrypt(byte[] input, ref byte[] salt, byte[] key, bool closeKeychangerPortAfterwards)
        {
            if (!this.IsKeychangerCreated() || !this.IsKeychangerConfigured())
            {
                return null;
            }
            // The key must be exactly 16 bytes; a wrong length is recorded without closing
            // hardware. A null key throws NullReferenceException here, before any handler.
            if (key.Length != 16)
            {
                this.SetErrorMessage(new LanbeniaException("key should be 16 Byte but is " + key.Length + " Byte", LanbeniaException.ExceptionCause.Unspecified));
                return null;
            }
            this.mSuperModule.Log("trying to encrypt data...", Logger.APPLICATION);
            try
            {
                byte[] encrypted = this.mSuperModule.mKeychanger.Encrypt(input, key, ref salt).ToArray();
                if (closeKeychangerPortAfterwards)
                {
                    this.mSuperModule.mKeychanger.mHardware.Close();
                }
                return encrypted;
            }
            catch (Exception exception)
            {
                this.ExceptionHandler(exception);
                return null;
            }
        }

        /// <summary>
        /// Uses the cached firmware-mode check. With exceptions disabled a failure returns 0, which
        /// is also a possible real length.
        /// </summary>
        public byte OdGetEntryLengthInByte(ushort index, byte subindex, bool closeHardwareAfterwards)
        {
            if (!this.IsFirmwareFullyConfigured(true))
            {
                return 0;
            }
            this.mSuperModule.Log("trying to get length of od entry...", Logger.APPLICATION);
            try
            {
                byte odEntryLengthInByte = this.mSuperModule.mFirmware.mOdAccess.GetOdEntryLengthInByte(index, subindex);
                // When closeHardwareAfterwards is false, the OD connection stays open after the
                // call until a later call closes it or CloseAllHardware runs.
                if (closeHardwareAfterwards)
                {
                    this.mSuperModule.mFirmware.mOdAccess.mHardware.Close();
                }
                return odEntryLengthInByte;
            }
            catch (Exception exception)
            {
                this.ExceptionHandler(exception);
                return 0;
            }
        }

        /// <summary>
        /// Returns null on a failed guard or read when exceptions are disabled.
        /// </summary>
        public List<byte> OdReadArray(ushort index, byte subindex, bool closeHardwareAfterwards)
        {
            if (!this.IsFirmwareFullyConfigured(true))
            {
                return null;
            }
            this.mSuperModule.Log("trying to read array from od...", Logger.APPLICATION);
            try
            {
                List<byte> data = this.mSuperModule.mFirmware.mOdAccess.OdReadArray(index, subindex);
                if (closeHardwareAfterwards)
                {
                    this.mSuperModule.mFirmware.mOdAccess.mHardware.Close();
                }
                return data;
            }
            catch (Exception exception)
            {
                this.ExceptionHandler(exception);
                return null;
            }
        }

        /// <summary>
        /// Passing false for checkIfControllerIsInFirmwareMode skips the live probe but still
        /// requires a created and configured firmware. A failed read returns 0, the same as a
        /// stored 0.
        /// </summary>
        public uint OdRead(ushort index, byte subindex, bool closeHardwareAfterwards, bool checkIfControllerIsInFirmwareMode = true)
        {
            if (!this.IsFirmwareFullyConfigured(checkIfControllerIsInFirmwareMode))
            {
                return 0;
            }
            // Formats the index as four hex digits and the subindex as two, so index 0x6040 with
            // subindex 0 logs 'read 6040:00'.
            this.mSuperModule.Log("read " + index.ToString("X4") + ":" + subindex.ToString("X2"), Logger.APPLICATION);
            try
            {
                uint value = this.mSuperModule.mFirmware.mOdAccess.OdRead(index, subindex, 0);
                if (closeHardwareAfterwards)
                {
                    this.mSuperModule.mFirmware.mOdAccess.mHardware.Close();
                }
                return value;
            }
            catch (Exception exception)
            {
                this.ExceptionHandler(exception);
                return 0;
            }
        }

        /// <summary>
        /// Always runs the firmware-mode check (cached or live), then reads and returns the entry
        /// as a string.
        /// </summary>
        public string OdReadString(ushort index, byte subindex, bool closeHardwareAfterwards)
        {
            if (!this.IsFirmwareFullyConfigured(true))
            {
                return null;
            }
            this.mSuperModule.Log("read " + index.ToString("X4") + ":" + subindex.ToString("X2"), Logger.APPLICATION);
            try
            {
                string value = this.mSuperModule.mFirmware.mOdAccess.OdReadString(index, subindex);
                if (closeHardwareAfterwards)
                {
                    this.mSuperModule.mFirmware.mOdAccess.mHardware.Close();
                }
                return value;
            }
            catch (Exception exception)
            {
                this.ExceptionHandler(exception);
                return null;
            }
        }

        public bool OdWrite(ushort index, byte subindex, long value, byte lengthInByte, bool closeHardwareAfterwards, bool checkIfControllerIsInFirmwareMode = true)
        {
            if (!this.IsFirmwareFullyConfigured(checkIfControllerIsInFirmwareMode))
            {
                return false;
            }
            // Range check only for lengths 1, 2 and 4: a value of 300 with length 1 is over 0xff
            // and is rejected through ExceptionHandler, which closes hardware. Other lengths and
            // negative values go to OdWrite as given.
            if (((lengthInByte == 4) && (value > 0xffffffffL)) || (((lengthInByte == 2) && (value > 0xffffL)) || ((lengthInByte == 1) && (value > 0xffL))))
            {
                return this.ExceptionHandler(new LanbeniaException("value must not be greater than " + lengthInByte + " Byte, but was " + value, LanbeniaException.ExceptionCause.Unspecified));
            }
            this.mSuperModule.Log("write " + index.ToString("X4") + ":" + subindex.ToString("X2") + "=" + value, Logger.APPLICATION);
            try
            {
                this.mSuperModule.mFirmware.mOdAccess.OdWrite(index, subindex, value, lengthInByte);
                if (closeHardwareAfterwards)
                {
                    this.mSuperModule.mFirmware.mOdAccess.mHardware.Close();
                }
            }
            catch (Exception exception)
            {
                return this.ExceptionHandler(exception);
            }
            return true;
        }

        public bool SetBootloaderConfiguration(string config)
        {
            if (!this.IsBootloaderCreated())
            {
                return false;
            }
            try
            {
                // The string is parsed into ConfigurationValues here, so a parse error is recorded
                // through ExceptionHandler like any device error.
                this.mSuperModule.mBootloader.SetModuleConfiguration(new ConfigurationValues(config), "");
            }
            catch (Exception exception)
            {
                return this.ExceptionHandler(exception);
            }
            return true;
        }

        public bool SetFirmwareConfiguration(string config)
        {
            if (!this.IsFirmwareCreated())
            {
                return false;
            }
            try
            {
                this.mSuperModule.mFirmware.SetModuleConfiguration(new ConfigurationValues(config), "");
            }
            catch (Exception exception)
            {
                return this.ExceptionHandler(exception);
            }
            return true;
        }

        /// <summary>
        /// The hook is also assigned to Stack.ExceptionHook. Passing null makes ExceptionHandler
        /// close hardware on every failure again.
        /// </summary>
        public void SetExceptionHook(IExceptionHook hook)
        {
            this.exceptionHook = hook;
            Stack.ExceptionHook = hook;
        }

        /// <summary>
        /// The message is stored before the throw, so GetErrorMessage reports it whether or not the
        /// exception is thrown. The same exception object is the one thrown.
        /// </summary>
        private void SetErrorMessage(LanbeniaException e)
        {
            this.mErrorMessage = e.Message;
            if (this.mExceptionsEnabled)
            {
                throw e;
            }
        }

        public bool SetKeychangerConfiguration(string config)
        {
            if (!this.IsKeychangerCreated())
            {
                return false;
            }
            try
            {
                this.mSuperModule.mKeychanger.SetModuleConfiguration(new ConfigurationValues(config), "");
            }
            catch (Exception exception)
            {
                return this.ExceptionHandler(exception);
            }
            return true;
        }

        /// <summary>
        /// Needs a live firmware-mode probe and closes the OD connection after a successful erase.
        /// </summary>
        public bool VmmErase()
        {
            if ((!this.IsFirmwareCreated() || !this.IsFirmwareConfigured()) || !this.IsInFirmwareMode(true))
            {
                return false;
            }
            this.mSuperModule.Log("trying to erase vmm...", Logger.APPLICATION);
            try
            {
                this.mSuperModule.mFirmware.VmmErase();
                this.mSuperModule.mFirmware.mOdAccess.mHardware.Close();
                return true;
            }
            catch (Exception exception)
            {
                this.ExceptionHandler(exception);
                return false;
            }
        }

        /// <summary>
        /// filename is passed to the firmware unchanged, with no extension check here, and the OD
        /// connection is closed after success.
        /// </summary>
        public bool VmmUpload(string filename)
        {
            if ((!this.IsFirmwareCreated() || !this.IsFirmwareConfigured()) || !this.IsInFirmwareMode(true))
            {
                return false;
            }
            this.mSuperModule.Log("trying to upload vmm...", Logger.APPLICATION);
            try
            {
                this.mSuperModule.mFirmware.VmmUpload(filename);
                this.mSuperModule.mFirmware.mOdAccess.mHardware.Close();
                return true;
            }
            catch (Exception exception)
            {
                this.ExceptionHandler(exception);
                return false;
            }
        }
    }
}
