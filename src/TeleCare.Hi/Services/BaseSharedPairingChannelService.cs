/*
 * Copies a pairing channel ID into the global ConfigurationManager, either read from a shared
 * pairing channel source through SyncPairingChannel or passed directly to SetPairingChannel.
 */
using ARC.Core;

namespace TeleCare.Hi.Services
{
    public class BaseSharedPairingChannelService
    {
        public void SyncPairingChannel( ISharedPairingChannel sharedPairingChannelService ) 
        {
            byte pairingChannelId = sharedPairingChannelService.GetPairingChannelID();
            SetPairingChannel(pairingChannelId);
        }

        public void SetPairingChannel(byte sharedPairingChannel)
        {
            ConfigurationManager.Instance.PairingAdress = sharedPairingChannel;
        }
    }
}
