namespace GalneNix.Models.UserTacking
{
    /// <summary>
    /// Video lessons: the ids of the lesson categories and the key of the watched-video data.
    /// These constants serve as tracking identifiers, so changing them changes the recorded keys.
    /// </summary>
    public struct TrackableVideo
    {
        public const string DataKey = "ste.app.videowatched";
        public const string FaqBroken = "ste.app.video.faqbroken";
        public const string FaqQuiet = "ste.app.video.faqquiet";
        public const string FaqWhistling = "ste.app.video.faqwhistling";
        public const string FaqBattery = "ste.app.video.faqbattery";
        public const string CareAndMaintenance = "ste.app.video.careandmaintenance";
        public const string UsageAndHandling = "ste.app.video.usageandhandling";
    }
}
