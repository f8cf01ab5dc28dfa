/*
 * Decides, once per module, whether to offer a module's bonus lessons, and stores the user's
 * answer in the local value store. Initialize must supply the journey data first.
 * UpdateBonusLessons then checks the stored flags, the module's assignments and a day window
 * counted from the journey start, and shows a confirmation alert only if all of them pass. The
 * answer is saved as two opposite flags, passed to the caller's callback and reported to user
 * tracking.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalneNix.Builder;
using GalneNix.Models;
using GalneNix.Models.UserTacking;
using GalneNix.Resources;

namespace GalneNix.Services
{
    public class BonusLessonService: IBonusLessonService
    {
        /// <summary>
        /// Both keys are formatted with the zero-based module index, and reads and writes build the
        /// same string, so changing either text leaves earlier saved answers unread.
        /// </summary>
        private const string VisibilityKey = "BonussLessonForModule{0}";
        private const string BonusLessonCanceledKey = "BonusLessonCanceledForModule{0}";

        private JourneyData _journeyData;
        private readonly IAlertMessageService _alertMessageService;
        private readonly ILocalValueStoreService _localValueStoreService;
        /// <summary>
        /// Maps a journey's module length to extra days in the window; only lengths 3, 5 and 7 are
        /// present, and any other length makes the indexer throw KeyNotFoundException.
        /// </summary>
        private readonly Dictionary<int, int> _additionalLessonsDays;
        private readonly IUserTrackingAndFilteringService _userTrackingAndFilteringService;

        public BonusLessonService(IAlertMessageService alertMessageService,
            ILocalValueStoreService localValueStoreService, 
            IUserTrackingAndFilteringService userTrackingAndFilteringService)
        {
            _alertMessageService = alertMessageService;
            _localValueStoreService = localValueStoreService;
            _userTrackingAndFilteringService = userTrackingAndFilteringService;
            _additionalLessonsDays = new Dictionary<int, int>
            {
                { 3, 2 }, { 5, 3 }, { 7, 4 }
            };
        }

        public void Initialize(JourneyData data)
        {
            _journeyData = data;
        }

        private bool? GetBonusLessonVisibilityForModule(int module)
        {
            var key = string.Format(VisibilityKey, module);
            return _localValueStoreService.ReadBoolValue(key);
        }

        private void SaveBonusLessonVisibilityForModule(int module, bool decision)
        {
            var key = string.Format(VisibilityKey, module);
            _localValueStoreService.StoreBoolValue(key, decision);
        }

        /// <summary>
        /// A value that was never stored reads as null and counts as not activated.
        /// </summary>
        public bool AreBonusLessonsActivated(int moduleNumber)
        {
            var value = GetBonusLessonVisibilityForModule(moduleNumber);
            return value != null && value.Value;
        }

        private bool? GetBonusLessonCanceldValueForModule(int module)
        {
            var key = string.Format(BonusLessonCanceledKey, module);
            return _localValueStoreService.ReadBoolValue(key);
        }

        private void SaveBonusLessonCanceledValueForModule(int module, bool value)
        {
            var key = string.Format(BonusLessonCanceledKey, module);
            _localValueStoreService.StoreBoolValue(key, value);
        }

        public bool AreBonusLessonsCanceledForModule(int moduleNumber)
        {
            var value = GetBonusLessonCanceldValueForModule(moduleNumber);
            return value != null && value.Value;
        }

        /// <summary>
        /// Allows activation while the days since the journey was created are at most moduleNumber
        /// * (ModuleLength - 1) + extra days. For length 5 and index 1 that is 1 * 4 + 3 = 7 days,
        /// and for index 0 it is 3 days. Fractional days count, so 7.2 days already fails.
        /// </summary>
        private bool CanActivateBonusLessons(int moduleNumber)
        {
            // Bonuslektion anstoßen
            var numberOfModules = _journeyData.ModuleLength;
            var additionalDays = _additionalLessonsDays[numberOfModules];
            var journeyStart = _journeyData.CreatedDateTime.Value;
            var dateDiff = (DateTime.UtcNow - journeyStart).TotalDays;
            
                
            // moduleNumber = Zero based index. Die Module des Backends sind ein-basiert.
            // Deshalb ist auch das erste Modul in der Berechung enthalten.
            var maxDay = moduleNumber * (numberOfModules - 1) + additionalDays;

            return dateDiff <= maxDay;
        }

        public void UpdateBonusLessons(HearingSuccessModule module, Action<bool> callback)
        {
            var moduleNumber = module.Index;

            // Either stored answer ends the check here, so once the alert has been answered it is
            // never shown again for that module and the callback is not called.
            if (AreBonusLessonsCanceledForModule(moduleNumber))
            {
                return;
            }

            // Wenn die Bonus-Lektionen schon mal aktiviert waren,
            // dann soll sie nicht deaktivert werden können.
            if (AreBonusLessonsActivated(moduleNumber))
            {
                return;
            }

            // Assignments from hearing and educational lessons are pooled, and a null sub-item
            // list is skipped rather than failing.
            var assignments = new List<Assignment>();

            if (module.HearingLessonsItem.SubItems != null)
            {
                assignments.AddRange(module.HearingLessonsItem.SubItems);
            }

            if (module.EducationalLessonsItem.SubItems != null)
            {
                assignments.AddRange(module.EducationalLessonsItem.SubItems);
            }

            // All three results are computed before the test, so an unmapped module length or
            // missing journey data throws even when the module is incomplete.
            var moduleIsComplete = ModuleIsComplete(assignments);
            var hasBonusLessons = ModuleHasBonusLessons(assignments);
            var canActivateBonusLessons = CanActivateBonusLessons(moduleNumber);

            // On any failed condition the method returns without calling the callback.
            if (!moduleIsComplete || !hasBonusLessons || !canActivateBonusLessons) 
            {
                return;
            }

            ShowBonusLessonsAlert(moduleNumber, callback);
        }

        private void ShowBonusLessonsAlert(int module, Action<bool> callback)
        {
            _alertMessageService.ShowConfirmationAlert(
                AppResources.TitleCongratulations, 
                AppResources.TextBonusLessonAlert,
                AppResources.CaptionNoThankYou,
                AppResources.CaptionMoreTrainings,
                isCancel =>
                    {
                        // The two flags are always stored as opposites, and the callback receives
                        // true when the offer was accepted.
                        SaveBonusLessonVisibilityForModule(module, !isCancel);
                        SaveBonusLessonCanceledValueForModule(module, isCancel);

                        callback(!isCancel);
                        TrackBonusLessonPushed(module, isCancel);
                    });
        }

        private void TrackBonusLessonPushed(int moduleNumber, bool isDeclined)
        {
            // currentDayOfModule uses the same formula as the activation limit, so the reported
            // day of module is that window limit, for example 7 for index 1 of a five-module
            // journey. Day of journey is the elapsed days cut to a whole number, so 6.8 becomes 6.
            var numberOfModules = _journeyData.ModuleLength;
            var additionalDays = _additionalLessonsDays[numberOfModules];
            var journeyStart = _journeyData.CreatedDateTime.Value;
            var dateDiff = (DateTime.UtcNow - journeyStart).TotalDays;
            
                
            // moduleNumber = Zero based index. Die Module des Backends sind ein-basiert.
            // Deshalb ist auch das erste Modul in der Berechung enthalten.
            var currentDayOfModule = moduleNumber * (numberOfModules - 1) + additionalDays;

            var contextData = new TrackableActionContextDataBuilder()
                .WithDataSet(TrackableBonusLessonPushed.DayOfJourney, ((int)dateDiff).ToString())
                .WithDataSet(TrackableBonusLessonPushed.DayOfModule, currentDayOfModule.ToString())
                .WithDataSet(TrackableBonusLessonPushed.CurrentModule, "Module " + (moduleNumber+1))
                .WithDataSet(TrackableBonusLessonPushed.ModuleLength, numberOfModules.ToString())
                .WithDataSet(TrackableBonusLessonPushed.BonusLessonDeclined, isDeclined ? "true" : "false")
                .Build();

            var trackableAction = new TrackableActionBuilder()
                .WithId(TrackableBonusLessonPushed.BonusLessonPushedId)
                .WithContextData(contextData)
                .Build();

            _userTrackingAndFilteringService.Track(trackableAction);
        }

        private static bool ModuleIsComplete(IEnumerable<Assignment> assigments)
        {
            // Unrated bonus assignments do not block completion. All on an empty set is true, so a
            // pool with only bonus assignments counts as complete.
            return assigments
                .Where(assignment => !assignment.IsBonus)
                .All(assignment => assignment.Rating != null);
        }

        private static bool ModuleHasBonusLessons(IEnumerable<Assignment> assigments)
        {
            return assigments.Any(assignment => assignment.IsBonus);
        }
    }
}
