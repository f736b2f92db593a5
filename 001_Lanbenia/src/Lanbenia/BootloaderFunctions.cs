/*
 * Implements the bootloader command set that every transport shares; a subclass supplies
 * mBootloader and the transport-specific Send. Each single command sets the internal protocol
 * layer of mBootloader.mStack (encryption off, protocol version, command code), sends a payload
 * and, for most commands, requires the first four answer bytes to read "OKAY". UploadImg calls
 * AnalyzeInputFile to find where the image starts in the file, then erases and writes it in
 * 1024-byte blocks, using headers it builds itself while the layer is told to skip. UploadFw
 * instead streams chunks that already carry headers: ReadChunk parses each chunk and UploadFw acts
 * on the chunk's command. SetConfiguration must run before any command so that the version and the
 * retry limit are set.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Threading;

namespace Lanbenia
{
	/// <summary>
	/// Every command below goes through mBootloader and the abstract Send, so a derived class must
	/// set mBootloader in its constructor before any call.
	/// </summary>
	internal abstract class BootloaderFunctions
	{
		/// <summary>
		/// Passed as the CONFIG_VERSION layer parameter and written big-endian into the hand-built
		/// block headers of UploadImg; GetConfiguration gives 512 as its default.
		/// </summary>
		public ushort bootloaderProtocolVersion;
		/// <summary>
		/// Retry limit handed to Send by every command except SendMagicCommando, which takes its
		/// own limit from the caller.
		/// </summary>
		public ushort maximalSendingAttemptsBootloader;
		protected Bootloader mBootloader;

		/// <summary>
		/// 16-bit command codes; hand-built headers split them into a high byte and a low byte, and
		/// the code matches them against the command field of chunks read from a firmware file.
		/// </summary>
		protected const ushort BL_COMMAND_NANO_VERSION_COMMAND = 0xB5A4;
		protected const ushort BL_COMMAND_CONTINUE = 0x9963;
		protected const ushort BL_COMMAND_GOTO_BOOTLOADER_MODE = 0x2085;
		protected const ushort BL_COMMAND_DO_RESET = 0xCBE1;
		protected const ushort BL_COMMAND_NANO_HEADER_OTP_PROTOCOL_3 = 0x4826;
		protected const ushort BL_COMMAND_NANO_HEADER_ASSIGN_IP_PROTOCOL_3 = 0x1734;
		protected const ushort BL_COMMAND_DUMMY = 0xE7C2;
		protected const ushort BL_COMMAND_END_OF_FILE = 0x55AA;
		protected const ushort BL_COMMAND_SET_PROGRESS = 0x733D;
		protected const ushort BL_COMMAND_GET_FIRMWARE_TYPE = 0x6059;
		protected const ushort BL_COMMAND_NANO_HEADER_APP_PROTOCOL_2 = 0x36B5;
		protected const ushort BL_COMMAND_NANO_HEADER_AES_PROTOCOL_2 = 0x9442;
		protected const ushort BL_COMMAND_NANO_HEADER_AES_PROTOCOL_3 = 0xAF52;
		protected const ushort BL_COMMAND_CHANGE_KEY_PROTOCOL_3 = 0xF86B;
		protected const ushort BL_COMMAND_CHANGE_KEY_PROTOCOL_4 = 0x6C93;
		protected const ushort BL_COMMAND_NANO_SURVEY_MODE_PROTOCOL_2 = 0xB5A5;
		protected const ushort BL_COMMAND_CRC_CHECK_WITH_CONSTANT_ANSWER_PROTOCOL_3 = 0xD061;
		protected const ushort BL_COMMAND_ERASE_BLOCK = 0xDFEB;
		protected const ushort BL_COMMAND_WRITE_BLOCK = 0xDFCC;
		protected const ushort BL_COMMAND_DELETE_FILE = 0xDF01;
		protected const ushort BL_COMMAND_ADD_DIR = 0xDF02;
		protected const ushort BL_COMMAND_ADD_FILE = 0xDF03;

		/// <summary>
		/// Reads the same prefixed keys that GetConfiguration declares, then lets the subclass read
		/// its own keys under the same prefix.
		/// </summary>
		public void SetConfiguration(ConfigurationValues config, string configurationPrefix)
		{
			bootloaderProtocolVersion = config.GetAsUInt16(configurationPrefix + "bootloaderProtocolVersion");
			maximalSendingAttemptsBootloader = config.GetAsUInt16(configurationPrefix + "maximalSendingAttemptsBootloader");
			this.SetMyConfiguration(config, configurationPrefix);
		}

		/// <summary>
		/// Declares each key with its type and default, then appends whatever the subclass
		/// declares, so the caller sees one combined list.
		/// </summary>
		public ConfigurationTypes GetConfiguration(string configurationPrefix)
		{
			ConfigurationTypes configTypes = new ConfigurationTypes();
			configTypes.AddConfig(configurationPrefix + "bootloaderProtocolVersion", "UInt16", "512");
			configTypes.AddConfig(configurationPrefix + "maximalSendingAttemptsBootloader", "UInt16", "5");
			configTypes.AddConfig(this.GetMyConfiguration(configurationPrefix));
			return configTypes;
		}

		public List<byte> GetVersion()
		{
			mBootloader.Log("Get Version...", Logger.DEBUG);
			// These three parameters are set before each command because the layer builds the
			// outgoing header from them.
			mBootloader.mStack.SetLayerParameters(LayerLanbeniaIntern.LAYER_NAME, LayerLanbeniaIntern.CONFIG_IS_ENCRYPTED, "false");
			mBootloader.mStack.SetLayerParameters(LayerLanbeniaIntern.LAYER_NAME, LayerLanbeniaIntern.CONFIG_VERSION, this.bootloaderProtocolVersion.ToString());
			mBootloader.mStack.SetLayerParameters(LayerLanbeniaIntern.LAYER_NAME, LayerLanbeniaIntern.CONFIG_COMMAND, BootloaderFunctions.BL_COMMAND_NANO_VERSION_COMMAND.ToString());

			List<byte> dataToSend = new List<byte>();
			// The payload is empty; an answer shorter than 12 bytes, for example 10 bytes, raises
			// an exception instead of returning.
			List<byte> answerForNanoVersionCommand = this.Send(dataToSend, this.maximalSendingAttemptsBootloader, true, true);
			if (answerForNanoVersionCommand.Count < 12) {
				throw new LanbeniaException("answer length was " + answerForNanoVersionCommand.Count + " but should be 12 or more",
						LanbeniaException.ExceptionCause.Unspecified);
			}

			mBootloader.Log("...ok", Logger.DEBUG);

			return answerForNanoVersionCommand;
		}

		public void SendContinue()
		{
			mBootloader.Log("sending CONTINUE command...", Logger.DEBUG);
			mBootloader.mStack.SetLayerParameters(LayerLanbeniaIntern.LAYER_NAME, LayerLanbeniaIntern.CONFIG_IS_ENCRYPTED, "false");
			mBootloader.mStack.SetLayerParameters(LayerLanbeniaIntern.LAYER_NAME, LayerLanbeniaIntern.CONFIG_VERSION, this.bootloaderProtocolVersion.ToString());
			mBootloader.mStack.SetLayerParameters(LayerLanbeniaIntern.LAYER_NAME, LayerLanbeniaIntern.CONFIG_COMMAND, BootloaderFunctions.BL_COMMAND_CONTINUE.ToString());

			List<byte> dataToSend = new List<byte>();
			this.Send(dataToSend, this.maximalSendingAttemptsBootloader, true, true);

			// GetInfo returns the first four data bytes of the last answer as text; any value
			// other than "OKAY" raises an exception.
			string deviceStatus = mBootloader.mStack.GetInfo(LayerLanbeniaIntern.LAYER_NAME, LayerLanbeniaIntern.INFO_FIRST4BYTEOFDATA);

			if (deviceStatus != "OKAY") {
				throw new LanbeniaException("...fail: answer was " + deviceStatus, LanbeniaException.ExceptionCause.Unspecified);
			} else {
				mBootloader.Log("...sent", Logger.DEBUG);
			}
		}

		/// <summary>
		/// Same flow as SendContinue, except that the retry count comes from the caller rather than
		/// from maximalSendingAttemptsBootloader.
		/// </summary>
		public void SendMagicCommando(ushort maximalAttempts)
		{
			mBootloader.Log("sending magic command...", Logger.DEBUG);
			mBootloader.mStack.SetLayerParameters(LayerLanbeniaIntern.LAYER_NAME, LayerLanbeniaIntern.CONFIG_IS_ENCRYPTED, "false");
			mBootloader.mStack.SetLayerParameters(LayerLanbeniaIntern.LAYER_NAME, LayerLanbeniaIntern.CONFIG_VERSION, this.bootloaderProtocolVersion.ToString());
			mBootloader.mStack.SetLayerParameters(LayerLanbeniaIntern.LAYER_NAME, LayerLanbeniaIntern.CONFIG_COMMAND, BootloaderFunctions.BL_COMMAND_GOTO_BOOTLOADER_MODE.ToString());

			List<byte> dataToSend = new List<byte>();
			this.Send(dataToSend, maximalAttempts, true, true);

			string deviceStatus = mBootloader.mStack.GetInfo(LayerLanbeniaIntern.LAYER_NAME, LayerLanbeniaIntern.INFO_FIRST4BYTEOFDATA);

			if (deviceStatus != "OKAY") {
				throw new LanbeniaException("...fail: answer was " + deviceStatus, LanbeniaException.ExceptionCause.Unspecified);
			} else {
				mBootloader.Log("...okay", Logger.DEBUG);
			}
		}

		public void SendReboot()
		{
			mBootloader.Log("sending REBOOT command...", Logger.DEBUG);
			mBootloader.mStack.SetLayerParameters(LayerLanbeniaIntern.LAYER_NAME, LayerLanbeniaIntern.CONFIG_IS_ENCRYPTED, "false");
			mBootloader.mStack.SetLayerParameters(LayerLanbeniaIntern.LAYER_NAME, LayerLanbeniaIntern.CONFIG_VERSION, this.bootloaderProtocolVersion.ToString());
			mBootloader.mStack.SetLayerParameters(LayerLanbeniaIntern.LAYER_NAME, LayerLanbeniaIntern.CONFIG_COMMAND, BootloaderFunctions.BL_COMMAND_DO_RESET.ToString());

			List<byte> dataToSend = new List<byte>();
			this.Send(dataToSend, this.maximalSendingAttemptsBootloader, true, true);

			string deviceStatus = mBootloader.mStack.GetInfo(LayerLanbeniaIntern.LAYER_NAME, LayerLanbeniaIntern.INFO_FIRST4BYTEOFDATA);

			if (deviceStatus != "OKAY") {
				throw new LanbeniaException("...fail: answer was " + deviceStatus, LanbeniaException.ExceptionCause.Unspecified);
			} else {
				mBootloader.Log("...sent", Logger.DEBUG);
			}
		}
        
		/// <summary>
		/// The file must exist; its image part is located first, then erased in steps of 64 blocks
		/// and written in 1024-byte blocks, and both streams are closed before any send failure is
		/// rethrown.
		/// </summary>
		public void UploadImg(string filename)
		{
			uint imageOffset = 0;
			uint fileSystemSize = 0;
			long inputFileSize = 0;

			mBootloader.Log("trying to upload data...", Logger.DEBUG);

			if (!File.Exists(filename)) {
				throw new LanbeniaException("file " + filename + " not found", LanbeniaException.ExceptionCause.Unspecified);
			}

			// Sets imageOffset to the start of the image inside the file, or leaves it at 0 when
			// the file has none of the layouts that AnalyzeInputFile recognises.
			this.AnalyzeInputFile(filename, ref imageOffset, ref fileSystemSize);

			FileStream loadFile = new FileStream(filename, FileMode.Open, FileAccess.Read);
			// ReadUInt16 is little-endian, so file bytes 0x55 then 0xAA at imageOffset+510 give
			// the 0xAA55 that the check below requires.
			loadFile.Seek(imageOffset + 510, SeekOrigin.Begin);
			// Size counts only the bytes from the image start to the end of the file.
			inputFileSize = loadFile.Length - imageOffset;

			BinaryReader infile = new BinaryReader(loadFile);

			if (infile.ReadUInt16() != 0xAA55) {
				loadFile.Close();
				infile.Close();
				throw new LanbeniaException("Input file is not a valid dataflash image.", LanbeniaException.ExceptionCause.Unspecified);
			}

			// Rewinds to the image start so the write loop reads the first block from the correct
			// place.
			loadFile.Seek(imageOffset, SeekOrigin.Begin);

			mBootloader.Log("Erasing dataflash using block erase.", Logger.DEBUG);
			mBootloader.SetProgressBar(0);

			// The block count is rounded up to whole 1024-byte blocks, and one erase command is
			// sent for every 64 blocks; for example, 100,000 bytes give 98 blocks, so erase
			// commands go out for n = 0 and n = 64.
			for (int n = 0; n < (inputFileSize + 1023) / 1024; n += 64) {
				// Percent done is n*100/blocks; with 98 blocks and n = 64 the bar shows 65.
				mBootloader.SetProgressBar(Convert.ToUInt16(n * 100 / (ushort)((inputFileSize + 1023) / 1024)));

				// The layer adds no header of its own here, so dataToSend must carry the full
				// 8-byte header built below.
				mBootloader.mStack.SetLayerParameters(LayerLanbeniaIntern.LAYER_NAME, LayerLanbeniaIntern.CONFIG_SKIP_LAYER, "true");

				List<byte> dataToSend = new List<byte>();
				// Header layout, big-endian: bytes 0-1 hold header size 8, bytes 2-3 the protocol
				// version, bytes 4-5 the command and bytes 6-7 the starting block number.
				dataToSend.Add(0);
				dataToSend.Add(8);
				dataToSend.Add((byte)(this.bootloaderProtocolVersion >> 8));
				dataToSend.Add((byte)this.bootloaderProtocolVersion);
				dataToSend.Add((byte)(BL_COMMAND_ERASE_BLOCK >> 8));
				dataToSend.Add((byte)(BL_COMMAND_ERASE_BLOCK & 0xFF));
				dataToSend.Add((byte)(n >> 8));
				dataToSend.Add((byte)(n & 255));

				try {
					this.Send(dataToSend, this.maximalSendingAttemptsBootloader, true, true); 
				} catch (LanbeniaException e) {
					loadFile.Close();
					infile.Close();
					throw e;
				}
			}

			mBootloader.Log("Dataflash erased. Uploading content...", Logger.DEBUG);

			mBootloader.SetProgressBar(0);//reset progress bar

			// One write command per 1024-byte block; n goes into the block-number field of the
			// header.
			for (int n = 0; n < (inputFileSize + 1023) / 1024; n++) {
				// The final block can be shorter than 1024 bytes when the image size is not a
				// multiple of 1024, and the payload is then shorter by the same amount.
				byte[] readBuffer = infile.ReadBytes(1024);

				mBootloader.mStack.SetLayerParameters(LayerLanbeniaIntern.LAYER_NAME, LayerLanbeniaIntern.CONFIG_SKIP_LAYER, "true");

				List<byte> dataToSend = new List<byte>();
				dataToSend.Add(0);
				dataToSend.Add(8);
				dataToSend.Add((byte)(this.bootloaderProtocolVersion >> 8));
				dataToSend.Add((byte)this.bootloaderProtocolVersion);
				dataToSend.Add((byte)(BL_COMMAND_WRITE_BLOCK >> 8));
				dataToSend.Add((byte)(BL_COMMAND_WRITE_BLOCK & 0xFF));
				dataToSend.Add((byte)((n) >> 8));
				dataToSend.Add((byte)((n) & 255));

				// Set as soon as any byte differs from 0xFF; a block made only of 0xFF bytes is
				// skipped because the erase pass already left it in that state.
				bool written = false;
				for (int i = 0; i < readBuffer.Length; i++) {
					dataToSend.Add(readBuffer[i]);
					if (readBuffer[i] != 255) {
						written = true;
					}
				}

				// if all read buffer entries are 255 then this block does not need to be written. It has already been erased previously
				if (written) {
					//send command 0xDFCC to write the data into flash
					try {
						this.Send(dataToSend, this.maximalSendingAttemptsBootloader, true, true);
					} catch (LanbeniaException e) {
						loadFile.Close();
						infile.Close();
						throw e;
					}
				} else if ((n % 20) == 0) {
					// in the else path wait for a little time to give windows a chance to process its event queue
					Thread.Sleep(1);
				}

				// The loop stops at n = blocks-1, so this value stays below 100; for 98 blocks the
				// last value shown is 98.
				mBootloader.SetProgressBar(Convert.ToUInt16(n * 100 / (ushort)((inputFileSize + 1023) / 1024)));
			}

			// Sets the bar to 100 explicitly, since the loop never reaches that value itself.
			mBootloader.SetProgressBar(100);

			infile.Close();
			loadFile.Close();

			mBootloader.Log("...okay", Logger.DEBUG);
		}

		/// <summary>
		/// The file holds 256 leading bytes and then chunks: an 8-byte big-endian header (header
		/// size, version, command, data size), 24 further header bytes when the header size is 32,
		/// then the data; reading stops at an END_OF_FILE chunk or at the end of the stream.
		/// </summary>
		public void UploadFw(string filename)
		{
			mBootloader.Log("trying to upload data...", Logger.DEBUG);

			BootloaderFunctions.BLHeader hdr = new BootloaderFunctions.BLHeader();
			// Sized for the largest chunk: a 32-byte header plus 1024 data bytes, 1056 bytes in
			// all.
			byte[] readBuffer = new byte[8 + 24 + 1024];


			if (!File.Exists(filename)) {
				throw new LanbeniaException("file " + filename + " not found", LanbeniaException.ExceptionCause.Unspecified);
			}

			FileStream loadFile = new FileStream(filename, FileMode.Open, FileAccess.Read);

			BinaryReader infile = new BinaryReader(loadFile);
			// Skips the first 256 bytes of the file; ReadChunk later overwrites the buffer from
			// index 0.
			infile.Read(readBuffer, 0, 256);

			mBootloader.SetProgressBar(0);
			do{
				// ReadChunk returns false when the header size is neither 8 nor 32, which stops
				// the upload.
				if (!this.ReadChunk(infile, ref hdr, readBuffer)) {
					loadFile.Close();
					throw new LanbeniaException("Error in input file. Flash process terminated.", LanbeniaException.ExceptionCause.Unspecified);
				}

				if (hdr.command == BootloaderFunctions.BL_COMMAND_END_OF_FILE) {
					break;
				}

				// Chunks with these commands are sent unchanged, header included, with the layer
				// skipped; chunks with any other command outside the two branches below, such as
				// BL_COMMAND_NANO_HEADER_AES_PROTOCOL_2, are read and ignored.
				if (hdr.command == BootloaderFunctions.BL_COMMAND_NANO_HEADER_APP_PROTOCOL_2 ||
						hdr.command == BootloaderFunctions.BL_COMMAND_CRC_CHECK_WITH_CONSTANT_ANSWER_PROTOCOL_3 ||
						hdr.command == BootloaderFunctions.BL_COMMAND_CHANGE_KEY_PROTOCOL_3 ||
						hdr.command == BootloaderFunctions.BL_COMMAND_NANO_HEADER_AES_PROTOCOL_3 ||
						hdr.command == BootloaderFunctions.BL_COMMAND_NANO_SURVEY_MODE_PROTOCOL_2 ||
						hdr.command == BootloaderFunctions.BL_COMMAND_CHANGE_KEY_PROTOCOL_4 ||
						hdr.command == BootloaderFunctions.BL_COMMAND_ERASE_BLOCK ||
						hdr.command == BootloaderFunctions.BL_COMMAND_WRITE_BLOCK) {
					// The chunk is copied at its exact size; for example, a write-block chunk with
					// an 8-byte header gives 8 + 1024 = 1032 bytes.
					byte[] buffer = new byte[hdr.headersize + hdr.datasize];
					Array.Copy(readBuffer, buffer, buffer.Length);

					mBootloader.mStack.SetLayerParameters(LayerLanbeniaIntern.LAYER_NAME, LayerLanbeniaIntern.CONFIG_SKIP_LAYER, "true");

					try {
						this.Send(new List<byte>(buffer), this.maximalSendingAttemptsBootloader, true, true);
					} catch (LanbeniaException e) {
						loadFile.Close();
						throw e;
					}

					// Checks the answer by command: survey mode and CRC check need "OKAY", the
					// protocol-3 key change accepts any answer, and every other forwarded command
					// needs "OKAY".
					if (hdr.command == BootloaderFunctions.BL_COMMAND_NANO_SURVEY_MODE_PROTOCOL_2) {
						string deviceStatus; 
						try {
							deviceStatus = mBootloader.mStack.GetInfo(LayerLanbeniaIntern.LAYER_NAME, LayerLanbeniaIntern.INFO_FIRST4BYTEOFDATA);
						} catch (LanbeniaException e) {
							loadFile.Close();
							throw e;
						}
						if (deviceStatus != "OKAY") {
							loadFile.Close();
							throw new LanbeniaException("Firmware does not match to Bootloader! (received " + deviceStatus + ")", LanbeniaException.ExceptionCause.Unspecified);
						}
					} else if (hdr.command == BootloaderFunctions.BL_COMMAND_CRC_CHECK_WITH_CONSTANT_ANSWER_PROTOCOL_3) {
						string deviceStatus; 
						try {
							deviceStatus = mBootloader.mStack.GetInfo(LayerLanbeniaIntern.LAYER_NAME, LayerLanbeniaIntern.INFO_FIRST4BYTEOFDATA);
						} catch (LanbeniaException e) {
							loadFile.Close();
							throw e;
						}
						if (deviceStatus == "OKAY") {
							mBootloader.Log("CRC check OK. Flash successfully written", Logger.DEBUG);
						} else {
							loadFile.Close();
							throw new LanbeniaException("CRC FAILURE! (received " + deviceStatus + ")", LanbeniaException.ExceptionCause.Unspecified);
						}
					} else if (hdr.command == BootloaderFunctions.BL_COMMAND_CHANGE_KEY_PROTOCOL_3) {
						mBootloader.Log("Key changed.", Logger.DEBUG);
					} else {
						string deviceStatus; 
						try {
							deviceStatus = mBootloader.mStack.GetInfo(LayerLanbeniaIntern.LAYER_NAME, LayerLanbeniaIntern.INFO_FIRST4BYTEOFDATA);
						} catch (LanbeniaException e) {
							loadFile.Close();
							throw e;
						}
						if (deviceStatus != "OKAY") {
							loadFile.Close();
							throw new LanbeniaException("received " + deviceStatus, LanbeniaException.ExceptionCause.Unspecified);
						}
					}
				} else if (hdr.command == BootloaderFunctions.BL_COMMAND_SET_PROGRESS) {

					// Bytes 8-10 are three ASCII digits with leading spaces read as '0'; for
					// example " 42" gives 0*100 + 4*10 + 2 = 42, and "  7" gives 7.
					if (readBuffer[9] == ' ') readBuffer[9] = 48;
					if (readBuffer[8] == ' ') readBuffer[8] = 48;

					mBootloader.SetProgressBar(Convert.ToUInt16((readBuffer[8] - 48) * 100 + (readBuffer[9] - 48) * 10 + ((readBuffer[10] - 48)))); 
				} else if (hdr.command == BootloaderFunctions.BL_COMMAND_GET_FIRMWARE_TYPE) {
					// The data after the header is turned into characters byte by byte and logged
					// at APPLICATION level; nothing is sent to the device.
					byte[] buffer = new byte[hdr.datasize];
					Array.Copy(readBuffer, hdr.headersize, buffer, 0, hdr.datasize);
					string strFirmwareType = "Firmware Type: ";
					for (int i = 0; i < buffer.Length; i++) {
						strFirmwareType += Convert.ToChar(buffer[i]);
					} 
					mBootloader.Log(strFirmwareType, Logger.APPLICATION);
				}
			} while (loadFile.Position < loadFile.Length);

			loadFile.Close();
		}

		/// <summary>
		/// Payload layout: a 2-byte big-endian offset, a 2-byte big-endian length, then the data;
		/// for example, offset 0x0102 with 3 bytes gives 01 02 00 03 followed by the 3 bytes; a
		/// count above 65535 keeps only its low 16 bits.
		/// </summary>
		public void WriteToOTP(List<byte> userdata, ushort otpOffset)
		{
			mBootloader.Log("Writing to OTP...", Logger.DEBUG);

			mBootloader.mStack.SetLayerParameters(LayerLanbeniaIntern.LAYER_NAME, LayerLanbeniaIntern.CONFIG_IS_ENCRYPTED, "false");
			mBootloader.mStack.SetLayerParameters(LayerLanbeniaIntern.LAYER_NAME, LayerLanbeniaIntern.CONFIG_VERSION, this.bootloaderProtocolVersion.ToString());
			mBootloader.mStack.SetLayerParameters(LayerLanbeniaIntern.LAYER_NAME, LayerLanbeniaIntern.CONFIG_COMMAND, BootloaderFunctions.BL_COMMAND_NANO_HEADER_OTP_PROTOCOL_3.ToString());

			List<byte> dataToSend = new List<byte>();
			dataToSend.Add(Convert.ToByte((otpOffset >> 8) & (0xff)));
			dataToSend.Add(Convert.ToByte(otpOffset & (0xff)));
			dataToSend.Add(Convert.ToByte((userdata.Count >> 8) & (0xff)));
			dataToSend.Add(Convert.ToByte(userdata.Count & (0xff)));

			for (int i = 0; i < userdata.Count; i++) {
				dataToSend.Add(userdata[i]);
			}

			this.Send(dataToSend, this.maximalSendingAttemptsBootloader, true, true);

			string deviceStatus = mBootloader.mStack.GetInfo(LayerLanbeniaIntern.LAYER_NAME, LayerLanbeniaIntern.INFO_FIRST4BYTEOFDATA);

			if (deviceStatus != "OKAY") {
				throw new LanbeniaException("...fail: answer was " + deviceStatus, LanbeniaException.ExceptionCause.Unspecified);
			} else {
				mBootloader.Log("...success", Logger.DEBUG);
			}
		}

		/// <summary>
		/// Teilt die Schnittstelle ein 
		/// </summary>
		/// <param name="ipAddress">IP-Adresse, unter der zukuenftig die Schnittstelle angesprochen werden soll</param>
		/// <param name="netmask">Netzmaske, die zukuenftig verwendet werden soll</param>
		/// <param name="gatewayIp">Gateway, das zukuenftig verwendet werden soll</param>
		public void AssignIpAddress(string ipAddress, string netmask, string gatewayIp)
		{
			mBootloader.Log("assign IP-Address...", Logger.DEBUG);

			// IPAddress.Parse throws FormatException for text it cannot parse, so nothing is sent
			// in that case.
			IPAddress remoteIp = IPAddress.Parse(ipAddress);

			mBootloader.mStack.SetLayerParameters(LayerLanbeniaIntern.LAYER_NAME, LayerLanbeniaIntern.CONFIG_IS_ENCRYPTED, "false");
			mBootloader.mStack.SetLayerParameters(LayerLanbeniaIntern.LAYER_NAME, LayerLanbeniaIntern.CONFIG_VERSION, this.bootloaderProtocolVersion.ToString());
			mBootloader.mStack.SetLayerParameters(LayerLanbeniaIntern.LAYER_NAME, LayerLanbeniaIntern.CONFIG_COMMAND, BootloaderFunctions.BL_COMMAND_NANO_HEADER_ASSIGN_IP_PROTOCOL_3.ToString());

			byte[] dataToSend = new byte[1024];
			dataToSend[0] = 1; //ip configuration must be 1 everytime
			dataToSend[1] = remoteIp.GetAddressBytes()[0]; //ipAdress
			dataToSend[2] = remoteIp.GetAddressBytes()[1];
			dataToSend[3] = remoteIp.GetAddressBytes()[2]; //Das LSB ist als letztes zu senden
			dataToSend[4] = remoteIp.GetAddressBytes()[3];

			// Each dotted part goes through Convert.ToByte, so a part above 255 or not numeric
			// throws, and fewer than four parts throws IndexOutOfRangeException.
			string[] netzmask = netmask.Split('.');
			dataToSend[5] = Convert.ToByte(netzmask[0]); //netzmask
			dataToSend[6] = Convert.ToByte(netzmask[1]);
			dataToSend[7] = Convert.ToByte(netzmask[2]);
			dataToSend[8] = Convert.ToByte(netzmask[3]);

			string[] gateway = gatewayIp.Split('.');
			dataToSend[9] = Convert.ToByte(gateway[0]); //gateway
			dataToSend[10] = Convert.ToByte(gateway[1]);
			dataToSend[11] = Convert.ToByte(gateway[2]);
			dataToSend[12] = Convert.ToByte(gateway[3]);

			this.Send(new List<byte>(dataToSend), this.maximalSendingAttemptsBootloader, true, true);
			string deviceStatus = mBootloader.mStack.GetInfo(LayerLanbeniaIntern.LAYER_NAME, LayerLanbeniaIntern.INFO_FIRST4BYTEOFDATA);

			if (deviceStatus != "OKAY") {
				throw new LanbeniaException("...fail: answer was " + deviceStatus, LanbeniaException.ExceptionCause.Unspecified);
			} else {
				mBootloader.Log("...okay", Logger.DEBUG);
			}
		}

		/// <summary>
		/// Finds the image start and returns flag bits: 0x1 app header chunk, 0x2 file-system
		/// chunk, 0x4 remaining length is a multiple of 512, 0x8 AES header, 0x10 key-change chunk.
		/// fileSystemSize starts at 1 and grows by each ADD_FILE data length; extract writes
		/// FW1.BIN to the working directory.
		/// </summary>
		private ushort AnalyzeInputFile(string filename, ref uint imageOffset, ref uint fileSystemSize, bool extract = false)
		{
			byte[] buffer = new byte[1056];

			byte[] ModelID = new byte[80];
			byte[] NanoPDScommon = new byte[80];
			byte[] Customername = new byte[80];

			ushort result = 0;

			FileStream loadFile = new FileStream(filename, FileMode.Open, FileAccess.Read);
			BinaryReader infile = new BinaryReader(loadFile);

			FileStream extractFile = null;
			BinaryWriter outfile = null;

			imageOffset = 0;
			fileSystemSize = 1; /* first block is dummy block */

			// Writes the two uints little-endian, followed by 8 bytes of the buffer, which is
			// still all zeros at this point.
			if (extract) {
				uint magicValue = 0x1773342;
				uint chunkOffset = 0x4000;
				extractFile = new FileStream("FW1.BIN", FileMode.Create, FileAccess.Write);
				outfile = new BinaryWriter(extractFile);

				outfile.Write(magicValue);
				outfile.Write(chunkOffset);

				outfile.Write(buffer, 0, 8);
			}

			infile.Read(buffer, 0, 1024);

			// Checks whether the bytes at offset 256 form a chunk header with header size 8 and
			// command GET_FIRMWARE_TYPE; only in that case are the chunks walked.
			if (buffer[256] == 0x00 && buffer[257] == 0x08 &&
					buffer[260] == 0x60 && buffer[261] == 0x59) {
				/* extract model ID */
				System.Buffer.BlockCopy(buffer, 0, ModelID, 0, 80);
				/* extract Nano PDS Common revision number */
				System.Buffer.BlockCopy(buffer, 80, NanoPDScommon, 0, 80);
				/* extract Customer information */
				System.Buffer.BlockCopy(buffer, 160, Customername, 0, 80);
				if (extract) {
					outfile.Write(buffer, 0, 240);
					for (int i = 0; i < 1024; i++) buffer[i] = 0;
					outfile.Write(buffer, 0, 768);
					outfile.Write(buffer, 0, 1024);
				}

				loadFile.Seek(256, SeekOrigin.Begin);

				do {
					infile.Read(buffer, 0, 8);
					ushort chunkHeaderVersion = (ushort)((buffer[0] * 256) + buffer[1]);
					ushort chunkVersion = (ushort)((buffer[2] * 256) + buffer[3]);
					ushort chunkCommand = (ushort)((buffer[4] * 256) + buffer[5]);
					ushort chunkDataLength = (ushort)((buffer[6] * 256) + buffer[7]);

					// The first header that does not look like a chunk (version 0 or above 512, or
					// header size not 8 or 32) ends the walk; the extra 1016-byte read puts the
					// full 1024 bytes from that header on into the buffer for the checks below.
					if ((chunkVersion > 512) || (chunkVersion == 0) || !((chunkHeaderVersion == 32) || (chunkHeaderVersion == 8))) {
						infile.Read(buffer, 8, 1016);
						break;
					}
	
					/* The nano_AppHeader can give some information about the content of the NMB file */
					else if (chunkCommand == BootloaderFunctions.BL_COMMAND_NANO_HEADER_APP_PROTOCOL_2) {
						//get the rest of the chunk because nano_AppHeader is 1 kByte
						infile.Read(buffer, 0, 24);
						infile.Read(buffer, 0, 1024);
						if (extract) {
							outfile.Write(buffer, 0, 1024);
						}
						result |= 0x0001;
					} else if (chunkCommand == BootloaderFunctions.BL_COMMAND_NANO_HEADER_AES_PROTOCOL_2) {
						infile.Read(buffer, 0, 24);
						infile.Read(buffer, 0, 1024);
						result |= 0x0008;
					} else if (chunkCommand == BootloaderFunctions.BL_COMMAND_CHANGE_KEY_PROTOCOL_3) {
						infile.Read(buffer, 0, 24);
						infile.Read(buffer, 0, 1024);
						result |= 0x0010;
					} else if (chunkHeaderVersion == 32) {
						// A 32-byte header has 24 bytes still unread beyond its first 8, so they
						// are skipped together with the data.
						loadFile.Seek(24 + chunkDataLength, SeekOrigin.Current);
					} else {
						loadFile.Seek(chunkDataLength, SeekOrigin.Current);
					}

					if (chunkCommand == BootloaderFunctions.BL_COMMAND_DELETE_FILE ||
							chunkCommand == BootloaderFunctions.BL_COMMAND_ADD_DIR ||
							chunkCommand == BootloaderFunctions.BL_COMMAND_ADD_FILE) {
						result |= 0x0002;
						if (chunkCommand == BootloaderFunctions.BL_COMMAND_ADD_FILE) {
							fileSystemSize += chunkDataLength;
						}
					}

					// Clears byte 510 so that, when the walk ends at end of file, leftover chunk
					// data cannot pass the 0x55/0xAA test below.
					buffer[510] = 0;
				} while (loadFile.Position < loadFile.Length);
			}

			// Position now lies 1024 bytes past the start of the buffered block, so imageOffset
			// becomes that block's start; with no chunk header at 256 this gives 1024 - 1024 = 0.
			if ((buffer[510] == 0x55) && (buffer[511] == 0xAA)) {
				if ((loadFile.Length - loadFile.Position) % 512 == 0) {
					result |= 0x0004;
				}
				imageOffset = (uint)loadFile.Position - 1024;
			}

			// A second layout, recognised by fixed leading bytes, puts the image 1024 bytes after
			// the current position.
			if ((buffer[0] == 0x42) && (buffer[1] == 0x33) && (buffer[2] == 0x77) && (buffer[4] == 0x01)) {
				if ((loadFile.Length - loadFile.Position) % 512 == 0) {
					result |= 0x0004;
				}
				imageOffset = (uint)loadFile.Position + 1024;

				//extract model ID
				System.Buffer.BlockCopy(buffer, 16, ModelID, 0, 80);

				//extract Nano PDS Common revision number
				System.Buffer.BlockCopy(buffer, 96, NanoPDScommon, 0, 80);

				//extract Customer information
				System.Buffer.BlockCopy(buffer, 176, Customername, 0, 80);
			}

			// Only the input stream and the extract stream are closed here.
			loadFile.Close();
			if (extract) extractFile.Close();

			return result;
		}

		/// <summary>
		/// Liest einen Datensatz aus der Eingabedatei
		/// </summary>
		/// <param name="infile">Binäres Eingabedevice</param>
		/// <param name="hdr">Header</param>
		/// <param name="buffer">Puffer für die Daten</param>
		/// <returns>true, wenn der Datensatz okay ist</returns>
		private bool ReadChunk(BinaryReader infile, ref BootloaderFunctions.BLHeader hdr, byte[] buffer)
		{
			// Parses the four big-endian header fields from the first 8 bytes.
			infile.Read(buffer, 0, 8);
			hdr.headersize = (ushort)((buffer[0] * 256) + buffer[1]);
			hdr.version = (ushort)((buffer[2] * 256) + buffer[3]);
			hdr.command = (ushort)((buffer[4] * 256) + buffer[5]);
			hdr.datasize = (ushort)((buffer[6] * 256) + buffer[7]);

			// An erase chunk carries no data, and a write chunk always carries 1024 bytes,
			// whatever its data-size field holds.
			if (hdr.command == BootloaderFunctions.BL_COMMAND_ERASE_BLOCK) {
				hdr.datasize = 0;
			} else if (hdr.command == BootloaderFunctions.BL_COMMAND_WRITE_BLOCK) {
				hdr.datasize = 1024;
			}

			// With a 32-byte header the data starts at index 32, and with an 8-byte header at
			// index 8; headersize + datasize must fit in the buffer, which is at most 1024 data
			// bytes after a 32-byte header in the 1056-byte buffer of UploadFw.
			if (hdr.headersize == 32) {
				infile.Read(buffer, 8, 24);
				infile.Read(buffer, 32, hdr.datasize);
			} else if (hdr.headersize == 8) {
				infile.Read(buffer, 8, hdr.datasize);
			} else {
				return false;
			}

			return true;
		}

		/// <summary>
		/// Two hex digits form one byte, high nibble first; for example "1a" becomes "1A" and then
		/// 0x1A, and an odd length throws.
		/// </summary>
		private static Byte[] HexStringToByteArray(String hex)
		{
			if (hex.Length % 2 == 1) {
				throw new Exception("The binary key cannot have an odd number of digits");
			}
			hex = hex.ToUpper();
			byte[] arr = new byte[hex.Length >> 1];
			for (int i = 0; i < hex.Length >> 1; ++i) {
				arr[i] = (byte)((GetHexVal(hex[i << 1]) << 4) + (GetHexVal(hex[(i << 1) + 1])));
			}
			return arr;
		}

		/// <summary>
		/// Codes below 58 (':') have '0' subtracted and all others have 55 subtracted, so 'A'-'F'
		/// give 10-15, for example 'A' = 65 - 55 = 10; the input is not validated.
		/// </summary>
		private static int GetHexVal(char hex)
		{
			int val = hex;
			return val - (val < 58 ? 48 : 55);
		}

		//Dateikopfstruktur
		private struct BLHeader
		{
			/// <summary>
			/// The fields follow the file's header order; ReadChunk fills them from big-endian
			/// bytes.
			/// </summary>
			public ushort headersize;
			public ushort version;
			public ushort command;
			public ushort datasize;
		}

		/// <summary>
		/// Each call in this class passes true for both receive and doDeconstructAnswer and uses
		/// the returned list as the answer.
		/// </summary>
		public abstract List<byte> Send(List<byte> dataToSend, UInt16 maximalSendingAttempts, bool receive, bool doDeconstructAnswer);
		/// <summary>
		/// Lets a subclass read its extra keys under the same prefix; SetConfiguration calls it
		/// last.
		/// </summary>
		protected abstract void SetMyConfiguration(ConfigurationValues config, string configurationPrefix);
		protected abstract ConfigurationTypes GetMyConfiguration(string configurationPrefix);
	}
}
