/*
 * Keeps one view model per journey badge, keyed by its flag, and switches a badge's image to its
 * achieved picture once journey progress reaches that badge's threshold. The constructor builds
 * all five view models and then starts an unawaited refresh that reads journey data, turns the
 * progress fraction into a whole percentage and ORs together every flag whose threshold is met.
 * CheckForJourneyAchievement compares the highest badge earned now with the one stored locally
 * under a fixed key. When they differ, it shows an alert for the new badge, stores its flag and
 * refreshes the images again.
 */
#region using

using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Telravio.Core.Logging;
using Telravio.Core.Patterns;
using GalneNix.Builder;
using GalneNix.Enums;
using GalneNix.Models;
using GalneNix.Resources;
using GalneNix.ViewModels;

#endregion using

namespace GalneNix.Services
{
    public class JourneyAchievementsService : IJourneyAchievementsService
    {
        #region fields

        /// <summary>
        /// Local-store key holding the int value of the last badge announced; a missing value is
        /// read as 0.
        /// </summary>
        private const string JourneyAchievementKey = "JourneyMaxAchievementKey";
        /// <summary>
        /// Filled once by CreateAllAchievements and only read afterwards; indexing with a flag that
        /// was never added, such as None, throws KeyNotFoundException.
        /// </summary>
        private Dictionary<AchievementsReachedFlags, JourneyAchievementViewModel> _allAchievementsViewModels;

        private readonly ILocalValueStoreService _localValueStoreService;
        private readonly IAlertMessageService _alertMessageService;
        private readonly IJourneyDataService _journeyDataService;
        private readonly ILocalizationService _localizationService;

        #endregion fields

        #region construction

        public JourneyAchievementsService(ILocalValueStoreService localValueStoreService,
            IAlertMessageService alertMessageService, IJourneyDataService journeyDataService,
            ILocalizationService localizationService)
        {
            _localValueStoreService = localValueStoreService;
            _alertMessageService = alertMessageService;
            _journeyDataService = journeyDataService;
            _localizationService = localizationService;
            // Runs after every service field is assigned, because the refresh it starts reads
            // journey data through _journeyDataService.
            Initialize();
        }

        #endregion construction

        #region interface implementation

        private void Initialize()
        {
            // The dictionary must exist before the refresh iterates over its values, so creation
            // comes first.
            CreateAllAchievements();
            UpdateAllAchievementsReached();
        }

        /// <summary>
        /// Every badge starts from the same unachieved image and differs only in its achieved
        /// image, flag and localized title; Add throws on a repeated key, so each flag can appear
        /// only once.
        /// </summary>
        private void CreateAllAchievements()
        {
            _allAchievementsViewModels = new Dictionary<AchievementsReachedFlags, JourneyAchievementViewModel>();

            var newbyAchievementViewModel = InitJourneyAchievementModel(
                "ic_medal_0.png",
                "ic_medal_1.png",
                AchievementsReachedFlags.Newby,
                AppResources.TextNewbie);

            _allAchievementsViewModels.Add(AchievementsReachedFlags.Newby, newbyAchievementViewModel);

            var beginnerAchievementViewModel = InitJourneyAchievementModel(
                "ic_medal_0.png",
                "ic_medal_2.png",
                AchievementsReachedFlags.Beginner,
                AppResources.TextBeginner);

            _allAchievementsViewModels.Add(AchievementsReachedFlags.Beginner, beginnerAchievementViewModel);

            var advancedAchievementViewModel = InitJourneyAchievementModel(
                "ic_medal_0.png",
                "ic_medal_3.png",
                AchievementsReachedFlags.Advanced,
                AppResources.TextAdvanced);

            _allAchievementsViewModels.Add(AchievementsReachedFlags.Advanced, advancedAchievementViewModel);

            var professionalAchievementViewModel = InitJourneyAchievementModel(
                "ic_medal_0.png",
                "ic_medal_4.png",
                AchievementsReachedFlags.Professional,
                AppResources.TextProfessional);

            _allAchievementsViewModels.Add(AchievementsReachedFlags.Professional, professionalAchievementViewModel);

            var expertAchievementViewModel = InitJourneyAchievementModel(
                "ic_medal_0.png",
                "ic_medal_5.png",
                AchievementsReachedFlags.Expert,
                AppResources.TextExpert);

            _allAchievementsViewModels.Add(AchievementsReachedFlags.Expert, expertAchievementViewModel);
        }

