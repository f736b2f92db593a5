/*
 * Drives a serial port as the transport to a device. SetConfiguration supplies the port name and
 * baud rate. MyOpen builds and opens the port with no parity and 8 data bits. MySend clears both
 * buffers and writes raw bytes, and MyReceive collects whatever has arrived after a fixed pause.
 * The port object exists only after MyOpen, so calls must run in the order SetConfiguration,
 * MyOpen, transfers, then MyClose. Sending from a file is not supported.
 */
using System;
using System.IO.Ports;
using System.Threading;
using System.Collections.Generic;

namespace Lanbenia
{
    class HardwareComToSpi : Hardware
    {
        int baudrate;
        string comPort;
        uint receiveTimeout;
        uint transmitTimeout;
        SerialPort mSerialPort;

    
        protected override void MyOpen()
        {
            mSerialPort = new SerialPort(comPort, baudrate, Parity.None, 8);
            mSerialPort.ReadBufferSize = 4800;   //Get and Set the size of the SerialPort input buffer.
            mSerialPort.Open();
        }

        protected override void MyClose()
        {
            mSerialPort.Close();
        }

        protected override List<byte> MyReceive()
        {
			// There is no polling here, so the reply must arrive within this fixed 100 ms. Bytes
			// that land after BytesToRead is sampled stay in the buffer until the next send
			// discards them.
			Thread.Sleep(100);
            int bytesToRead = mSerialPort.BytesToRead;
            if (bytesToRead > 0)
            {
				List<byte> returnData = new List<byte>();
                for (int i = 0; i < bytesToRead; i++)
                {
					returnData.Add(Convert.ToByte(mSerialPort.ReadByte()));
                }
				return returnData;
            }
			else 
			{
                // An empty input buffer is treated as a failure, so callers never receive an empty
                // list.
                throw new LanbeniaException("there are no bytes to read at the input buffer", LanbeniaException.ExceptionCause.Unspecified);
			}
        }

        protected override void MySend(List<byte> data)
        {
            try
            {
                // Dropping leftover input here means the next MyReceive sees only what arrives
                // after this write.
                mSerialPort.DiscardInBuffer();
                mSerialPort.DiscardOutBuffer();
                // transmitTimeout is in milliseconds. A value above Int32.MaxValue makes
                // Convert.ToInt32 throw OverflowException, which the general catch below rewraps.
                mSerialPort.WriteTimeout = Convert.ToInt32(transmitTimeout);
                mSerialPort.Write(data.ToArray(), 0, data.Count);
            }
            catch (System.TimeoutException)
            {
                // Every failure leaves as a LanbeniaException, so callers catch only that type.
                throw new LanbeniaException("timeout exceeded", LanbeniaException.ExceptionCause.Unspecified);
            }
            catch (Exception e)
            {
                throw new LanbeniaException(e.Message, LanbeniaException.ExceptionCause.Unspecified);
            }
        }

        protected override void MySend(string file)
        {
            throw new LanbeniaException("function is not not implemented", LanbeniaException.ExceptionCause.NotImplemented);
        }

        protected override void SetConfiguration(ConfigurationValues config)
        {
            // Each key is read with mConfigurationPrefix, matching the names that GetConfiguration
            // declares.
            comPort = config.GetAsString(mConfigurationPrefix + "comPort");
            baudrate = config.GetAsInt32(mConfigurationPrefix + "baudrate");
            receiveTimeout = config.GetAsUInt32(mConfigurationPrefix + "receiveTimeout");
            transmitTimeout = config.GetAsUInt32(mConfigurationPrefix + "transmitTimeout");
        }

        protected override ConfigurationTypes GetConfiguration()
        {
            // Declares each key with a type name and a default. The port name and baud rate have
            // empty defaults, and both timeouts default to 2000 ms.
            ConfigurationTypes returnConfig = new ConfigurationTypes();
            returnConfig.AddConfig(mConfigurationPrefix + "comPort", "String", "");
            returnConfig.AddConfig(mConfigurationPrefix + "baudrate", "Int32", "");
            returnConfig.AddConfig(mConfigurationPrefix + "receiveTimeout", "Int64", "2000");
            returnConfig.AddConfig(mConfigurationPrefix + "transmitTimeout", "Int64", "2000");
            return returnConfig;
        }
    }
} 
