namespace GalneNix.Models.UserTacking
{
    /// <summary>
    /// A hearing lesson was rated.
    /// These constants serve as tracking identifiers, so changing them changes the recorded keys.
    /// </summary>
    public struct TrackableHearingLessonRating
    {
        public const string RatedLessonId = "ste.app.hearinglessonrated";
        public const string ModuleNameDataSetId = "ste.app.modulename";
        public const string LessonTitleDataSetId = "ste.app.lessontitle";
        public const string OptionsSelectedDataSetId = "ste.app.optionsselected";
        public const string RatingValueDataSetId = "ste.app.ratingvalue";
    }
}
