/*
 * Builds a TrackableAction from an id, context data and a track-once setting, passed by name to
 * the constructor.
 */
using GalneNix.Models.UserTacking;

namespace GalneNix.Builder
{
    public class TrackableActionBuilder
    {
        private string _id;
        private TrackableActionContextData _contextData;
        /// <summary>
        /// Unset, this is the enum's zero value, while the id and the context data are null.
        /// </summary>
        private TrackOnceType _trackOnce;

        public TrackableAction Build()
        {
            return new TrackableAction(
                id: _id,
                contextData: _contextData,
                trackOnce: _trackOnce);
        }

        public TrackableActionBuilder WithId(string id)
        {
            _id = id;
            return this;
        }

        public TrackableActionBuilder WithContextData(TrackableActionContextData contextData)
        {
            _contextData = contextData;
            return this;
        }

        public TrackableActionBuilder WithTrackOnce(TrackOnceType trackOnce)
        {
            _trackOnce = trackOnce;
            return this;
        }
    }
}
