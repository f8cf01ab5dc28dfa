namespace GalneNix.Models.UserTacking
{
    /// <summary>
    /// The statistics were opened.
    /// These constants serve as tracking identifiers, so changing them changes the recorded keys.
    /// </summary>
    public struct TrackableMyStatistics
    {
        public const string MyStatisticsId = "ste.app.mystatistics";
    }
}
