/*
 * Fluent builder that pairs what changed on the speaker with a volume number and passes both to
 * the SpeakerStatus constructor in Build.
 */
using TeleCare.Hi.Models;
using TeleCare.Hi.Types;

namespace TeleCare.Hi.Builder
{
    public class SpeakerStatusBuilder
    {
        private SpeakerStatusChange _speakerStatusChange;
        /// <summary>
        /// This is the volume passed as the current one. It is 0 unless WithCurrentVolume is
        /// called, even when the change is VolumeChanged.
        /// </summary>
        private double _volume;

        public SpeakerStatus Build()
        {
            return new SpeakerStatus(_speakerStatusChange, _volume);
        }

        public SpeakerStatusBuilder WithStatusChange(SpeakerStatusChange statusChange)
        {
            _speakerStatusChange = statusChange;
            return this;
        }

        public SpeakerStatusBuilder WithCurrentVolume(double volume)
        {
            _volume = volume;
            return this;
        }
    }
}
