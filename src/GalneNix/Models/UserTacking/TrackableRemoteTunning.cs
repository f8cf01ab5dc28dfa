namespace GalneNix.Models.UserTacking
{
    /// <summary>
    /// A remote tuning was accepted, declined or reset.
    /// These constants serve as tracking identifiers, so changing them changes the recorded keys.
    /// </summary>
    public struct TrackableRemoteTunning
    {
        public const string TrackId = "ste.app.remotetuning";
        public const string TelecareVersion = "ste.app.telecareversion";
        public const string TunningUserAction = "ste.app.tuninguseraction";
    }
}
