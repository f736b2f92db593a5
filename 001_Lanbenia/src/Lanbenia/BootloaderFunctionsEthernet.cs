/*
 * Ethernet transport for the bootloader commands: Send hands everything, including the retry count
 * and both flags, straight to the layer stack, and this class adds no configuration keys of its
 * own.
 */
using System.Collections.Generic;

namespace Lanbenia
{
	internal class BootloaderFunctionsEthernet : BootloaderFunctions
	{
		public BootloaderFunctionsEthernet(Bootloader bootloader)
			: base()
		{
			this.mBootloader = bootloader;
		}

		public override List<byte> Send(List<byte> dataToSend, ushort maximalSendingAttempts, bool receive, bool doDeconstructAnswer)
		{
			return mBootloader.mStack.Send(dataToSend, maximalSendingAttempts, receive, doDeconstructAnswer);
		}
		protected override void SetMyConfiguration(ConfigurationValues config, string configurationPrefix)
		{
			return;
		}
		protected override ConfigurationTypes GetMyConfiguration(string configurationPrefix)
		{
			return null;
		}
	}
}
