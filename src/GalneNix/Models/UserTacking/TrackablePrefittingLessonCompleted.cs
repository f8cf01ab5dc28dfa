namespace GalneNix.Models.UserTacking
{
    /// <summary>
    /// A prefitting lesson was completed.
    /// These constants serve as tracking identifiers, so changing them changes the recorded keys.
    /// </summary>
    public struct TrackablePrefittingLessonCompleted
    {
        public const string TrackLessonCompletedActionId = "ste.app.prefittinglessoncompleted";
        public const string CustomerIdDataSetId = "ste.app.customerid";
        public const string LessonId = "ste.app.lessonid";
    }
}
