using System;
using System.Collections.Generic;
using System.Threading;

namespace Lanbenia
{
	internal class BootloaderFunctionsSpi : BootloaderFunctions
	{
		private ushort waitingTimeIfBusy;
		private ushort waitingTimeBetweenCmdAndDummy;

		public BootloaderFunctionsSpi(Bootloader bootloader) : base()
		{
			mBootloader = bootloader;
		}

		/// <summary>
		/// Sendet den Befehl und danach ein Dummy-Kommando, mit dem die Antwort empfangen wird.
		/// Wenn das Gerät mit busy antwortet, wird die Waiting Time if busy gewartet und erneut das Dummy versendet!
		/// </summary>
		/// <param name="dataToSend">Daten die zu senden sind</param>
		/// <param name="maximalSendingAttempts">maximale Anzahl von Sende und Empfangsversuchen</param>
		/// <returns>Liste mit antwortsdaten</returns>
		private List<byte> SendDataThenSendDummy(List<byte> dataToSend, ushort maximalSendingAttempts)
		{
			bool isResend = false;
			bool waitForANswerIfBusyAlreadyDone = false;
			int numberOfAttemptsDone = 1;
			List<byte> answer = new List<byte>();

			while (true) {//must be in case of BUSY wait for anwer until okay

				LayerAttributes[] savedAttributes = mBootloader.mStack.GetAllAttributes();

				//if resend because of SPI Bootloader busy than Preparation and Lauch Command is already done (no need to do it again)
				/*
				 * COMMAND = send command to bootloader (NO ANSWER THAN!!!) --> send_layer_stack
				 */
				if (!isResend) {
					try {
						List<byte> sendcmd = new List<byte>();
						for (int i = 0; i < dataToSend.Count; i++) {//if dataToSend is empty it does not matter
							sendcmd.Add(dataToSend[i]);
						}
						//do not wait more than 1 time for answer!!!
						mBootloader.mStack.Send(sendcmd, 1, true, false);
					} catch (LanbeniaException e) {
						if (e.GetExceptionCause == LanbeniaException.ExceptionCause.DeviceIsBusy || e.GetExceptionCause == LanbeniaException.ExceptionCause.Interrupted) {
							throw e;//throw exception to upper layer if Bootloader CANNOT handle data (busy) or the user stopped
						}

						//number of maximalSendingAttempts=0 means try until it works...
						if (numberOfAttemptsDone >= maximalSendingAttempts && maximalSendingAttempts != 0) {
							//in case of too many attempts throw last known exception
							throw e;
						} else {
							//for faster debugging
							mBootloader.Log(e.Message, Logger.DEBUG_ERR);
							mBootloader.Log("retry command", Logger.DEBUG);
							numberOfAttemptsDone++;
							mBootloader.mStack.SetAllAttributes(savedAttributes);
							continue;
						}
					}

					System.Threading.Thread.Sleep(waitingTimeBetweenCmdAndDummy);
				}
				isResend = false;

				/*
				 * DUMMY = RECEIVING ANSWER (NO DATA SENDING) -->send_layer_stack
				 */
				//send spi-Dummy
				#region Bootloader-Dummy

				mBootloader.mStack.SetLayerParameters(LayerLanbeniaIntern.LAYER_NAME, LayerLanbeniaIntern.CONFIG_IS_ENCRYPTED, "false");
				mBootloader.mStack.SetLayerParameters(LayerLanbeniaIntern.LAYER_NAME, LayerLanbeniaIntern.CONFIG_VERSION, this.bootloaderProtocolVersion.ToString());
				mBootloader.mStack.SetLayerParameters(LayerLanbeniaIntern.LAYER_NAME, LayerLanbeniaIntern.CONFIG_COMMAND, BootloaderFunctions.BL_COMMAND_DUMMY.ToString());
			
				List<byte> sendElements = new List<byte>();
				try {
					answer = mBootloader.mStack.Send(sendElements, 1, true, true);
				} catch (LanbeniaException e) {
					if (e.GetExceptionCause == LanbeniaException.ExceptionCause.DeviceIsBusy || e.GetExceptionCause == LanbeniaException.ExceptionCause.Interrupted) {
						throw e;//throw exception to upper layer if Bootloader CANNOT handle data (busy) or the user stopped
					}

					//number of maximalSendingAttempts=0 means try until it works...
					if (numberOfAttemptsDone >= maximalSendingAttempts && maximalSendingAttempts != 0) {
						//in case of too many attempts throw last known exception
						throw e;
					} else {
						//for faster debugging
						mBootloader.Log(e.Message, Logger.DEBUG_ERR);
						mBootloader.Log("retry command", Logger.DEBUG);
						numberOfAttemptsDone++;
						mBootloader.mStack.SetAllAttributes(savedAttributes);
						continue;
					}
				}

				if ((mBootloader.mStack.GetInfo(LayerLanbeniaIntern.LAYER_NAME, LayerLanbeniaIntern.INFO_IS_ENCRYPTED) == "false")) {
					string statusCommandReceived = mBootloader.mStack.GetInfo(LayerLanbeniaIntern.LAYER_NAME, LayerLanbeniaIntern.INFO_FIRST4BYTEOFDATA);
					//if BUSY wait busy time and continue
					if (statusCommandReceived == "BUSY") {
						if (waitForANswerIfBusyAlreadyDone)//dont wait endless for busy
						{
							throw new LanbeniaException("Bootloader responded with BUSY too often", LanbeniaException.ExceptionCause.Unspecified);
						} else {
							//just for debugging
							mBootloader.Log("Bootloader is busy. Program is waiting " + waitingTimeIfBusy + " ms...", Logger.DEBUG);

							System.Threading.Thread.Sleep(waitingTimeIfBusy);//wait after a busy
							isResend = true;
							waitForANswerIfBusyAlreadyDone = true;
						}
					} else {
						break;
					}
				} else {
					break;
				}

				#endregion
			}
			return answer;
		}

		public override List<byte> Send(List<byte> dataToSend, ushort maximalSendingAttempts, bool receive, bool doDeconstructAnswer)
		{
			return this.SendDataThenSendDummy(dataToSend, maximalSendingAttempts);
		}

		protected override void SetMyConfiguration(ConfigurationValues config, string configurationPrefix)
		{
			this.waitingTimeIfBusy = config.GetAsUInt16(configurationPrefix + "waitingTimeIfBusy");
			this.waitingTimeBetweenCmdAndDummy = config.GetAsUInt16(configurationPrefix + "waitingTimeBetweenCmdAndDummy");
		}
		protected override ConfigurationTypes GetMyConfiguration(string configurationPrefix)
		{
			ConfigurationTypes configTypes = new ConfigurationTypes();
			configTypes.AddConfig(configurationPrefix + "waitingTimeIfBusy", "UInt16", "3000");
			configTypes.AddConfig(configurationPrefix + "waitingTimeBetweenCmdAndDummy", "UInt16", "5");
			return configTypes;
		}

	}
}
