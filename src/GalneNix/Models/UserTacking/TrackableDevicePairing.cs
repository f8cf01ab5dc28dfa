namespace GalneNix.Models.UserTacking
{
    /// <summary>
    /// The hearing aids were paired.
    /// These constants serve as tracking identifiers, so changing them changes the recorded keys.
    /// </summary>
    public struct TrackableDevicePairing
    {
        public const string DevicePairedId = "ste.app.devicepaired";
        public const string DevicePairedModeDataSetId = "ste.app.devicepairedmode";
        public const string DevicePairedModeManualId = "manual";
    }
}
