namespace GalneNix.Models.UserTacking
{
    /// <summary>
    /// A data setting (analytics, data logging, motion sensor) was switched.
    /// These constants serve as tracking identifiers, so changing them changes the recorded keys.
    /// </summary>
    public struct TrackableDataSettingsChanged
    {
        public const string DataSettingsChangedId = "ste.app.datasettingschanged";
        public const string AnalyticsState = "ste.app.analyticsstate";
        public const string DataLoggingState = "ste.app.dataloggingstate";
        public const string MotionSensonState = "ste.app.motionsensorstate";
    }
}
