namespace GalneNix.Models.UserTacking
{
    /// <summary>
    /// Remote tuning of the four-band equalizer was used.
    /// These constants serve as tracking identifiers, so changing them changes the recorded keys.
    /// </summary>
    public struct TrackableFourBandEqualizer
    {
        public const string RemoteTuningUsed = "ste.app.remotetuningused";
        public const string RemoteAction = "ste.app.remoteaction";
        public const string RemoteState = "ste.app.remotestate";
        public const string RemoteTransmissionType = "ste.app.remotetransmissiontype";
        public const string LeftHearingDeviceModel = "ste.app.lefthearingdevicemodel";
        public const string RightHearingDeviceModel = "ste.app.righthearingdevicemodel";
    }
}
