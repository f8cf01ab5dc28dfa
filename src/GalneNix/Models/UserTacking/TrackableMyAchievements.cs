namespace GalneNix.Models.UserTacking
{
    /// <summary>
    /// The achievements were opened.
    /// These constants serve as tracking identifiers, so changing them changes the recorded keys.
    /// </summary>
    public struct TrackableMyAchievements
    {
        public const string MyAchievementsId = "ste.app.myachievements";
        public const string BadgeLevel = "ste.app.badgelevel";
    }
}
