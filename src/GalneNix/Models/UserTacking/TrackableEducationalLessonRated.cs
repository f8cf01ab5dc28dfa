namespace GalneNix.Models.UserTacking
{
    /// <summary>
    /// An educational lesson was rated.
    /// These constants serve as tracking identifiers, so changing them changes the recorded keys.
    /// </summary>
    public struct TrackableEducationalLessonRated
    {
        public const string RatedId = "ste.app.educationallessonrated";
        public const string ModuleNameDataSetId = "ste.app.modulename";
        public const string LessonTitleDataSetId = "ste.app.lessontitle";
    }
}
