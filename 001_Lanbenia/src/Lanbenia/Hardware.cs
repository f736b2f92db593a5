/*
 * Provides the shared connection lifecycle, logging and retry loop for concrete transports, which
 * supply only the My* primitives. Open and Close are idempotent through isOpen, and Receive and
 * Send call Open themselves, so callers need not open first. Send repeats the whole
 * send-then-receive step until it succeeds, the attempt limit is reached or a thread interrupt is
 * seen. In each of those exit paths except success, the connection is closed before the exception
 * leaves.
 */
using System;
using System.Collections.Generic;
using System.Threading;

namespace Lanbenia
{
    abstract class Hardware : Module
    {
		#region ATTRIBUTES
        protected bool isOpen;
		#endregion

		#region ABSTRACT
        protected abstract void MyOpen();
        protected abstract void MyClose();
        protected abstract List<byte> MyReceive();
        protected abstract void MySend(List<byte> data);
        protected abstract void MySend(String file);
		#endregion

		#region PUBLIC
        #region OPEN
        public void Open()
        {
            Log("opening connection...", Logger.HARDWARE);
            if (isOpen == false)
            {
                try
                {
					MyOpen();
					// isOpen is set only after MyOpen succeeds, so a failed open is tried again on
					// the next call. Only LanbeniaException is wrapped; other exceptions pass
					// through unchanged.
					isOpen = true;
                }
                catch (LanbeniaException e)
                {
					throw new LanbeniaException(e, "can not open connection: ");
                }
				Log("...opened", Logger.HARDWARE);
            }
            else
            {
				Log("...already open", Logger.HARDWARE);
            }
        }
        #endregion
        #region CLOSE
        public void Close()
        {
			Log("closing connection...", Logger.HARDWARE);
            // isOpen is cleared only after MyClose succeeds, so a failed close leaves the object
            // marked open and a later Close tries again.
            if (isOpen)
            {
                try
                {
                    MyClose();
					isOpen = false;
                }
                catch (LanbeniaException e)
                {
					throw new LanbeniaException(e, "can not close connection: ");
                }
                Log("...closed", Logger.HARDWARE);
            }
            else
            {
				Log("...already closed", Logger.HARDWARE);
            }
        }
        #endregion

        public List<byte> Receive()
        {
            Log("trying to receive data...", Logger.HARDWARE);

            // Open does nothing when the connection is already open, so this call is cheap inside
            // Send's loop.
            Open();

            List<byte> Bytes;

			// try to receive bytes
            try
            {
                Bytes = MyReceive();
            }
            catch (LanbeniaException e)
            {
                throw new LanbeniaException(e, "error while trying to receive data: ");
            }

            Log("...data received", Logger.HARDWARE);

            // prepare log output
            string LogMsg = "";
            // The TRANSMISSION log gets every byte in hex, while the DEBUG log gets at most 16.
            // For example, 20 bytes log as 16 hex pairs followed by "...".
            for (int i = 0; i < Bytes.Count; i++)
            {
                LogMsg += Bytes[i].ToString("X2") + " ";
            }
            Log("Received " + LogMsg, Logger.TRANSMISSION);

            // prepare log output
            LogMsg = "";
            for (int i = 0; i < Bytes.Count && i < 16; i++)
            {
                LogMsg += Bytes[i].ToString("X2") + " ";
            }
            if (Bytes.Count > 16)
            {
                LogMsg += "...";
            }
            Log("Received " + Bytes.Count.ToString() + " Byte " + LogMsg, Logger.DEBUG);

            return Bytes;
        }

        /// <summary>
        /// usedSendingAttempts is the caller's counter and is incremented on each failure, so it
        /// can be carried across calls. A maximalSendingAttempts of 0 means retry without limit.
        /// </summary>
        public List<byte> Send(List<byte> dataToSend, bool receive, UInt16 maximalSendingAttempts, ref UInt16 usedSendingAttempts)
        {
            // prepare log output
            string LogMsg = "";
            for (int i = 0; i < dataToSend.Count; i++)
            {
                LogMsg += dataToSend[i].ToString("X2") + " ";
            }
            Log("trying to send " + dataToSend.Count + " Byte: " + LogMsg, Logger.HARDWARE);
            Log("Transmit " + LogMsg, Logger.TRANSMISSION);

            // prepare log output
            LogMsg = "";
            for (int i = 0; i < dataToSend.Count && i < 16; i++)
            {
                LogMsg += dataToSend[i].ToString("X2") + " ";
            }
            if (dataToSend.Count > 16)
            {
                LogMsg += "...";
            }
            Log("Transmit " + dataToSend.Count.ToString() + " Byte " + LogMsg, Logger.DEBUG);

            List<byte> response = new List<byte>();

            Open();

			// A failure in either the send or the receive repeats both, so a lost reply causes the
			// request to be sent again after a 10 ms pause.
			while (true)
			{
				if (IsThreadInterrupted())
				{
					Log("interrupted", Logger.DEBUG);
					InterruptThread(false);
					Close();
                    throw new LanbeniaException("interrupted by user", LanbeniaException.ExceptionCause.Interrupted);
				}

				try
				{
					MySend(dataToSend);

					if (receive)
					{
						response = Receive();
					}
				}
				catch (LanbeniaException e)
				{
					// With a limit of 3 and a counter starting at 0, failures at counts 0, 1 and 2
					// retry. The fourth failure is rethrown, for four sends in total.
					if (usedSendingAttempts >= maximalSendingAttempts && maximalSendingAttempts != 0)
					{
						Close();
						throw e;
					}

					Log(e.Message, Logger.DEBUG_ERR);
					Log("retry MySend " + maximalSendingAttempts, Logger.DEBUG);
					System.Threading.Thread.Sleep(10);
					usedSendingAttempts++;
					continue;
				}

				break;
			}
            return response;
        }

        public void Send(String file, UInt16 maximalSendingAttempts)
        {
            // Counting starts at 1 here, so a limit of 3 allows three sends, and the file send
            // does not pause between retries.
            UInt16 count = 1;

            Open();

			while (true)
			{
				if (IsThreadInterrupted())
				{
					Log("interrupted", Logger.DEBUG);
					InterruptThread(false);
					Close();
                    throw new LanbeniaException("interrupted by user", LanbeniaException.ExceptionCause.Interrupted);
				}

				try
				{
					MySend(file);
				}
				catch (LanbeniaException e)
				{
					if (count >= maximalSendingAttempts && maximalSendingAttempts != 0)
					{
						Close();
						throw e;
					}

					Log(e.Message, Logger.DEBUG_ERR);
					Log("retry", Logger.DEBUG);
					count++;
					continue;
				}

				break;
			}
		}
		#endregion
	} // class Hardware
} // namespace Lanbenia
