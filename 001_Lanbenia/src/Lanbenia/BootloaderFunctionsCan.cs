/*
 * Sends bootloader commands by wrapping the payload with the layer stack, writing it to index
 * 0x1f50 subindex 1 through mOdAccess, triggering it with value 5 at 0x1f51, and reading the
 * answer back from 0x1f50.
 */
using System.Collections.Generic;

namespace Lanbenia
{
	internal class BootloaderFunctionsCan : BootloaderFunctions
	{
		public BootloaderFunctionsCan(Bootloader bootloader)
			: base()
		{
			mBootloader = bootloader;
		}

		public override List<byte> Send(List<byte> dataToSend, ushort maximalSendingAttempts, bool receive, bool doDeconstructAnswer)
		{
			// Swaps the mOdAccess retry setting for this call, and the finally block restores the
			// saved value even when a write throws.
			string oldMaximalSendingAttemptsOdAccess = mBootloader.mOdAccess.ChangeConfigurationParameter(
					"maximalSendingAttemptsOdAccess",
					maximalSendingAttempts.ToString());

			try {

				mBootloader.mStack.CreateMessage(ref dataToSend);

				mBootloader.mOdAccess.OdWriteArray(0x1f50, 0x01, dataToSend); //comand
				mBootloader.mOdAccess.OdWrite(0x1f51, 0x01, 5, 0); //comand anstossen

				if (receive) {
					//get answer
					List<byte> answer = mBootloader.mOdAccess.OdReadArray(0x1f50, 0x01);

					//if no exception was thrown during sending --> deconstruct answer too
					if (doDeconstructAnswer) {
						mBootloader.mStack.DeconstructMessage(ref answer);
					}

					return answer;
				}

				// Returns null when no answer is requested.
				return null;
			} finally {
				mBootloader.mOdAccess.ChangeConfigurationParameter(
						"maximalSendingAttemptsOdAccess",
						oldMaximalSendingAttemptsOdAccess);
			}
		}

		protected override void SetMyConfiguration(ConfigurationValues config, string configurationPrefix)
		{
		}
		protected override ConfigurationTypes GetMyConfiguration(string configurationPrefix)
		{
			return null;
		}
	}
}
