/*
 * Checks, reads, saves and syncs a shared pairing channel ID. The ID is saved as an int but read
 * back as a byte.
 */
namespace TeleCare.Hi.Services
{
	public interface ISharedPairingChannel
	{
		bool IsPairingChannelExists();

		bool IsPairingChannelChanged();

		byte GetPairingChannelID();

		void SavePairingChannelID(int pairingNumber);

		void SyncPairingChannel(ISharedPairingChannel sharedPairingChannelService);
	}
}