        /// <summary>
        /// Callers cannot await this method, so the images may change only after the constructor or
        /// CheckForJourneyAchievement has already returned.
        /// </summary>
        private async void UpdateAllAchievementsReached()
        {
            var allAchievementsReachedFlags = await GetAllAchievementsReachedFlagsAsnyc();
            // When no badge is reached or the journey data could not be read, every image is left
            // as it is.
            if (allAchievementsReachedFlags == AchievementsReachedFlags.None)
            {
                return;
            }

            // This only switches images to the achieved picture; a badge whose flag is missing
            // from the set keeps whatever image it already has.
            foreach (var achievementViewModel in _allAchievementsViewModels.Values)
            {
                CheckForAchievementReached(achievementViewModel, allAchievementsReachedFlags);
            }
        }

        public JourneyAchievementViewModel GetAchievementViewModelsForAchievementFlag(AchievementsReachedFlags flag)
        {
            return _allAchievementsViewModels[flag];
        }

        public async void CheckForJourneyAchievement()
        {
            try
            {
                // If nothing has been stored yet, the null is turned into 0 before the cast to the
                // flags type.
                var alreadyStoredAchievementFlag = (AchievementsReachedFlags)(_localValueStoreService.ReadIntValue(JourneyAchievementKey) ?? 0);
                var lastAchievementReachedFlag = await GetLastAchievementReachedFlagAsync();

                // The same highest badge has already been announced, so no alert is shown again.
                if (lastAchievementReachedFlag == alreadyStoredAchievementFlag)
                {
                    return;
                }

                // Guards against a flag that has no view model, for example None when journey data
                // is unavailable or progress is below 1 percent.
                if (!_allAchievementsViewModels.ContainsKey(lastAchievementReachedFlag))
                {
                    return;
                }

                var achievementViewModel = _allAchievementsViewModels[lastAchievementReachedFlag];

                if (achievementViewModel == null)
                {
                    return;
                }

                // The localized message template gets the badge title inserted into its format
                // slot.
                var message = string.Format(AppResources.ReceivedNewBadgeMessage, achievementViewModel.Title);
                _alertMessageService.ShowInfoAlertWithImage(achievementViewModel.Title, message, achievementViewModel.AchievedImageSource);
                // Storing the flag after the alert makes the next call at the same progress return
                // early at the equality check.
                _localValueStoreService.StoreIntValue(JourneyAchievementKey, (int)achievementViewModel.AchievementsReachedFlag);
                // The refresh makes the newly earned badge show its achieved image.
                UpdateAllAchievementsReached();
            }
            catch (Exception exception)
            {
                // Exceptions from reading, alerting or storing are logged and not rethrown.
                Log.Exception(exception);
            }
        }

        #endregion interface implementation

        #region helper

        /// <summary>
        /// The current image starts as the unachieved picture; the achieved picture is kept so that
        /// CheckForAchievementReached can swap it in later.
        /// </summary>
        private JourneyAchievementViewModel InitJourneyAchievementModel(string unachievedSuccessImageSource, string achievedSuccessImageSource,
            AchievementsReachedFlags achievementsReachedFlag, string titleString)
        {
            return new JourneyAchievementViewModelBuilder()
                .WithImageSource(unachievedSuccessImageSource)
                .WithUnachievedImageSource(unachievedSuccessImageSource)
                .WithAchievedImageSource(achievedSuccessImageSource)
                .WithAchievementFlag(achievementsReachedFlag)
                .WithTitle(titleString)
                .Build();
        }

