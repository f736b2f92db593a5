using System;
using System.Collections.Generic;
using System.Threading;
using Ixxat.Vci3;
using Ixxat.Vci3.Bal;
using Ixxat.Vci3.Bal.Can;
using Ixxat.Vci3.ValueTables;

namespace Lanbenia
{
	/// <summary>
	/// Implements the Hardware primitives over an IXXAT CAN adapter through the VCI .NET API.
	/// MyOpen picks an adapter, either the only one or the one whose serial matches, and then opens
	/// socket 0 with a reader, a writer, an event and a bus controller at the configured bitrate.
	/// Frames cross the Hardware interface as byte lists. Each list holds a 4-byte big-endian
	/// identifier followed by up to 8 data bytes, and MySend and IReceive use the same layout.
	/// Receiving keeps only replies from the configured node and skips other traffic within the
	/// receive timeout.
	/// </summary>
	class HardwareCanIxxat : Hardware
	{
		#region PRIVATE
		#region ATTRIBUTES
		#region CONFIGURATION
		String mAdapterSerial = "";
		/// <summary>
		/// Used in milliseconds by IReceive. Its configured default is 2000.
		/// </summary>
		uint receiveTimeout;
		uint transmitTimeout;
		uint mBitrate;
		/// <summary>
		/// This node ID selects which identifiers IReceive accepts: 0x580 plus the ID, and, if
		/// bootupMessageIsValid is set, 0x700 plus the ID.
		/// </summary>
		uint mNodeId;
		bool bootupMessageIsValid;
		#endregion
		#region TMP
		/// <summary>
		/// One stopwatch per instance, restarted on each pass of IReceive to measure how long the
		/// wait for one frame took.
		/// </summary>
		System.Diagnostics.Stopwatch stopwatch = new System.Diagnostics.Stopwatch();
		#endregion
		#region STANDARD
		IVciDevice mDevice = null;
		ICanControl mCanCtl = null;
		ICanChannel mCanChn = null;
		ICanMessageWriter mWriter = null;
		ICanMessageReader mReader = null;
		/// <summary>
		/// Each instance has its own event, assigned to its reader by InitSocket.
		/// </summary>
		AutoResetEvent mRxEvent;
		#endregion
		#endregion
		#endregion

