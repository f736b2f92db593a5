using System;
using System.Collections.Generic;
namespace Lanbenia
{
	/// <summary>
	/// Class LayerCan adds or removes a Can layer
	/// </summary>
	internal class LayerCan : Layer
	{
/*************************************************
 *                  Private section
 ************************************************/
		#region declaration-private
		#region enum-CanErrorCodes
		private enum CanErrorCodes 
		{
			//from CiA 301 v4.2.0 / Application Layer and Communication Profile
			//5.3 SDO protocol
			//Table 20 (page 22 or 154 of the pdf file) : SDO abort codes
			//some descriptions are altered for a better understanding
			ABORT_NOERROR = 0x0000000,//No error
			/// <summary>
			/// The numeric values must match the 32-bit abort codes sent by the device, because
			/// replies are cast straight to this enum.
			/// </summary>
			ABORT_GENERAL_SDO_PROTOCOL_ERROR = 0x05000000,
			ABORT_TOGGLE_BIT_NOT_CHANGED = 0x05030000,//Toggle bit not changed
			ABORT_SDO_PROTOCOL_TIMEOUT = 0x05040000,//SDO protocol timed out
			ABORT_COMMAND_SPECIFIER_UNKNOWN = 0x05040001,//command specifier unknow
			ABORT_INVALID_BLOCK_SIZE = 0x05040002,//block size unknow
			ABORT_INVALID_SEQUENCE_NUMBER = 0x05040003,//invalid sequence
			ABORT_CRC_ERROR = 0x05040004,//Invalid CRC
			ABORT_OUT_OF_MEMORY = 0x05040005,//Out of memory
			ABORT_UNSUPPORTED_ACCESS = 0x06010000,//Unsupported access to an object
			ABORT_WRITE_ONLY_ENTRY = 0x06010001,//Try to read a write-only object
			ABORT_READ_ONLY_ENTRY = 0x06010002,//Try to write a read-only object
			ABORT_OBJECT_NOT_EXISTING = 0x06020000,//Try to access a non existing object
			ABORT_OBJECT_CANT_BE_PDOMAPPED = 0x06040041,//The object cannot be mapped to the PDO
			ABORT_MAPPED_OBJECTS_EXCEED_PDO = 0x06040042,//The number and length of the objects to be mapped would exceed the PDO length
			ABORT_PARAM_IS_INCOMPATIBLE = 0x06040043,
			ABORT_INTERNAL_DEVICE_INCOMPATIBILITY = 0x06040047,
			ABORT_HARDWARE_ERROR = 0x06060000,
			ABORT_PARAM_LENGTH_ERROR = 0x06070010,//Data type does not match, length of service parameter does not match
			ABORT_PARAM_LENGTH_TOO_LONG = 0x06070012,//Data type does not match, length of service parameter too high
			ABORT_PARAM_LENGTH_TOO_SHORT = 0x06070013,//Data type does not match, length of service parameter too small
			ABORT_SUBINDEX_NOT_EXISTING = 0x06090011,//Sub-index does not exist
			ABORT_VALUE_EXCEEDED = 0x06090030,//Value range of parameter exceeded (only for write access)
			ABORT_VALUE_TOO_GREAT = 0x06090031,//Value of parameter written too high
			ABORT_VALUE_TOO_SMALL = 0x06090032,//Value of parameter written too low
			ABORT_MAX_VALUE_IS_LESS_THAN_MIN_VALUE = 0x06090036,//Maximum value is less than minimum value
			ABORT_GENERAL_ERROR = 0x08000000,//general error
			ABORT_DATA_CANNOT_BE_READ_OR_STORED = 0x08000020,//Data cannot be read or stored in this state
			ABORT_DATA_CANNOT_BE_READ_OR_STORED_BECAUSE_OF_LOCAL_CONTROL = 0x08000021,//Data cannot be read or stored because of local control
			ABORT_DATA_CANNOT_BE_READ_OR_STORED_IN_THIS_STATE = 0x08000022,//Data cannot be read or stored in this state
			ABORT_NO_OBJECT_DICTIONARY_IS_PRESENT = 0x08000023,//No object dictionary is present
			ABORT_NO_DATA_AVAILABLE = 0x08000024,//no data available
			//DO NOT CHANGE!
			//DO NOT REMOVE!
		}
		#endregion
		#region const
		/// <summary>
		/// These strings are the keys and values shared with callers through LayerAttributes.
		/// Changing one breaks lookups that use the literal text.
		/// </summary>
		public static string LAYER_NAME = "LayerCan";
		public static string CONFIG_PROTOCOL_TYPE = "ProtocolType";
		public static string CONFIG_INDEX = "Index";
		public static string CONFIG_SUBINDEX = "Subindex";
		public static string CONFIG_NODE_ID = "NodeID";
		public static string CONFIG_ENTRY_LENGTH = "ODEntryLength";
		public static string CONFIG_REQUESTTYPE = "requestType";
		public static string CONFIG_TRANSFER_TYPE = "transferType";
		public static string CONFIG_MESSAGE_ID = "MessageId";
		public static string CONFIG_TOGGLE_BIT = "toggleBit";
		public static string CONFIG_LAST_SEGMENT = "lastSegment";
		public static string CONFIG_SKIP_LAYER = "skipLayer";
		public static string INFO_INDEX = "Index";
		public static string INFO_SUBINDEX = "Subindex";
		public static string INFO_READOUT_VALUE = "data";
		public static string INFO_IDENTIFIER = "Identifier";
		public static string INFO_ENTRY_LENGTH = "entryLen";
		public static string INFO_MESSAGE_TYPE = "messageType";
		public static string INFO_LAST_SEGMENT = "lastSegtment";
		public static string INFO_READOUT_1 = "readoutByte1";
		public static string INFO_READOUT_2 = "readoutByte2";
		public static string INFO_READOUT_3 = "readoutByte3";
		public static string INFO_READOUT_4 = "readoutByte4";
		public static string INFO_READOUT_5 = "readoutByte5";
		public static string INFO_READOUT_6 = "readoutByte6";
		public static string INFO_READOUT_7 = "readoutByte7";
		public static string INFO_INVALID_DATA = "invalidDataLength";
		public static string INFO_TRANSFER_TYPE = "transferType";
		public static string PROTOCOLTYPE_SDO = "sdo";
		public static string TRANSFER_TYPE_NORMAL = "transferTypeNormal";
		public static string TRANSFER_TYPE_EXPEDITED = "transferTypeExpedited";
		public static string TRANSFER_TYPE_UNKNOWN = "TRANSFER_TYPE_UNKNOWN";
		public static string REQUESTTYPE_DOWNLOAD_INITIATE = "download";
		public static string REQUESTTYPE_DOWNLOAD_SEGMENT = "segmentedDownload";
		public static string REQUESTTYPE_UPLOAD_INITIATE = "upload";
		public static string REQUESTTYPE_UPLOAD_SEGMENT = "segmentedUpload";
		public static string MESSAGETYPE_UNSPECIFIED = "unspecifiedMessagetype";
		public static string MESSAGETYPE_BOOTUP = "bootupMessage";
		#endregion
		#endregion
/*************************************************
 *                  Public section
 ************************************************/
		#region methods-public
		#region init
		/// <summary>
		/// Constructor of LayerCan cass
		/// </summary>
		/// <param name="layerId">it's the position where the layer will be placed. From 1(next layer) to MAX_LAYERS</param>
		public LayerCan(short layerId) : base(layerId, LAYER_NAME){}
		#endregion
		#endregion
/*************************************************
 *                  Private section
 ************************************************/
		#region methods-private
		#region methods-internal-private-overridden
		/// <summary>
		/// check if Attributes are correct
		/// </summary>
		/// <exception cref="LanbeniaException">throw an exception if anything is wrong</exception>
		/// <param name="layerAttributes">here it's possible to set and validate the layers's attributes</param>
		protected override void CheckAttributes(LayerAttributes layerAttributes)
		{
			// The layer is skipped only when the flag is exactly the text "true".
			if(layerAttributes.Contains(LayerAttributes.typeConfig, CONFIG_SKIP_LAYER) && layerAttributes.Get(LayerAttributes.typeConfig, CONFIG_SKIP_LAYER) == "true") return;
			try
			{
				// These three keys are required for every protocol. The deeper keys depend on the
				// request type and the transfer type. Unknown request types pass this check and
				// are rejected in AddData.
				IsConfigurationExisting(layerAttributes, CONFIG_PROTOCOL_TYPE);
				IsConfigurationExisting(layerAttributes, CONFIG_NODE_ID);
				IsConfigurationExisting(layerAttributes, CONFIG_MESSAGE_ID);
				if (layerAttributes.Get(LayerAttributes.typeConfig, CONFIG_PROTOCOL_TYPE) == PROTOCOLTYPE_SDO)
				{
					IsConfigurationExisting(layerAttributes, CONFIG_REQUESTTYPE);
 
					if (layerAttributes.Get(LayerAttributes.typeConfig, CONFIG_REQUESTTYPE) == REQUESTTYPE_DOWNLOAD_INITIATE)
					{
						IsConfigurationExisting(layerAttributes, CONFIG_TRANSFER_TYPE);
						// A transfer type that is neither expedited nor normal needs no object
						// keys here, but AddData will reject it.
						if (layerAttributes.Get(LayerAttributes.typeConfig, CONFIG_TRANSFER_TYPE) == TRANSFER_TYPE_EXPEDITED)
						{
							IsConfigurationExisting(layerAttributes, CONFIG_INDEX);
							IsConfigurationExisting(layerAttributes, CONFIG_SUBINDEX);
							IsConfigurationExisting(layerAttributes, CONFIG_ENTRY_LENGTH);
						}
						else if (layerAttributes.Get(LayerAttributes.typeConfig, CONFIG_TRANSFER_TYPE) == TRANSFER_TYPE_NORMAL)
						{
							IsConfigurationExisting(layerAttributes, CONFIG_INDEX);
							IsConfigurationExisting(layerAttributes, CONFIG_SUBINDEX);
						}
					}
					else if (layerAttributes.Get(LayerAttributes.typeConfig, CONFIG_REQUESTTYPE) == REQUESTTYPE_UPLOAD_INITIATE)
					{
						IsConfigurationExisting(layerAttributes, CONFIG_INDEX);
						IsConfigurationExisting(layerAttributes, CONFIG_SUBINDEX);
					}
                    else if (layerAttributes.Get(LayerAttributes.typeConfig, CONFIG_REQUESTTYPE) == REQUESTTYPE_DOWNLOAD_SEGMENT)
                    {
						IsConfigurationExisting(layerAttributes, CONFIG_TOGGLE_BIT);
						IsConfigurationExisting(layerAttributes, CONFIG_LAST_SEGMENT);
                    }
					else if (layerAttributes.Get(LayerAttributes.typeConfig, CONFIG_REQUESTTYPE) == REQUESTTYPE_UPLOAD_SEGMENT)
					{
						IsConfigurationExisting(layerAttributes, CONFIG_TOGGLE_BIT);
					}
				}
			}
			catch(LanbeniaException e)
			{
				throw e;
			}
		}
		/// <summary>
		/// Add data, according to the internal layer configuration
		/// </summary>
		/// <param name="data">a list of bytes where the new data will be added</param>
		/// <param name="stackAttributes">a stack of attributes per layer. It will be used according to priority of attributes</param>
		protected override void AddData(ref List<byte> data, ref LayerAttributes[] stackAttributes)
		{
			// LayerId selects this layer's own entry in the attribute stack.
			LayerAttributes layerAttributes = stackAttributes[LayerId];
			if(layerAttributes.Contains(LayerAttributes.typeConfig, CONFIG_SKIP_LAYER) && layerAttributes.Get(LayerAttributes.typeConfig, CONFIG_SKIP_LAYER) == "true") return;
			string protType= layerAttributes.Get(LayerAttributes.typeConfig, CONFIG_PROTOCOL_TYPE);
			string reqType = layerAttributes.Get(LayerAttributes.typeConfig, CONFIG_REQUESTTYPE);
			string transType = layerAttributes.Get(LayerAttributes.typeConfig, CONFIG_TRANSFER_TYPE);
			// Protocol types other than SDO pass the data through unchanged.
			if (protType == PROTOCOLTYPE_SDO)
			{
				if (reqType != null && reqType == REQUESTTYPE_DOWNLOAD_INITIATE && transType != null && transType == TRANSFER_TYPE_EXPEDITED)
				{
					Log("Request Type= expedited download initiate", Logger.LAYER);
 
					//mirror the list
					byte[] mirrored = new byte[4];
					// The value bytes arrive most significant first and are reversed into a fixed
					// 4-byte buffer, so the frame carries them least significant first. Unused
					// high positions stay zero. For example, [0x12, 0x34] becomes [0x34, 0x12,
					// 0x00, 0x00]. At most four input bytes fit this buffer.
					for (int i = 0; i < data.Count; ++i)
						mirrored[i] = data[data.Count - 1 - i];
					data = new List<byte>(mirrored);
	
					// The entry length must be 4 or less before it is used here. Above 4 it would
					// make 4 minus length negative in the command byte.
					if (Convert.ToByte(layerAttributes.Get(LayerAttributes.typeConfig, CONFIG_ENTRY_LENGTH)) > 4)
						throw new LanbeniaException("entry length is " + Convert.ToByte(layerAttributes.Get(LayerAttributes.typeConfig, CONFIG_ENTRY_LENGTH)) + " but should be less than 5", LanbeniaException.ExceptionCause.Unspecified);


					// The identifier is the configured message id plus the node id, so 0x600 + 5
					// gives 0x605. It is written most significant byte first as the four leading
					// bytes of the frame, which is the order RemoveData reads back.
					UInt32 ModifiedMessageId = Convert.ToUInt32(layerAttributes.Get(LayerAttributes.typeConfig, CONFIG_MESSAGE_ID)) + Convert.ToUInt32(layerAttributes.Get(LayerAttributes.typeConfig, CONFIG_NODE_ID));
					byte requestType = 0;
					requestType |= 0x20;//init download
					// Bits 2-3 hold n, the count of unused data bytes, computed as 4 minus the
					// entry length. For a 2-byte entry, n = 2, which gives 0x08. Together with the
					// other flags the command byte becomes 0x20|0x08|0x02|0x01 = 0x2B.
					requestType |= Convert.ToByte((4 - Convert.ToByte(layerAttributes.Get(LayerAttributes.typeConfig, CONFIG_ENTRY_LENGTH))) << 2);
					requestType |= 0x2;//expedited
					requestType |= 0x1;//indicated

					//insert obj
					byte[] objInfo = new byte[3];
					// Position 0 is placed before position 1 so the index goes out low byte first.
					// RemoveData decodes a reply index the same way, as data[6] << 8 | data[5].
					objInfo[0] = layerAttributes.GetAsByte(LayerAttributes.typeConfig, CONFIG_INDEX, 0);
					objInfo[1] = layerAttributes.GetAsByte(LayerAttributes.typeConfig, CONFIG_INDEX, 1);
					objInfo[2] = Convert.ToByte(layerAttributes.Get(LayerAttributes.typeConfig, CONFIG_SUBINDEX));
					// Each insertion goes to position 0, so the last one inserted ends up first.
					// The frame is built backwards as object address, then command byte, then
					// identifier. The result is identifier(4), command, index low, index high,
					// subindex, value(4), 12 bytes in all.
					data.InsertRange(0, objInfo);

					//insert type
					data.Insert(0, requestType);
					data.InsertRange(0, new byte[] 
						{
							(byte)((ModifiedMessageId >> 24) & 0xff) ,//REQUESTTYPE
							(byte)((ModifiedMessageId >> 16) & 0xff) ,//REQUESTTYPE
							(byte)((ModifiedMessageId >> 8) & 0xff) ,//REQUESTTYPE
							(byte)(ModifiedMessageId & 0xff) //REQUESTTYPE
						});
				}
				else if (reqType != null && reqType == REQUESTTYPE_UPLOAD_INITIATE)
				{
					Log("Request Type= upload initiate", Logger.LAYER);
					UInt32 ModifiedMessageId = Convert.ToUInt32(layerAttributes.Get(LayerAttributes.typeConfig, CONFIG_MESSAGE_ID)) + Convert.ToUInt32(layerAttributes.Get(LayerAttributes.typeConfig, CONFIG_NODE_ID));
					byte requestType = 0;
					// 0x40 marks an initiate upload with no expedited or size flags set. The
					// device chooses the transfer type in its reply.
					requestType |= 0x40;//init upload

					//insert obj
					byte[] objInfo = new byte[3];
					
					objInfo[0] = layerAttributes.GetAsByte(LayerAttributes.typeConfig, CONFIG_INDEX, 0);
					objInfo[1] = layerAttributes.GetAsByte(LayerAttributes.typeConfig, CONFIG_INDEX, 1);
					objInfo[2] = Convert.ToByte(layerAttributes.Get(LayerAttributes.typeConfig, CONFIG_SUBINDEX));
					
					// An upload request carries no value, so the four data bytes are zeros. The
					// frame still reaches the 12 bytes a reply parser expects.
					data.InsertRange(0, new byte[] 
						{
							0x00 ,
							0x00 ,
							0x00 ,
							0x00
						});
					data.InsertRange(0, objInfo);

					//insert type
					data.Insert(0, requestType);
					data.InsertRange(0, new byte[] 
						{
							(byte)((ModifiedMessageId >> 24) & 0xff) ,
							(byte)((ModifiedMessageId >> 16) & 0xff) ,
							(byte)((ModifiedMessageId >> 8) & 0xff) ,
							(byte)(ModifiedMessageId & 0xff)
						});
				}
				else if (reqType != null && reqType == REQUESTTYPE_DOWNLOAD_INITIATE && transType != null && transType == TRANSFER_TYPE_NORMAL)
				{
					Log("Request Type= segmented download initiate", Logger.LAYER);

					// In a segmented download only the size of the payload is sent here. The bytes
					// themselves go later in download segments, so the list is replaced.
					int SegmentedDataLength = data.Count;
					data = new List<byte>();//discard data

					UInt32 ModifiedMessageId = Convert.ToUInt32(layerAttributes.Get(LayerAttributes.typeConfig, CONFIG_MESSAGE_ID)) + Convert.ToUInt32(layerAttributes.Get(LayerAttributes.typeConfig, CONFIG_NODE_ID));
					byte requestType = 0;
					requestType |= 0x20;//init download
					requestType |= 0x0;//expedited is disabled
					// The command byte is 0x21: size indicated and not expedited. The four data
					// bytes then hold the total length.
					requestType |= 0x1;//indicated

					//insert obj
					byte[] objInfo = new byte[3];
					objInfo[0] = layerAttributes.GetAsByte(LayerAttributes.typeConfig, CONFIG_INDEX, 0);
					objInfo[1] = layerAttributes.GetAsByte(LayerAttributes.typeConfig, CONFIG_INDEX, 1);
					objInfo[2] = Convert.ToByte(layerAttributes.Get(LayerAttributes.typeConfig, CONFIG_SUBINDEX));

					//add segmentdata length
					data.AddRange(new byte[] 
						{
							Convert.ToByte((SegmentedDataLength >> 0) & 0xff) ,
							Convert.ToByte((SegmentedDataLength >> 8) & 0xff),
							Convert.ToByte((SegmentedDataLength >> 16) & 0xff),
							Convert.ToByte((SegmentedDataLength >> 24) & 0xff)
						});
					data.InsertRange(0, objInfo);

					//insert type
					data.Insert(0, requestType);
					data.InsertRange(0, new byte[] 
						{
							(byte)((ModifiedMessageId >> 24) & 0xff) ,
							(byte)((ModifiedMessageId >> 16) & 0xff) ,
							(byte)((ModifiedMessageId >> 8) & 0xff) ,
							(byte)(ModifiedMessageId & 0xff)
						});
				}
				else if(reqType != null && reqType == REQUESTTYPE_DOWNLOAD_SEGMENT)
				{
					Log("Request Type= download segment", Logger.LAYER);
					// A segment frame has room for 7 data bytes after the command byte.
					if(data.Count > 7) throw new LanbeniaException("data length is " + data.Count + " but should be less than 8", LanbeniaException.ExceptionCause.Unspecified);

					UInt32 ModifiedMessageId = Convert.ToUInt32(layerAttributes.Get(LayerAttributes.typeConfig, CONFIG_MESSAGE_ID)) + Convert.ToUInt32(layerAttributes.Get(LayerAttributes.typeConfig, CONFIG_NODE_ID));
					byte requestType = 0;
					requestType |= 0x00;//segmented download
					// The toggle bit sits at bit 4. The configured value must parse as a byte, and
					// only 0 or 1 keeps the other bits intact.
					requestType |= Convert.ToByte(Convert.ToByte(layerAttributes.Get(LayerAttributes.typeConfig, CONFIG_TOGGLE_BIT)) << 4);
					// Bits 1-3 hold the number of unused bytes out of 7. With 3 data bytes, n = 4,
					// giving 0x08.
					requestType |= Convert.ToByte(((7 - data.Count) << 1));
					// Bit 0 marks the last segment. The configured text must be a number, 0 or 1.
					requestType |= Convert.ToByte(layerAttributes.Get(LayerAttributes.typeConfig, CONFIG_LAST_SEGMENT));

					//fill with 0
					for(int i = data.Count + 1; i < 8; ++i)
					{
						data.Add(0x00);
					}

					//insert type
					data.Insert(0, requestType);
					data.InsertRange(0, new byte[] 
						{
							(byte)((ModifiedMessageId >> 24) & 0xff) ,
							(byte)((ModifiedMessageId >> 16) & 0xff) ,
							(byte)((ModifiedMessageId >> 8) & 0xff) ,
							(byte)(ModifiedMessageId & 0xff)
						});
				}
				else if (reqType != null && reqType == REQUESTTYPE_UPLOAD_SEGMENT)
				{
					Log("Request Type= upload segment", Logger.LAYER);

					UInt32 ModifiedMessageId = Convert.ToUInt32(layerAttributes.Get(LayerAttributes.typeConfig, CONFIG_MESSAGE_ID)) + Convert.ToUInt32(layerAttributes.Get(LayerAttributes.typeConfig, CONFIG_NODE_ID));
					byte requestType = 0;
					// 0x60 requests the next upload segment. Only the toggle bit, at bit 4, varies
					// between requests.
					requestType |= 0x60;//segmented upload
					requestType |= Convert.ToByte(Convert.ToByte(layerAttributes.Get(LayerAttributes.typeConfig, CONFIG_TOGGLE_BIT)) << 4);

					//fill with 0
					for (int i = data.Count + 1; i < 8; ++i)
					{
						data.Add(0x00);
					}

					//insert type
					data.Insert(0, requestType);
					data.InsertRange(0, new byte[]
					    {
							(byte)((ModifiedMessageId >> 24) & 0xff) ,
							(byte)((ModifiedMessageId >> 16) & 0xff) ,
							(byte)((ModifiedMessageId >> 8) & 0xff) ,
							(byte)(ModifiedMessageId & 0xff)
					    });
				}
				else
				    throw new LanbeniaException("invalid request type \"" + layerAttributes.Get(LayerAttributes.typeConfig, CONFIG_REQUESTTYPE)+"\"", LanbeniaException.ExceptionCause.Unspecified);
			}
	    }
		/// <summary>
		/// Remove data, according to the internal layer configuration
		/// </summary>
		/// <param name="data">a list of bytes where the data will be removed</param>
		/// <param name="stackAttributes">a stack of attributes per layer. It will be used according to priority of attributes</param>
		protected override void RemoveData(ref List<byte> data, ref LayerAttributes[] stackAttributes)
		{
			Log("", Logger.LAYER);
			if(data.Count < 4) throw new LanbeniaException("data length is " + data.Count + " but must be 4 or more", LanbeniaException.ExceptionCause.Unspecified);
			// The first four bytes are the identifier, most significant byte first, matching the
			// way AddData writes it.
			UInt32 identifier = Convert.ToUInt32((data[0] << 24) |(data[1] << 16) | (data[2] << 8) | data[3]);
			stackAttributes[LayerId].Set(LayerAttributes.typeInfo, INFO_IDENTIFIER, identifier.ToString());
			Log("identifier= 0x" + identifier.ToString("X"), Logger.LAYER);
			// The message type is reset on every reply, so a boot-up flag from an earlier frame
			// does not persist.
			stackAttributes[LayerId].Set(LayerAttributes.typeInfo, INFO_MESSAGE_TYPE, MESSAGETYPE_UNSPECIFIED);

			// A boot-up notice arrives on 0x700 plus the node id. It is accepted at any length of
			// 4 or more bytes, and no further fields are read from it. The subtraction is
			// unsigned, so an identifier below the node id wraps around and cannot equal 0x700.
			if(identifier - Convert.ToUInt32(stackAttributes[LayerId].Get(LayerAttributes.typeConfig, CONFIG_NODE_ID)) == 0x700)
			{
				Log("Bootup message detected", Logger.LAYER);
				stackAttributes[LayerId].Set(LayerAttributes.typeInfo, INFO_MESSAGE_TYPE, MESSAGETYPE_BOOTUP);
				return;
			}
			else if(data.Count != 12) 
                throw new LanbeniaException("data length is " + data.Count + " but must be 12", LanbeniaException.ExceptionCause.Unspecified);

			// Command byte 0x80 is an abort. The device reports the reason in the four data bytes.
			if (data[4] == 0x80)
			{
				//error from device!
				Log("Error occurred", Logger.LAYER);
				// The abort code is read least significant byte first from bytes 8-11.
				// BitConverter follows the machine byte order, so this matches the frame on
				// little-endian hosts.
				UInt32 error = BitConverter.ToUInt32(data.GetRange(8, 4).ToArray(), 0);
				string CANStringError;
				// Codes that have no case here, including ones defined in the enum, fall to the
				// default text.
				switch ((CanErrorCodes)error)
				{
					case CanErrorCodes.ABORT_NOERROR:
						{
							CANStringError = "No error";
							break;
						}
					case CanErrorCodes.ABORT_TOGGLE_BIT_NOT_CHANGED:
						{
							CANStringError = "CANopen: Toggle bit not changed";
							break;
						}
					case CanErrorCodes.ABORT_COMMAND_SPECIFIER_UNKNOWN:
						{
							CANStringError = "CANopen: Command Specifier unknown";
							break;
						}
					case CanErrorCodes.ABORT_UNSUPPORTED_ACCESS:
						{
							CANStringError = "CANopen: Unsupported access";
							break;
						}
					case CanErrorCodes.ABORT_READ_ONLY_ENTRY:
						{
							CANStringError = "CANopen: Write on a read only object";
							break;
						}
					case CanErrorCodes.ABORT_OBJECT_NOT_EXISTING:
						{
							CANStringError = "CANopen: tried to access object that does not exist";
							break;
						}
					case CanErrorCodes.ABORT_MAPPED_OBJECTS_EXCEED_PDO:
						{
							CANStringError = "CANopen: PDO Mapping exceed size of pdo (max. 8 byte)";
							break;
						}
					case CanErrorCodes.ABORT_PARAM_LENGTH_ERROR:
						{
							CANStringError = "CANopen: Parameter length wrong";
							break;
						}
					case CanErrorCodes.ABORT_PARAM_LENGTH_TOO_LONG:
						{
							CANStringError = "CANopen: Parameter length too long";
							break;
						}
					case CanErrorCodes.ABORT_PARAM_LENGTH_TOO_SHORT:
						{
							CANStringError = "CANopen: Parameter length too short";
							break;
						}
					case CanErrorCodes.ABORT_SUBINDEX_NOT_EXISTING:
						{
							CANStringError = "CANopen: subindex doe not exist";
							break;
						}
					case CanErrorCodes.ABORT_WRITE_ONLY_ENTRY:
						{
							CANStringError = "CANopen: Read a write only object";
							break;
						}
					case CanErrorCodes.ABORT_VALUE_TOO_GREAT:
						{
							CANStringError = "CANopen: Value too big";
							break;
						}
					case CanErrorCodes.ABORT_VALUE_TOO_SMALL:
						{
							CANStringError = "CANopen: value too small";
							break;
						}
					case CanErrorCodes.ABORT_GENERAL_ERROR:
						{
							CANStringError = "CANopen: Generic Error";
							break;
						}
					case CanErrorCodes.ABORT_DATA_CANNOT_BE_READ_OR_STORED_IN_THIS_STATE:
						{
							CANStringError = "CANopen: Data cannot be read or stored in this state";
							break;
						}
					default:
						{
							CANStringError = "CANopen: Generic Error";
							break;
						}
				}

				Log("The error is: " + CANStringError, Logger.LAYER);
				// Only a read of a write-only object gets its own exception cause, so callers can
				// tell it apart. Every other abort is thrown as Unspecified.
				if(error == (int)CanErrorCodes.ABORT_WRITE_ONLY_ENTRY)
					throw new LanbeniaException(CANStringError, LanbeniaException.ExceptionCause.ReadAWriteOnlyObject);
				else
					throw new LanbeniaException(CANStringError, LanbeniaException.ExceptionCause.Unspecified);
			}

			// The server command specifier is the top three bits of the command byte. Here 3 means
			// an initiate download reply, 2 an initiate upload reply, 1 a download segment reply
			// and 0 an upload segment reply.
			byte serverCommandSpecifier = Convert.ToByte((data[4] >> 5) & 7);
			if (serverCommandSpecifier == 0x03)
			{
				//download answer
				Log("server command specifier= " + serverCommandSpecifier + " (initiate download response)", Logger.LAYER);
				ushort index = Convert.ToUInt16((data[6] << 8) | data[5]);
				stackAttributes[LayerId].Set(LayerAttributes.typeInfo, INFO_INDEX, index.ToString());
				stackAttributes[LayerId].Set(LayerAttributes.typeInfo, INFO_SUBINDEX, data[7].ToString());
				Log("index= 0x" + index.ToString("X2"), Logger.LAYER);
				Log("subindex= " + data[7], Logger.LAYER);
                return;
			}
			else if (serverCommandSpecifier == 0x02)
			{
				//upload answer
				Log("server command specifier= " + serverCommandSpecifier + " (initiate upload response)", Logger.LAYER);
				ushort index = Convert.ToUInt16((data[6] << 8) | data[5]);
				stackAttributes[LayerId].Set(LayerAttributes.typeInfo, INFO_INDEX, index.ToString());
				stackAttributes[LayerId].Set(LayerAttributes.typeInfo, INFO_SUBINDEX, data[7].ToString());
				byte expedited = Convert.ToByte((data[4] >> 1) & 1);//e : transfer type (0= normal transfer, 1= expedited transfer)
				byte sizeIndicator = Convert.ToByte((data[4]) & 1);//s : size indicator (0 = data set size is not indicated, 1= data set size is indicated)
                Log("transferType= " + (expedited == 0 ? "0 (normal)" : "1 (expedited)"), Logger.LAYER);
                stackAttributes[LayerId].Set(LayerAttributes.typeInfo, INFO_TRANSFER_TYPE, expedited == 0 ? TRANSFER_TYPE_NORMAL:TRANSFER_TYPE_EXPEDITED);
				Log("sizeIndicator= " + (sizeIndicator == 0 ? "0 (not indicated)" : "1 (indicated)"), Logger.LAYER);

				// The length is decoded only when the reply is expedited with its size indicated.
				// Otherwise all four data bytes are taken as the value.
				if (sizeIndicator == 1 && expedited == 1)
				{
					//n = data length: indicates the number of bytes in the data part of the message that do not contain SDO data (4-N bytes in data are not used). This data set does not contain the length if e=0.
					byte length = Convert.ToByte((data[4] >> 2) & 3);
					// The field holds the number of unused bytes, so the value length is 4 minus
					// n. A command byte of 0x4B gives n = 2 and length 2.
					length = Convert.ToByte(4 - length);
					UInt32 value32 = 0;
					for (int j = 0; j < length; ++j)
					{
						// Value bytes are assembled least significant first, starting at frame
						// byte 8.
						value32 |= Convert.ToUInt32(((UInt32)data[j + 4 + 4] << (j * 8)));
					}
					Log("data length= " + length, Logger.LAYER);
					Log("index= 0x" + index.ToString("X2"), Logger.LAYER);
					Log("subindex= " + data[7], Logger.LAYER);
					Log("data= " + value32 + " (= 0x" + value32.ToString("X") + ")", Logger.LAYER);
					stackAttributes[LayerId].Set(LayerAttributes.typeInfo, INFO_READOUT_VALUE, value32.ToString());
					stackAttributes[LayerId].Set(LayerAttributes.typeInfo, INFO_ENTRY_LENGTH, length.ToString());
				}
				else
				{
					// When no size is given, the four bytes are read in machine byte order. In a
					// normal transfer they can hold a size rather than a value.
					UInt32 value32 = BitConverter.ToUInt32(data.GetRange(8, 4).ToArray(), 0);
					Log("data length= " + "not indicated", Logger.LAYER);
					Log("index= 0x" + index.ToString("X2"), Logger.LAYER);
					Log("subindex= " + data[7], Logger.LAYER);
					Log("data= " + value32 + " (= 0x" + value32.ToString("X") + ")", Logger.LAYER);
					stackAttributes[LayerId].Set(LayerAttributes.typeInfo, INFO_READOUT_VALUE, value32.ToString());
				}
				return;
			}
			else if (serverCommandSpecifier == 0x01)
			{
				Log("server command specifier= " + serverCommandSpecifier + " (segmented download response)", Logger.LAYER);
				byte toggleBit = Convert.ToByte((data[4] >> 4) & 1);
				Log("toggle bit= " + toggleBit.ToString(), Logger.LAYER);
				return;
			}
			else if (serverCommandSpecifier == 0x00)
			{
				Log("server command specifier= " + serverCommandSpecifier + " (segmented upload response)", Logger.LAYER);
				byte toggleBit = Convert.ToByte((data[4] >> 4) & 1);
				Log("toggle bit= " + toggleBit.ToString(), Logger.LAYER);
				byte lastSegment = Convert.ToByte((data[4]) & 1);
				stackAttributes[LayerId].Set(LayerAttributes.typeInfo, INFO_LAST_SEGMENT, lastSegment == 0 ? "false" : "true");
				Log("last segment= " + (lastSegment == 0 ? "false" : "true"), Logger.LAYER);

				//Extract some additional info
				byte n = Convert.ToByte((data[4] >> 1) & 7);
				Log("n= " + n, Logger.LAYER);
				stackAttributes[LayerId].Set(LayerAttributes.typeInfo, INFO_INVALID_DATA, n.ToString());
				// All seven segment bytes are always stored, padding included.
				stackAttributes[LayerId].Set(LayerAttributes.typeInfo, INFO_READOUT_1, data[5].ToString());
				stackAttributes[LayerId].Set(LayerAttributes.typeInfo, INFO_READOUT_2, data[6].ToString());
				stackAttributes[LayerId].Set(LayerAttributes.typeInfo, INFO_READOUT_3, data[7].ToString());
				stackAttributes[LayerId].Set(LayerAttributes.typeInfo, INFO_READOUT_4, data[8].ToString());
				stackAttributes[LayerId].Set(LayerAttributes.typeInfo, INFO_READOUT_5, data[9].ToString());
				stackAttributes[LayerId].Set(LayerAttributes.typeInfo, INFO_READOUT_6, data[10].ToString());
				stackAttributes[LayerId].Set(LayerAttributes.typeInfo, INFO_READOUT_7, data[11].ToString());
				return;
			}
		    else throw new LanbeniaException("invalid serverCommandSpecifier \"" + serverCommandSpecifier + "\"", LanbeniaException.ExceptionCause.Unspecified);
		}

		
		protected override void SetConfiguration(ConfigurationValues config){}
		protected override ConfigurationTypes GetConfiguration(){return null;}
		#endregion
		#endregion
	}
}
