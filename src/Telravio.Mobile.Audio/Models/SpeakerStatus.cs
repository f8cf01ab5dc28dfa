/*
 * Immutable snapshot that pairs a platform, the kind of speaker change and a volume.
 */
using Foundation.Core.BusinessLayer.Configuration;
using Telravio.Mobile.Audio.Types;

namespace Telravio.Mobile.Audio.Models
{
    public struct SpeakerStatus
    {
        public EnumPlatform Platform { get; private set; }

        public SpeakerStatusChange StatusChange { get; private set; }

        public Volume Volume { get; private set; }

        /// <summary>
        /// Chaining to this() initialises the struct first so its auto-properties can be assigned
        /// in the constructor.
        /// </summary>
        public SpeakerStatus(EnumPlatform platform, SpeakerStatusChange change, Volume volume) : this()
        {
            Platform = platform;
            StatusChange = change;
            Volume = volume;
        }
    }
}
