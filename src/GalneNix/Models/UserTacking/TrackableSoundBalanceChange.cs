namespace GalneNix.Models.UserTacking
{
    /// <summary>
    /// The sound balance was changed.
    /// These constants serve as tracking identifiers, so changing them changes the recorded keys.
    /// </summary>
    public struct TrackableSoundBalanceChange
    {
        public const string TrackId = "ste.app.soundbalancechange";
        public const string ValueContextId = "ste.app.soundbalance";
    }
}
