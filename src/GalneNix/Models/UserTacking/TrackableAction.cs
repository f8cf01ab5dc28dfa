namespace GalneNix.Models.UserTacking
{
    /// <summary>
    /// One user action to be tracked: its id, optional context data, and whether it is tracked
    /// only once.
    /// </summary>
    public class TrackableAction
    {
        public TrackableAction(string id, TrackableActionContextData contextData, TrackOnceType trackOnce)
        {
            Id = id;
            ContextData = contextData;
            TrackOnce = trackOnce;
        }

        public string Id { get; private set; }

        /// <summary>
        /// May be null.
        /// </summary>
        public TrackableActionContextData ContextData { get; private set; }

        public TrackOnceType TrackOnce { get; private set; }
    }
}