		#region ABSTRACT
        protected override void MyOpen()
        {
            try
            {
                SelectDevice();
                InitSocket(0);
            }
            catch (Exception e)
            {
                // An error whose message mentions vcinet4 is replaced by a plain Exception with an
                // API update hint. Any other error is rethrown as it is.
                if (e.Message.Contains("vcinet4"))
                {
                    throw new Exception("Please update to \"VCI V3 .NET API 3.5.38.0\" or higher!\r\nCan be found here: \"http://www.ixxat.com/support/file-and-documents-download/drivers/vci-v3-driver-download\"\r\nCause: " + e.Message);
                }
                else
                {
                    throw e;
                }
            }
        }
        protected override void MyClose()
        {
            // Disposal goes from the reader and writer to the channel, controller and device, so
            // objects taken from a parent are released before it. Null or non-disposable fields
            // are skipped, so this can run after a partial open.
            DisposeVciObject(mReader);
            DisposeVciObject(mWriter);
            DisposeVciObject(mCanChn);
            DisposeVciObject(mCanCtl);
            DisposeVciObject(mDevice);
            DisposeVciObject(mRxEvent);
        }
        /// <summary>
        /// Waits for one frame from this node and skips any other frames. After each skipped frame,
        /// the wait shrinks by the elapsed time plus 1 ms. With timeout 2000 and a stray frame
        /// after 300 ms, the next wait is 1699 ms. A frame already waiting in the FIFO is read
        /// without waiting. The method throws InputBufferEmpty when the wait runs out.
        /// </summary>
        List<byte> IReceive(uint timeout)
        {
            bool timeoutExpired = false;
            bool refreshTime = false;
            List<byte> Bytes;
            do
            {
                string LogMsg;
                int i;
                stopwatch.Reset();
                stopwatch.Start();
                timeoutExpired = false;
                refreshTime = false;
                CanMessage canmsg;
                // The event is reset first, so a signal for a frame read earlier does not end the wait.
                mRxEvent.Reset();
                // Short-circuit order matters here: a frame already in the FIFO is taken at once.
                // After a wake-up, the second ReadMessage must still succeed, otherwise the branch
                // fails and the method throws as on a timeout.
                if (mReader.ReadMessage(out canmsg) || (mRxEvent.WaitOne(Convert.ToInt32(timeout), false) && mReader.ReadMessage(out canmsg)))
                {
                    stopwatch.Stop();
                    // Identifiers above 0x780 are skipped as adapter traffic and do not count as a
                    // reply or as an error.
                    if (canmsg.Identifier > 0x780)
                    {
                        LogMsg = "* " + canmsg.DataLength + " Byte with identifier 0x" + canmsg.Identifier.ToString("X") + " received:";
                        for (i = 0; i < canmsg.DataLength; i++)
                        {
                            LogMsg = LogMsg + " " + canmsg.get_Data(i).ToString("X2");
                        }
                        Log(LogMsg + " -> IXXATs startup node-ID", Logger.DEBUG_CAN);
                        // The subtraction is done in long so that a wait longer than the remaining
                        // time gives a negative value instead of wrapping around as uint.
                        if (((long)timeout - (long)stopwatch.Elapsed.TotalMilliseconds - 1) > 0)
                        {
                            timeout = Convert.ToUInt32(timeout - (uint)stopwatch.Elapsed.TotalMilliseconds - 1);
                            refreshTime = true;
                        }
                        else
                        {
                            timeoutExpired = true;
                        }
                    }
                    else
                    {
                        // In CANopen terms, 0x580 plus the node ID is the SDO response and 0x700
                        // plus the node ID is the boot-up/heartbeat identifier. For node 5, these
                        // are 0x585 and 0x705.
                        if (canmsg.Identifier == 0x580 + mNodeId || (bootupMessageIsValid == true && canmsg.Identifier == 0x700 + mNodeId))
                        {
                            Bytes = new List<byte>();
                            // The identifier is packed most significant byte first. For example,
                            // 0x585 becomes 00 00 05 85, followed by the data bytes.
                            Bytes.Add(Convert.ToByte(canmsg.Identifier >> 24 & 0xFF));
                            Bytes.Add(Convert.ToByte(canmsg.Identifier >> 16 & 0xFF));
                            Bytes.Add(Convert.ToByte(canmsg.Identifier >> 8 & 0xFF));
                            Bytes.Add(Convert.ToByte(canmsg.Identifier & 0xFF));
                            for (i = 0; i < canmsg.DataLength; i++)
                            {
                                Bytes.Add(canmsg.get_Data(i));
                            }
                            return Bytes;
                        }
                        else
                        {
                            // A frame from another node is logged at DEBUG_ERR and skipped, and
                            // the remaining time shrinks in the same way.
                            LogMsg = "WARNING: " + canmsg.DataLength + " Byte with identifier 0x" + canmsg.Identifier.ToString("X") + " received:";
                            for (i = 0; i < canmsg.DataLength; i++)
                            {
                                LogMsg = LogMsg + " " + canmsg.get_Data(i).ToString("X2");
                            }
                            Log(LogMsg, Logger.DEBUG_ERR);
                            if (((long)timeout - (long)stopwatch.Elapsed.TotalMilliseconds - 1) > 0)
                            {
                                timeout = Convert.ToUInt32(timeout - (uint)stopwatch.Elapsed.TotalMilliseconds - 1);
                                refreshTime = true;
                            }
                            else
                            {
                                timeoutExpired = true;
                            }
                        }
                    }
                }
                else
                {
                    break;
                }
            }
            while (timeoutExpired != true && refreshTime == true);
            // Reached when no frame arrived in time, or when skipped frames used up the whole
            // timeout.
            throw new LanbeniaException("there are no bytes to read at the input buffer", LanbeniaException.ExceptionCause.InputBufferEmpty);
        }
        protected override List<byte> MyReceive()
        {
            return IReceive(receiveTimeout);
        }
        protected override void MySend(List<byte> data)
        {
            // 4 bytes form the identifier and the rest, 0 to 8 bytes, is the data.
            if (!(data.Count >= 4 && data.Count <= 12))
            {
                throw new LanbeniaException("data to send must contain at least 4 Byte and not more than 12 Byte, but data currently contains " + data.Count + " Byte", LanbeniaException.ExceptionCause.Unspecified);
            }
            
            CanMessage canmsg = new CanMessage();
            // This reverses IReceive's packing. For example, 00 00 06 05 40 00 10 00 gives
            // identifier 0x605 with 4 data bytes, 40 00 10 00.
            canmsg.Identifier = Convert.ToUInt32((data[0] << 24) | (data[1] << 16) | (data[2] << 8) | (data[3]));
            
            canmsg.TimeStamp = 0;

            canmsg.FrameType = CanMsgFrameType.Data;

            // The length check above keeps this between 0 and 8, which fits a CAN data frame.
            canmsg.DataLength = Convert.ToByte(data.Count - 4);
    
            for (byte i = 0; i < canmsg.DataLength; ++i)
            {
                canmsg.set_Data(i, data[i + 4]);
            }

            mWriter.SendMessage(canmsg);
        }
		protected override void MySend(String file)
        {
            throw new LanbeniaException("function is not not implemented", LanbeniaException.ExceptionCause.NotImplemented);
		}
		#region CONFIGURATION
		protected override void SetConfiguration(ConfigurationValues config)
		{
			// Only the values listed in InitSocket's switch are accepted as the baudrate,
			// interpreted in kbit/s. Any other value fails when the connection is opened.
			mBitrate = config.GetAsUInt32(mConfigurationPrefix + "baudrate");
			mNodeId = config.GetAsUInt32(mConfigurationPrefix + "nodeId");
			mAdapterSerial = config.GetAsString(mConfigurationPrefix + "adapterSerial");

			receiveTimeout = config.GetAsUInt32(mConfigurationPrefix + "receiveTimeout");
            transmitTimeout = config.GetAsUInt32(mConfigurationPrefix + "transmitTimeout");
            bootupMessageIsValid = config.GetAsBool(mConfigurationPrefix + "bootupMessageIsValid");
		}
		protected override ConfigurationTypes GetConfiguration()
		{
			ConfigurationTypes values = new ConfigurationTypes();
			values.AddConfig(mConfigurationPrefix + "baudrate", "UInt32", "");
			values.AddConfig(mConfigurationPrefix + "nodeId", "UInt32", "");
			values.AddConfig(mConfigurationPrefix + "adapterSerial", "String", "");
			// The timeouts default to 2000 ms. baudrate, nodeId and adapterSerial have empty
			// defaults, and an empty adapterSerial means the only adapter present is used.
			values.AddConfig(mConfigurationPrefix + "receiveTimeout", "Int64", "2000");
            values.AddConfig(mConfigurationPrefix + "transmitTimeout", "Int64", "2000");
            values.AddConfig(mConfigurationPrefix + "bootupMessageIsValid", "bool", "false");
			return values;
		}
		#endregion
		#region SPECIFIC
		private void SelectDevice()
		{
			//Create the default device manager.
			mDevice = findVciDevice(VciServer.GetDeviceManager());
            // Logs the chosen adapter's description and serial, using the same text that
            // findVciDevice compares against adapterSerial.
            object hardwareId = mDevice.UniqueHardwareId;
			string serialNumber = GetSerialNumberText(ref hardwareId);
			Log("Interface: " + mDevice.Description, Logger.HARDWARE);
			Log("Serial number: " + serialNumber, Logger.HARDWARE);
		}
		string getSerial(IVciDevice device)
		{
			object id = device.UniqueHardwareId;
			return GetSerialNumberText(ref id);
		}
		IVciDevice findVciDevice(IVciDeviceManager deviceManager)
		{
			IVciDeviceList deviceList = deviceManager.GetDeviceList();

			var listItems = new List<IVciDevice>();
			foreach(var lItem in deviceList)
			{
				listItems.Add(lItem as IVciDevice);
			}
			// With no serial configured, exactly one adapter must be present. If there are more,
			// the error lists their serials sorted so the user can choose one.
			if (listItems.Count == 0)
			{
				throw new LanbeniaException("No IXXAT adapter found", LanbeniaException.ExceptionCause.Unspecified);
			}
			else if (mAdapterSerial == null || mAdapterSerial == "")
			{
				if (listItems.Count == 1)
				{
					return listItems[0];
				}
				else
				{
					var text = listItems.ConvertAll(x => getSerial(x));
					text.Sort();
					throw new LanbeniaException("Found multiple IXXAT adapters. Please specify the one to use among: " + string.Join(",", text), LanbeniaException.ExceptionCause.Unspecified);
				}
			}
			else
			{
				foreach(var item in listItems)
				{
					// The serial must match exactly as GetSerialNumberText renders it, including
					// letter case.
					if (mAdapterSerial == getSerial(item))
					{
						return item;
					}
				}
				throw new LanbeniaException("The specific IXXAT adapter \"" + mAdapterSerial + "\" could not be found.", LanbeniaException.ExceptionCause.Unspecified);
			}
		}

