/*
 * Reads and writes object dictionary entries of one CAN node by SDO transfers through a
 * single-layer stack. Each access first writes the request details (index, subindex, node id,
 * request type, transfer type, message id) into the LayerCan parameters of mStack, then calls
 * Send, then reads the response fields back through GetInfo. These parameters stay on the stack
 * between calls, so each request sets every value it depends on before sending. Writes of unknown
 * length do a read first to learn the entry size. Node id and retry count come from
 * SetConfiguration and must be set before any access.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace Lanbenia
{
    class OdAccessCanIxxat : OdAccess
    {
        #region member variables
        /// <summary>
        /// Both values are zero until SetConfiguration runs; maximalSendingAttemptsOdAccess is
        /// passed to every Send call.
        /// </summary>
        UInt32 mNodeId;
        UInt16 maximalSendingAttemptsOdAccess;
        #endregion

        /// <summary>
        /// Registers the hardware and the stack as submodules through AddModule, and puts one
        /// LayerCan at position 0 so that every LAYER_NAME parameter set below reaches that layer.
        /// </summary>
        public OdAccessCanIxxat()
        {
            mHardware = (Hardware)AddModule(new HardwareCanIxxat());
            Stack stack = new Stack(1, mHardware);
            stack.AddLayer(new LayerCan(0), 0);
            mStack = (Stack)AddModule(stack);
        }

        #region OdAccess Methods

        /// <summary>
        /// Depends on a side effect: the upload done by OdRead leaves the entry length in the
        /// layer's info, and the value read is discarded. Any exception from OdRead propagates,
        /// including a non-expedited answer and a write-only object.
        /// </summary>
        public override Byte GetOdEntryLengthInByte(UInt16 index, Byte subindex)
        {
            // Read the Object to get the entryLength for it
            OdRead(index, subindex);

            return Convert.ToByte(mStack.GetInfo(LayerCan.LAYER_NAME, LayerCan.INFO_ENTRY_LENGTH));
        }

        /// <summary>
        /// With a length of 0, the entry size is first learned by reading the entry; a nonzero
        /// length skips that read and sends at once as an expedited download.
        /// </summary>
        public override void OdWrite(UInt16 index, Byte subindex, Int64 value, Byte lengthInByte = 0)
        {
            if (lengthInByte == 0)
            {
                try
                {
                    lengthInByte = GetOdEntryLengthInByte(index, subindex);
                }
                catch (LanbeniaException err)
                {
                    // A write-only entry cannot be read to learn its size, so widths 1, 2 and 4
                    // are tried in that order until one write succeeds. Each nested call passes a
                    // nonzero length, so it never comes back into this branch. Any other exception
                    // from the read is rethrown unchanged.
                    if (err.GetExceptionCause == LanbeniaException.ExceptionCause.ReadAWriteOnlyObject)
                    {
                        LanbeniaException err1 = null, err2 = null, err3 = null;
                        bool success = false;
                        try
                        {
                            OdWrite(index, subindex, value, 1);
                            success = true;
                        }
                        catch (LanbeniaException err_1)
                        {
                            err1 = err_1;
                            success = false;
                            try
                            {
                                OdWrite(index, subindex, value, 2);
                                success = true;
                            }
                            catch (LanbeniaException err_2)
                            {
                                err2 = err_2;
                                success = false;
                                try
                                {
                                    OdWrite(index, subindex, value, 4);
                                    success = true;
                                }
                                catch (LanbeniaException err_3)
                                {
                                    err3 = err_3;
                                    success = false;
                                }
                            }
                        }
                        // When all three attempts fail and two of the caught exceptions compare
                        // equal, the third one is thrown. Otherwise the exception from the 4-byte
                        // attempt is thrown.
                        if (success == false)
                        {
                            if (err1 == err2)
                                throw err3;
                            if (err2 == err3)
                                throw err1;
                            if (err3 == err1)
                                throw err2;
                            throw err3;
                        }
                        return;
                    }
                    throw;
                }
            }

            // Every parameter is set on each call, because values left over from an earlier read
            // or array transfer would otherwise change this request.
            mStack.SetLayerParameters(LayerCan.LAYER_NAME, LayerCan.CONFIG_INDEX, index.ToString());
            mStack.SetLayerParameters(LayerCan.LAYER_NAME, LayerCan.CONFIG_SUBINDEX, subindex.ToString());
            mStack.SetLayerParameters(LayerCan.LAYER_NAME, LayerCan.CONFIG_ENTRY_LENGTH, lengthInByte.ToString());
            mStack.SetLayerParameters(LayerCan.LAYER_NAME, LayerCan.CONFIG_NODE_ID, mNodeId.ToString());
            mStack.SetLayerParameters(LayerCan.LAYER_NAME, LayerCan.CONFIG_PROTOCOL_TYPE, LayerCan.PROTOCOLTYPE_SDO);
            mStack.SetLayerParameters(LayerCan.LAYER_NAME, LayerCan.CONFIG_REQUESTTYPE, LayerCan.REQUESTTYPE_DOWNLOAD_INITIATE);
            mStack.SetLayerParameters(LayerCan.LAYER_NAME, LayerCan.CONFIG_TRANSFER_TYPE, LayerCan.TRANSFER_TYPE_EXPEDITED);
            mStack.SetLayerParameters(LayerCan.LAYER_NAME, LayerCan.CONFIG_MESSAGE_ID, 0x600.ToString());// COB-ID
            // For example, a length of 2 and a value of 0x1234 send the bytes 12 34; the hex
            // string is built only for the debug log.
            List<Byte> buffer = ConvertInt64ToListOfByte(value, lengthInByte);
            string bufferContent = "";
            for (int i = 0; i < buffer.Count; i++)
            {
                bufferContent += buffer[i].ToString("X2") + " ";
            }
            Log("Send " + buffer.Count + " Byte to " + index.ToString("X4") + ":" + subindex.ToString() + " : " + bufferContent, Logger.DEBUG_CAN);
            mStack.Send(buffer, maximalSendingAttemptsOdAccess, true, true);
        }

        /// <summary>
        /// Sends an upload initiate with an empty payload, then takes the entry value that the
        /// layer reports. Only expedited answers, which carry the value directly, are handled. The
        /// lengthInByte argument does not affect the request.
        /// </summary>
        public override UInt32 OdRead(UInt16 index, Byte subindex, Byte lengthInByte = 0)
        {
            Log("Read: " + index.ToString("X4") + ":" + subindex.ToString(), Logger.DEBUG_CAN);

            mStack.SetLayerParameters(LayerCan.LAYER_NAME, LayerCan.CONFIG_INDEX, index.ToString());
            mStack.SetLayerParameters(LayerCan.LAYER_NAME, LayerCan.CONFIG_SUBINDEX, subindex.ToString());
            mStack.SetLayerParameters(LayerCan.LAYER_NAME, LayerCan.CONFIG_NODE_ID, mNodeId.ToString());
            mStack.SetLayerParameters(LayerCan.LAYER_NAME, LayerCan.CONFIG_PROTOCOL_TYPE, LayerCan.PROTOCOLTYPE_SDO);
            mStack.SetLayerParameters(LayerCan.LAYER_NAME, LayerCan.CONFIG_REQUESTTYPE, LayerCan.REQUESTTYPE_UPLOAD_INITIATE);
            mStack.SetLayerParameters(LayerCan.LAYER_NAME, LayerCan.CONFIG_MESSAGE_ID, 0x600.ToString());// COB-ID
            mStack.Send(new List<byte>(), maximalSendingAttemptsOdAccess, true, true);

            // GetInfo returns strings, so the transfer type is compared as text and the readout is
            // parsed with Convert.ToUInt32.
            if (mStack.GetInfo(LayerCan.LAYER_NAME, LayerCan.INFO_TRANSFER_TYPE) == LayerCan.TRANSFER_TYPE_EXPEDITED)
            {
                List<byte> buffer = new List<byte>();
                UInt32 answer = Convert.ToUInt32(mStack.GetInfo(LayerCan.LAYER_NAME, LayerCan.INFO_READOUT_VALUE));

                // These bytes are listed most significant first and are used only for the log
                // line.
                buffer.Add(Convert.ToByte((answer >> 24) & 0xFF));
                buffer.Add(Convert.ToByte((answer >> 16) & 0xFF));
                buffer.Add(Convert.ToByte((answer >> 8) & 0xFF));
                buffer.Add(Convert.ToByte(answer & 0xFF));

                string bufferContent = "";
                for (int i = 0; i < buffer.Count; i++)
                {
                    bufferContent += buffer[i].ToString("X2") + " ";
                }
                Log("Received " + buffer.Count + " Byte from " + index.ToString("X4") + ":" + subindex.ToString() + " : " + bufferContent, Logger.DEBUG_CAN);

                return answer;
            }
            throw new LanbeniaException("this function is for expedited upload only!", LanbeniaException.ExceptionCause.Unspecified);
        }
        #endregion

        /// <summary>
        /// Reads the two keys declared by GetConfiguration, each prefixed with
        /// mConfigurationPrefix.
        /// </summary>
        protected override void SetConfiguration(ConfigurationValues config)
        {
            mNodeId = config.GetAsUInt32(mConfigurationPrefix + "nodeId");
            maximalSendingAttemptsOdAccess = config.GetAsUInt16(mConfigurationPrefix + "maximalSendingAttemptsOdAccess");
        }

        /// <summary>
        /// Declares the keys that SetConfiguration reads. The attempts key defaults to "5", and
        /// nodeId has an empty default, so it has to be supplied.
        /// </summary>
        protected override ConfigurationTypes GetConfiguration()
        {
            ConfigurationTypes config = new ConfigurationTypes();
            config.AddConfig(mConfigurationPrefix + "nodeId", "UInt16", "");
            config.AddConfig(mConfigurationPrefix + "maximalSendingAttemptsOdAccess", "UInt16", "5");
            return config;
        }

        /// <summary>
        /// Starts a normal (segmented) download by sending the initiate request with the whole data
        /// list, then sends the data again in segments of up to 7 bytes.
        /// </summary>
        public override void OdWriteArray(UInt16 index, Byte subindex, List<Byte> data)
        {
            mStack.SetLayerParameters(LayerCan.LAYER_NAME, LayerCan.CONFIG_NODE_ID, mNodeId.ToString());
            mStack.SetLayerParameters(LayerCan.LAYER_NAME, LayerCan.CONFIG_PROTOCOL_TYPE, LayerCan.PROTOCOLTYPE_SDO);
            mStack.SetLayerParameters(LayerCan.LAYER_NAME, LayerCan.CONFIG_REQUESTTYPE, LayerCan.REQUESTTYPE_DOWNLOAD_INITIATE);

            mStack.SetLayerParameters(LayerCan.LAYER_NAME, LayerCan.CONFIG_TRANSFER_TYPE, LayerCan.TRANSFER_TYPE_NORMAL);

            mStack.SetLayerParameters(LayerCan.LAYER_NAME, LayerCan.CONFIG_MESSAGE_ID, 0x600.ToString());// COB-ID
            mStack.SetLayerParameters(LayerCan.LAYER_NAME, LayerCan.CONFIG_INDEX, index.ToString());
            mStack.SetLayerParameters(LayerCan.LAYER_NAME, LayerCan.CONFIG_SUBINDEX, subindex.ToString());

            string bufferContent = "";
            for (int i = 0; i < data.Count; i++)
            {
                bufferContent += data[i].ToString("X2") + " ";
            }
            Log("Send " + data.Count + " Byte to " + index.ToString("X4") + ":" + subindex.ToString() + " : " + bufferContent, Logger.DEBUG_CAN);
            mStack.Send(data, maximalSendingAttemptsOdAccess, true, true);

            String toggleBit = "0";

            // For example, 16 bytes give segments starting at 0, 7 and 14 of sizes 7, 7 and 2, and
            // only the last has lastSegment "1". With 14 bytes, the second segment ends exactly at
            // the count and is marked last. Empty data sends no segments.
            for (int i = 0; i < data.Count; i += 7)
            {
                String lastSegment = "0";
                List<byte> segment = new List<byte>();
                for (int j = 0; j < 7; j++)
                {
                    segment.Add(data[i + j]);
                    if ((i + j + 1) == data.Count)
                    {
                        lastSegment = "1";
                        break;
                    }
                }
                // Index and subindex are not set again here; the values set before the initiate
                // are still in place on the stack.
                mStack.SetLayerParameters(LayerCan.LAYER_NAME, LayerCan.CONFIG_NODE_ID, mNodeId.ToString());
                mStack.SetLayerParameters(LayerCan.LAYER_NAME, LayerCan.CONFIG_PROTOCOL_TYPE, LayerCan.PROTOCOLTYPE_SDO);
                mStack.SetLayerParameters(LayerCan.LAYER_NAME, LayerCan.CONFIG_REQUESTTYPE, LayerCan.REQUESTTYPE_DOWNLOAD_SEGMENT);
                mStack.SetLayerParameters(LayerCan.LAYER_NAME, LayerCan.CONFIG_MESSAGE_ID, 0x600.ToString());// COB-ID
                mStack.SetLayerParameters(LayerCan.LAYER_NAME, LayerCan.CONFIG_TOGGLE_BIT, toggleBit);
                mStack.SetLayerParameters(LayerCan.LAYER_NAME, LayerCan.CONFIG_LAST_SEGMENT, lastSegment);
                mStack.Send(segment, maximalSendingAttemptsOdAccess, true, true);
                // The toggle bit alternates 0, 1, 0, … across segments, starting from 0.
                toggleBit = toggleBit == "0" ? "1" : "0";
            }
        }

        /// <summary>
        /// Handles both answer forms of an upload. An expedited answer is returned at once as 4
        /// bytes. Otherwise the announced size is read and segments are requested until the device
        /// marks the last one.
        /// </summary>
        public override List<Byte> OdReadArray(UInt16 index, Byte subindex)
        {
            Log("Read: " + index.ToString("X4") + ":" + subindex.ToString(), Logger.DEBUG_CAN);

            mStack.SetLayerParameters(LayerCan.LAYER_NAME, LayerCan.CONFIG_INDEX, index.ToString());
            mStack.SetLayerParameters(LayerCan.LAYER_NAME, LayerCan.CONFIG_SUBINDEX, subindex.ToString());
            mStack.SetLayerParameters(LayerCan.LAYER_NAME, LayerCan.CONFIG_NODE_ID, mNodeId.ToString());
            mStack.SetLayerParameters(LayerCan.LAYER_NAME, LayerCan.CONFIG_PROTOCOL_TYPE, LayerCan.PROTOCOLTYPE_SDO);
            mStack.SetLayerParameters(LayerCan.LAYER_NAME, LayerCan.CONFIG_REQUESTTYPE, LayerCan.REQUESTTYPE_UPLOAD_INITIATE);
            mStack.SetLayerParameters(LayerCan.LAYER_NAME, LayerCan.CONFIG_MESSAGE_ID, 0x600.ToString());// COB-ID
            mStack.Send(new List<byte>(), maximalSendingAttemptsOdAccess, true, true);

            if (mStack.GetInfo(LayerCan.LAYER_NAME, LayerCan.INFO_TRANSFER_TYPE) == LayerCan.TRANSFER_TYPE_EXPEDITED)
            {
                List<byte> buffer = new List<byte>();
                UInt32 answer = Convert.ToUInt32(mStack.GetInfo(LayerCan.LAYER_NAME, LayerCan.INFO_READOUT_VALUE));

                // Unlike OdRead's log, these bytes go least significant first, and all 4 are
                // always returned whatever the entry's real length.
                buffer.Add(Convert.ToByte((answer) & 0xFF));
                buffer.Add(Convert.ToByte((answer >> 8) & 0xFF));
                buffer.Add(Convert.ToByte((answer >> 16) & 0xFF));
                buffer.Add(Convert.ToByte((answer >> 24) & 0xFF));

                string bufferContent = "";
                for (int i = 0; i < buffer.Count; i++)
                {
                    bufferContent += buffer[i].ToString("X2") + " ";
                }
                Log("Received " + buffer.Count + " Byte from " + index.ToString("X4") + ":" + subindex.ToString() + " : " + bufferContent, Logger.DEBUG_CAN);

                return buffer;
            }

            // For a segmented answer, the readout value holds the total byte count that the device
            // announced in its initiate response.
            UInt32 size = Convert.ToUInt32(mStack.GetInfo(LayerCan.LAYER_NAME, LayerCan.INFO_READOUT_VALUE));
            String toggleBit = "0";
            List<byte> total = new List<byte>();
            // Each pass requests one segment with the current toggle bit and always appends 7
            // bytes, including unused trailing ones.
            do
            {
                mStack.SetLayerParameters(LayerCan.LAYER_NAME, LayerCan.CONFIG_NODE_ID, mNodeId.ToString());
                mStack.SetLayerParameters(LayerCan.LAYER_NAME, LayerCan.CONFIG_PROTOCOL_TYPE, LayerCan.PROTOCOLTYPE_SDO);
                mStack.SetLayerParameters(LayerCan.LAYER_NAME, LayerCan.CONFIG_REQUESTTYPE, LayerCan.REQUESTTYPE_UPLOAD_SEGMENT);
                mStack.SetLayerParameters(LayerCan.LAYER_NAME, LayerCan.CONFIG_MESSAGE_ID, 0x600.ToString());// COB-ID

                mStack.SetLayerParameters(LayerCan.LAYER_NAME, LayerCan.CONFIG_TOGGLE_BIT, toggleBit);
                mStack.Send(new List<byte>(), maximalSendingAttemptsOdAccess, true, true);
                toggleBit = toggleBit == "0" ? "1" : "0";

                total.Add(Convert.ToByte(mStack.GetInfo(LayerCan.LAYER_NAME, LayerCan.INFO_READOUT_1)));
                total.Add(Convert.ToByte(mStack.GetInfo(LayerCan.LAYER_NAME, LayerCan.INFO_READOUT_2)));
                total.Add(Convert.ToByte(mStack.GetInfo(LayerCan.LAYER_NAME, LayerCan.INFO_READOUT_3)));
                total.Add(Convert.ToByte(mStack.GetInfo(LayerCan.LAYER_NAME, LayerCan.INFO_READOUT_4)));
                total.Add(Convert.ToByte(mStack.GetInfo(LayerCan.LAYER_NAME, LayerCan.INFO_READOUT_5)));
                total.Add(Convert.ToByte(mStack.GetInfo(LayerCan.LAYER_NAME, LayerCan.INFO_READOUT_6)));
                total.Add(Convert.ToByte(mStack.GetInfo(LayerCan.LAYER_NAME, LayerCan.INFO_READOUT_7)));
                // On the last segment, the number of invalid trailing bytes the layer reports is
                // removed. For example, with a size of 10, two segments give 14 bytes, and
                // removing 4 invalid bytes leaves 10.
                if (mStack.GetInfo(LayerCan.LAYER_NAME, LayerCan.INFO_LAST_SEGMENT) == "true")
                {
                    for (int i = 0; i < Convert.ToInt32(mStack.GetInfo(LayerCan.LAYER_NAME, LayerCan.INFO_INVALID_DATA)); i++)
                    {
                        total.RemoveAt(total.Count - 1);
                    }

                    string bufferContent = "";
                    for (int i = 0; i < total.Count; i++)
                    {
                        bufferContent += total[i].ToString("X2") + " ";
                    }
                    Log("Received " + total.Count + " Byte from " + index.ToString("X4") + ":" + subindex.ToString() + " : " + bufferContent, Logger.DEBUG_CAN);

                    // Fewer bytes than announced are still returned; only more bytes than
                    // announced count as an error.
                    if (total.Count > size)
                    {
                        throw new LanbeniaException("expected answer length was " + size + ", but received answer length is " + total.Count, LanbeniaException.ExceptionCause.Unspecified);
                    }
                    else
                    {
                        return total;
                    }
                }
            } while (total.Count <= size);
            // Reached when the byte count passes the announced size before any segment is marked
            // last; for example, a size of 10 with two non-final segments gives 14.
            throw new LanbeniaException("expected answer length was " + size + ", but received answer length is " + total.Count + " and CAN-Device is still sending data", LanbeniaException.ExceptionCause.Unspecified);
        }

        /// <summary>
        /// Decodes the bytes from OdReadArray as ASCII, in which any byte above 0x7F becomes '?'.
        /// </summary>
        public override String OdReadString(UInt16 index, Byte subindex)
        {
            return Encoding.ASCII.GetString(OdReadArray(index, subindex).ToArray());
        }
    }
}
