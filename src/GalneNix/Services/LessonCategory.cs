namespace GalneNix.Services
{
    /// <summary>
    /// Enumerates the lesson categories.
    /// </summary>
    public enum LessonCategory
    {
        /// <summary>
        /// Numeric values may be stored or exchanged, so existing values must stay unchanged.
        /// </summary>
        WEEK_1 = 0,

        FAQ_BROKEN = 1,

        FAQ_TOO_QUIET = 2,

        FAQ_WHISTLING = 3,

        FAQ_BATTERY = 4,

        MAINTENANCE = 5,

        USAGE = 6
    }
}
