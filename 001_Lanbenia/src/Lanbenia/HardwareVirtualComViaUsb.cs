/*
 * Serial transport for a device reached through a virtual COM port. MyOpen opens the configured
 * port with the framework's default line settings and code page 28591 as its encoding. MySend
 * clears both buffers and writes bytes, and MyReceive waits for a reply to start and then drains
 * it. Failures surface as LanbeniaException. The port is created only in MyOpen, so configuration
 * and open must come before any transfer. KeychangerNormal and KeychangerFilesystem both use this
 * class as their hardware.
 */
using System;
using System.IO.Ports;
using System.Threading;
using System.Collections.Generic;
using System.Text;

namespace Lanbenia
{
    class HardwareVirtualComViaUsb : Hardware
    {
        string comPort;
        uint receiveTimeout;
        uint transmitTimeout;
        SerialPort mSerialPort;

        protected override void SetConfiguration(ConfigurationValues config)
        {
            comPort = config.GetAsString(mConfigurationPrefix + "comPort");
            receiveTimeout = config.GetAsUInt32(mConfigurationPrefix + "receiveTimeout");
            transmitTimeout = config.GetAsUInt32(mConfigurationPrefix + "transmitTimeout");
        }

        protected override ConfigurationTypes GetConfiguration()
        {
            ConfigurationTypes returnConfig = new ConfigurationTypes();
            returnConfig.AddConfig(mConfigurationPrefix + "comPort", "String", "");
            returnConfig.AddConfig(mConfigurationPrefix + "receiveTimeout", "Int64", "2000");
            returnConfig.AddConfig(mConfigurationPrefix + "transmitTimeout", "Int64", "2000");
            return returnConfig;
        }

        protected override void MyOpen()
        {
            try
            {
                mSerialPort = new SerialPort(comPort);
                // The encoding affects only string-based reads and writes. The byte-based Write
                // and ReadByte calls used here bypass it.
                mSerialPort.Encoding = Encoding.GetEncoding(28591);
                mSerialPort.Open(); 
            }
            catch (Exception e)
            {
                throw new LanbeniaException(e.Message, LanbeniaException.ExceptionCause.Unspecified);
            }
        }

        protected override void MyClose()
        {
            try
            {
                mSerialPort.Close();
            }
            catch (Exception e)
            {
                throw new LanbeniaException(e.Message, LanbeniaException.ExceptionCause.Unspecified);
            }
        }

        protected override List<byte> MyReceive()
        {
			// Waits up to receiveTimeout for the reply to begin, then 100 ms more, and drains only
			// what has arrived; a reply longer than that interval is split across receives.
			for (int waited = 0; mSerialPort.BytesToRead == 0 && waited < receiveTimeout; waited += 10)
				Thread.Sleep(10);
			Thread.Sleep(100);
            // For example, with receiveTimeout 2000 the loop above polls at most 200 times at 10
            // ms each.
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
                // Reached when nothing arrived within receiveTimeout plus 100 ms.
                throw new LanbeniaException("there are no bytes to read at the input buffer", LanbeniaException.ExceptionCause.Unspecified);
			}
        }

        protected override void MySend(List<byte> data)
        {
            try
            {
                // Discards stale input so that bytes left from an earlier exchange cannot satisfy
                // the next MyReceive's wait loop.
                mSerialPort.DiscardInBuffer();
                mSerialPort.DiscardOutBuffer();
                // A transmitTimeout above Int32.MaxValue throws OverflowException here, which the
                // general catch below rewraps.
                mSerialPort.WriteTimeout = Convert.ToInt32(transmitTimeout);
                mSerialPort.Write(data.ToArray(), 0, data.Count);
            }
            catch (System.TimeoutException)
            {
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
    }
}
