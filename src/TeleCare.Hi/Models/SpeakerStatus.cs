/*
 * Records what changed on a speaker together with the volume at that moment, both fixed at
 * construction.
 */
using TeleCare.Hi.Types;

namespace TeleCare.Hi.Models
{
    public struct SpeakerStatus
    {
        public SpeakerStatusChange Change { get; private set; }
        public double CurrentVolume { get; private set; }

        public SpeakerStatus(SpeakerStatusChange statusChange, double currentVolume) : this()
        {
            Change = statusChange;
            CurrentVolume = currentVolume;
        }
    }
}
