namespace GalneNix.Enums
{
    /// <summary>
    /// Enum for representing the achievements reached level
    /// </summary>
    public enum AchievementLevels
    {
        /// <summary>
        /// NONE is the default value, meaning no level has been reached.
        /// </summary>
        NONE,
        PROVIDER,
        PROFESSIONAL,
        EXPERT
    }
}