		#region USB-TP
		string GetSerialNumberText(ref object serialNumberGuid)
		{
			string strSerialNumber;

			//Interface USB-TP 2.1 / USB-to-CAN compact returns the UniqueHardwareId as string.
			if (serialNumberGuid.GetType() == typeof(Guid))
			{
				Guid guid = (Guid)serialNumberGuid;

				byte[] guidBytes = guid.ToByteArray();
				if (guidBytes[0] == 'H' && guidBytes[1] == 'W')
				{
					strSerialNumber = "";
					int count = 0;
					do
					{
						if ('\0' == guidBytes[count]) break;
						strSerialNumber += (char)guidBytes[count];
						count++;
					} while (count != guidBytes.Length);
				}
				else
				{
					//It is a real GUID so print it an all it's beauty.
					strSerialNumber = serialNumberGuid.ToString();
				}
			}
			else
			{
				//Interface USB-TP 2.1 / USB-to-CAN compact returns the UniqueHardwareId as string.
				string text = (string)serialNumberGuid;
				strSerialNumber = "";
				// A string ID is cut at its first NUL character, so any padding after it does not
				// take part in serial comparison.
				for (int i = 0; i < text.Length; i++)
				{
					if ('\0' == text[i]) break;
					strSerialNumber += text[i];
				}
			}

			return strSerialNumber;
		}
		#endregion
        void DisposeVciObject(object obj)
        {
            if (null != obj)
            {
                IDisposable disposable = obj as IDisposable;

                if (null != disposable)
                {
                    disposable.Dispose();
                    obj = null;
                }
            }
        }
        bool InitSocket(byte canNo)
        {
            IBalObject bal = null;
            bool returnValue = false;
            try
            {
                // The bus access layer is needed only to open the channel and control sockets, and
                // the finally block disposes it once both are open.
                bal = mDevice.OpenBusAccessLayer();
                mCanChn = (bal.OpenSocket(canNo, typeof(ICanChannel)) as ICanChannel);
                // Sets a 1024-message receive FIFO and a 128-message transmit FIFO for this
                // channel.
                mCanChn.Initialize(1024, 128, false);

                mReader = mCanChn.GetMessageReader();
                // Threshold 1 signals the event for every message; IReceive reads what has
                // arrived before it waits.
                mReader.Threshold = 1;
                mRxEvent = new AutoResetEvent(false);
                mReader.AssignEvent(mRxEvent);

                mWriter = mCanChn.GetMessageWriter();
                mWriter.Threshold = 1;

                // The channel is activated before the line is started, so its FIFO is ready when
                // traffic begins.
                mCanChn.Activate();

                mCanCtl = (bal.OpenSocket(canNo, typeof(ICanControl)) as ICanControl);

                // Only the listed rates in kbit/s are accepted. An invalid rate's
                // LanbeniaException is rethrown unchanged, while any other failure becomes
                // "Initializing the socket failed".
                switch (mBitrate)
                {
                    // Each line runs in standard 11-bit identifier mode with error frames enabled.
                    case 1000: mCanCtl.InitLine(CanOperatingModes.Standard | CanOperatingModes.ErrFrame, CanBitrate.Cia1000KBit); break;
                    case 10: mCanCtl.InitLine(CanOperatingModes.Standard | CanOperatingModes.ErrFrame, CanBitrate.Cia10KBit); break;
                    case 125: mCanCtl.InitLine(CanOperatingModes.Standard | CanOperatingModes.ErrFrame, CanBitrate.Cia125KBit); break;
                    case 20: mCanCtl.InitLine(CanOperatingModes.Standard | CanOperatingModes.ErrFrame, CanBitrate.Cia20KBit); break;
                    case 250: mCanCtl.InitLine(CanOperatingModes.Standard | CanOperatingModes.ErrFrame, CanBitrate.Cia250KBit); break;
                    case 500: mCanCtl.InitLine(CanOperatingModes.Standard | CanOperatingModes.ErrFrame, CanBitrate.Cia500KBit); break;
                    case 50: mCanCtl.InitLine(CanOperatingModes.Standard | CanOperatingModes.ErrFrame, CanBitrate.Cia50KBit); break;
                    case 800: mCanCtl.InitLine(CanOperatingModes.Standard | CanOperatingModes.ErrFrame, CanBitrate.Cia800KBit); break;
                    default:
                        throw new LanbeniaException("Invalid bitrate (" + mBitrate + " KBit)", LanbeniaException.ExceptionCause.Unspecified);
                }

                mCanCtl.SetAccFilter(CanFilter.Std, 0, 0);    // receive all CAN messages
                // StartLine runs last, after the bitrate and the accept-all filter are set, so the
                // controller joins the bus fully configured.
                mCanCtl.StartLine();
                returnValue = true;
            }
            catch (LanbeniaException e)
            {
                throw e;
            }
            catch (Exception)
            {
                throw new LanbeniaException("Initializing the socket failed", LanbeniaException.ExceptionCause.Unspecified);
            }
            finally
            {
                DisposeVciObject(bal);
            }
            return returnValue;
        }
		#endregion
		#endregion
	} // class HardwareCanIxxat
} // namespace Lanbenia