        private async Task<AchievementsReachedFlags> GetAllAchievementsReachedFlagsAsnyc()
        {
            var journeyDataMaybe = await _journeyDataService.GetJourneyDataAsync();
            if (!journeyDataMaybe)
            {
                Log.Error("Could not retrieve journey data");
                return AchievementsReachedFlags.None;
            }

            // The cast truncates toward zero: a progress of 0.6 gives 60, which yields Newby,
            // Beginner and Advanced, while 0.999 gives 99, so Expert needs a progress of 1.0 or
            // more.
            var journeyRelativeProgress = (int)(journeyDataMaybe.Object.JourneyCurrentJourneyProgress * 100);
            return GetAllAchievementsReachedFlags(journeyRelativeProgress);
        }

        private void CheckForAchievementReached(JourneyAchievementViewModel currentAchievementModel, AchievementsReachedFlags achievements)
        {
            // The image changes only when every bit of this badge's flag is present in the
            // combined set.
            if (!IsAchievementReached(achievements, currentAchievementModel.AchievementsReachedFlag))
            {
                return;
            }

            currentAchievementModel.ImageSource = currentAchievementModel.AchievedImageSource;
        }

        /// <summary>
        /// Thresholds are checked in ascending order and each one adds its flag, so the result
        /// holds every badge up to the highest one reached; 0 percent returns None.
        /// </summary>
        private AchievementsReachedFlags GetAllAchievementsReachedFlags(int journeyProgress)
        {
            int currentProgress = journeyProgress;
            var achievedFlag = AchievementsReachedFlags.None;

            if (IsMinProgressReached(currentProgress, 1))
            {
                // Plain assignment replaces the starting None, so None never ends up combined with
                // a real badge.
                achievedFlag = AchievementsReachedFlags.Newby;
            }

            if (IsMinProgressReached(currentProgress, 25))
            {
                achievedFlag |= AchievementsReachedFlags.Beginner;
            }

            if (IsMinProgressReached(currentProgress, 50))
            {
                achievedFlag |= AchievementsReachedFlags.Advanced;
            }

            if (IsMinProgressReached(currentProgress, 75))
            {
                achievedFlag |= AchievementsReachedFlags.Professional;
            }

            if (IsMinProgressReached(currentProgress, 100))
            {
                achievedFlag |= AchievementsReachedFlags.Expert;
            }

            return achievedFlag;
        }

        /// <summary>
        /// Fetches the data and computes the percentage the same way as
        /// GetAllAchievementsReachedFlagsAsnyc, but maps the result to the single highest badge.
        /// </summary>
        private async Task<AchievementsReachedFlags> GetLastAchievementReachedFlagAsync()
        {
            var journeyDataMaybe = await _journeyDataService.GetJourneyDataAsync();
            if (!journeyDataMaybe)
            {
                Log.Error("Could not retrieve journey data");
                return AchievementsReachedFlags.None;
            }

            var journeyRelativeProgress = (int)(journeyDataMaybe.Object.JourneyCurrentJourneyProgress * 100);
            return GetLastAchievementReachedFlag(journeyRelativeProgress);
        }

        private AchievementsReachedFlags GetLastAchievementReachedFlag(int journeyProgress)
        {
            int currentProgress = journeyProgress;

            // Checking runs from the highest threshold down and the first match returns, so 60
            // gives Advanced and 0 gives None.
            if (IsMinProgressReached(currentProgress, 100))
            {
                return AchievementsReachedFlags.Expert;
            }
            if (IsMinProgressReached(currentProgress, 75))
            {
                return AchievementsReachedFlags.Professional;
            }
            if (IsMinProgressReached(currentProgress, 50))
            {
                return AchievementsReachedFlags.Advanced;
            }
            if (IsMinProgressReached(currentProgress, 25))
            {
                return AchievementsReachedFlags.Beginner;
            }
            if (IsMinProgressReached(currentProgress, 1))
            {
                return AchievementsReachedFlags.Newby;
            }

            return AchievementsReachedFlags.None;
        }

        private static bool IsMinProgressReached(double progress, double minProgressFirstSuccess)
        {
            // The int percentage is widened to double; an exactly equal value counts as reached,
            // so 25 gives Beginner.
            return progress >= minProgressFirstSuccess;
        }

        private static bool IsAchievementReached(AchievementsReachedFlags allAchievements, AchievementsReachedFlags achievementToCheckFor)
        {
            return allAchievements.HasFlag(achievementToCheckFor);
        }

        #endregion helper
    }
}
