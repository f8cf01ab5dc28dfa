namespace GalneNix.Models.UserTacking
{
    /// <summary>
    /// A bonus lesson was offered to the customer.
    /// These constants serve as tracking identifiers, so changing them changes the recorded keys.
    /// </summary>
    public struct TrackableBonusLessonPushed
    {
        public const string BonusLessonPushedId = "ste.app.bonuslessonpushed";
        public const string DayOfJourney = "ste.app.dayofjourney";
        public const string DayOfModule = "ste.app.dayofmodule";
        public const string CurrentModule = "ste.app.currentmodule";
        public const string ModuleLength = "ste.app.modulelength";
        public const string BonusLessonDeclined = "ste.app.bonuslessondeclined";
    }
}
