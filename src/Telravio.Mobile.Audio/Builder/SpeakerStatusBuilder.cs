/*
 * Fluent builder that collects a platform, a volume and a status change and turns them into a
 * SpeakerStatus value. Each With method stores its argument and returns the same builder, so the
 * calls chain before Build.
 */
using Telravio.Mobile.Audio.Models;
using Telravio.Mobile.Audio.Types;
using Foundation.Core.BusinessLayer.Configuration;

namespace Telravio.Mobile.Audio.Builder
{
    public class SpeakerStatusBuilder
    {
        private EnumPlatform _platform;
        private Volume _volume;
        private SpeakerStatusChange _speakerStatusChange;

        /// <summary>
        /// Any field never set keeps its default, so a builder given no platform yields the
        /// EnumPlatform default value.
        /// </summary>
        public SpeakerStatus Build()
        {
            return new SpeakerStatus(_platform, _speakerStatusChange, _volume);
        }

        public SpeakerStatusBuilder WithPlatform(EnumPlatform platform)
        {
            _platform = platform;

            return this;
        }

        public SpeakerStatusBuilder WithVolume(Volume volume)
        {
            _volume = volume;

            return this;
        }

        public SpeakerStatusBuilder WithStatusChange(SpeakerStatusChange change)
        {
            _speakerStatusChange = change;

            return this;
        }
    }
}
