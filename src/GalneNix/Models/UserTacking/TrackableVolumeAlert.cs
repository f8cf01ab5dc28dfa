namespace GalneNix.Models.UserTacking
{
    /// <summary>
    /// The volume reached its upper or lower limit.
    /// These constants serve as tracking identifiers, so changing them changes the recorded keys.
    /// </summary>
    public struct TrackableVolumeAlert
    {
        public const string VolumeAlertId = "ste.app.volumealert";
        public const string CurrentVolume = "ste.app.currentvolume";
        public const string VolumeAlertType = "ste.app.volumealerttype";
    }
}
