/*
 * Binds the shared tone generator to Android by giving its base the Player singleton to play
 * tones, together with the injected pairing channel service and speaker status notifier.
 */
using TeleCare.Hi.Services;
using TeleCare.Hi.Core.Services;
using ARC.Core;
using ARC.Droid;
using TeleCare.Hi.Core;

namespace TeleCare.Hi.Droid.Services
{

    public class ToneGeneratorService : AbstractToneGeneratorService
    {
        public ToneGeneratorService (IPairingChannelService pairingChannelService, ISpeakerStatusChangedNotifier speakerStatusChangedNotifier) : base(ARC.Droid.Player.Instance, pairingChannelService, speakerStatusChangedNotifier)
        {
        }
    }
}
