namespace GalneNix.Services
{
    using Enums;
    using ViewModels;

    /// <summary>
    /// Detects journey achievements and maps achievement flags to view models.
    /// </summary>
    public interface IJourneyAchievementsService
    {
        /// <summary>
        /// Checks user for new achievements.
        /// </summary>
        void CheckForJourneyAchievement();

        /// <summary>
        /// Gets corresponding achievment view model for given flag.
        /// </summary>
        /// <param name="flag">
        /// The achievement flag.
        /// </param>
        /// <returns>
        /// Valid achievment view model.
        /// </returns>
        JourneyAchievementViewModel GetAchievementViewModelsForAchievementFlag(AchievementsReachedFlags flag);
    }
}
