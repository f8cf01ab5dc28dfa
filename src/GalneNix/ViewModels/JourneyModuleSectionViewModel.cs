/*
 * Turns a journey's assignments into the module section of a journey screen. Assignments are
 * grouped into modules by their Week value, with negative keys marking the prefitting module. Each
 * module becomes an info button with a title, an enabled state, a status image and a command that
 * opens the module detail page. SetModuleSection drives the whole pass and sets the prefitting
 * flag that DidCustomerEndModule later reads. Module timing comes from the journey start date plus
 * the module length in days for each module key.
 */
using System;
using Acoustic.Core.Api;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using GalneNix.Builder;
using GalneNix.Enums;
using GalneNix.Models;
using GalneNix.Models.UserTacking;
using GalneNix.Resources;
using GalneNix.Services;
using GalneNix.Views;
using Telravio.Core;
using Telravio.Core.Builder;
using Telravio.Core.Logging;
using Telravio.Core.MVVM;
using Telravio.Core.MVVM.Services;
using Telravio.Core.Navigation;
using Xamarin.Forms;

namespace GalneNix.ViewModels
{
    public class JourneyModuleSectionViewModel : PropertyChangedHandlerBase
    {
        private readonly INavigationService<PropertyChangedHandlerBase> _navigationService;
        private readonly IBonusLessonService _bonusLessonService;
        private readonly ICommandFactoryService _commandFactoryService;
        private readonly IUserTrackingAndFilteringService _userTrackingService;
        private readonly ICustomerService _customerService;
        private readonly IJourneyService _journeyService;
        private readonly IPrefittingQuizPreparationService _prefittingQuizService;

        /// <summary>
        /// Fallback module length, used when the journey's ModuleLength is zero or negative.
        /// </summary>
        private const int NumberOfDaysInWeek = 7;

        private const string DoneModuleImageSource = "table_Done.png";
        private const string CurrentModuleImageSource = "table_Current.png";
        /// <summary>
        /// Shown both for modules that are not yet available and for available modules that are
        /// neither finished nor current.
        /// </summary>
        private const string ModuleNotStartedButAvailable = "table_Undone.png";

        /// <summary>
        /// Turns a zero-based Week key into the one-based number shown in titles.
        /// </summary>
        private const int ModuleNameIncrementer = 1;

        private InfoButtonSectionViewModel _moduleSection;
        /// <summary>
        /// Set on each SetModuleSection call and read by DidCustomerEndModule; it stays false until
        /// the first call.
        /// </summary>
        private bool _isCurrentlyPrefitting;

        public JourneyModuleSectionViewModel(INavigationService<PropertyChangedHandlerBase> navigationService,
            IBonusLessonService bonusLessonService, ICommandFactoryService commandFactoryService,
            IUserTrackingAndFilteringService userTrackingService,
            IJourneyService journeyService,
            IPrefittingQuizPreparationService prefittingQuizService,
            ICustomerService customerService)
        {
            _navigationService = navigationService;
            _bonusLessonService = bonusLessonService;
            _commandFactoryService = commandFactoryService;
            _userTrackingService = userTrackingService;
            _journeyService = journeyService;
            _prefittingQuizService = prefittingQuizService;
            _customerService = customerService;

            InitModuleSection();
        }

        public InfoButtonSectionViewModel ModuleSection
        {
            get { return _moduleSection; }
            set { SetValue(ref _moduleSection, value); }
        }

        /// <summary>
        /// Creates the titled section with no buttons; SetModuleSection fills it later.
        /// </summary>
        private void InitModuleSection()
        {
            var sectionTitle = AppResources.HearingSuccessModuleSectionTitle;
            ModuleSection = new InfoButtonSectionViewModelBuilder()
                .WithTitle(sectionTitle)
                .Build();
        }

        public async Task SetModuleSection(JourneyData journeyData)
        {
            // The bonus lesson service is initialized before the empty check, so its state matches
            // this journey even when there are no assignments.
            _bonusLessonService.Initialize(journeyData);

            var assignmentsQuery = journeyData.JourneyAssignments;
            if (assignmentsQuery == null || !assignmentsQuery.Any())
            {
                // Returns without touching ModuleSection, so buttons from an earlier call stay in
                // place.
                return;
            }

            var assignments = assignmentsQuery.ToList();
            // Each group is one module keyed by Week and sorted ascending, so a prefitting module
            // with key -1 comes first.
            var assignmentsByModuleQuery = assignments.GroupBy(assignment => assignment.Week).OrderBy(assignment => assignment.Key);

            var infoButtonsToAddToModuleSection = new HashSet<InfoButtonViewModel>();
            // For example, a ModuleLength of 0 gives 7-day modules, and a ModuleLength of 10 gives
            // 10-day modules.
            var moduleAvailabilityInDays = journeyData.ModuleLength > 0 ? journeyData.ModuleLength : NumberOfDaysInWeek;

            _isCurrentlyPrefitting = journeyData.IsPrefittingCustomer && journeyData.JourneyStatus.Equals(JourneyStatus.PREFITTING);

            // The start falls back from the started time to the created time, then to
            // DateTime.MinValue, so module dates can still be computed when both are missing.
            var journeyStartDate = journeyData.StartedDateTime ?? journeyData.CreatedDateTime;
            var journeyStartDateTime = journeyStartDate ?? DateTime.MinValue;

            // moduleIndex counts positions in the ordered groups and differs from the key when a
            // prefitting module exists: keys -1, 0 and 1 get indexes 0, 1 and 2.
            int moduleIndex = 0;
            foreach (var module in assignmentsByModuleQuery)
            {
                var moduleTitle = CreateModuleTitle(module);
                
                var assignmentsForModuleQuery = module.ToList();
                var navigateToModuleCommand = CreateNavigateToModuleCommand(assignmentsForModuleQuery, moduleTitle, moduleIndex);

                var currentDate = DateTime.Today;
                var moduleKey = module.Key;
                var moduleAvailableDate = GetModuleAvailableDate(journeyStartDateTime, moduleKey, moduleAvailabilityInDays);
                var moduleAvailableDateTime = moduleAvailableDate.Date;

                // While the customer is prefitting, only the negative-key module is enabled.
                // Otherwise a module opens on its available date; for example, a start of 1 March
                // with 7-day modules opens key 2 on 15 March.
                var isModuleAvailableYet = _isCurrentlyPrefitting ? moduleKey < 0 : moduleAvailableDateTime <= currentDate;
                // Modules that are not available yet skip the completion check and show the
                // not-started image.
                var moduleImageSource = isModuleAvailableYet ? await SelectImageSourceForModule(assignments, assignmentsForModuleQuery, journeyStartDateTime, moduleKey, moduleAvailabilityInDays) : ModuleNotStartedButAvailable;

                var infoButtonForModule =
                    new InfoButtonViewModelBuilder()
                        .WithTitle(moduleTitle)
                        .WithCommand(navigateToModuleCommand)
                        .WithImageSource(moduleImageSource)
                        .IsEnabled(isModuleAvailableYet)
                        .WithIconTint (Color.Transparent)
                        .WithInfoButtonType(InfoButtonType.Navigating)
                        .Build();

                infoButtonsToAddToModuleSection.Add(infoButtonForModule);

                moduleIndex++;
            }

            ModuleSection.SetInfoButtons(infoButtonsToAddToModuleSection);
        }

        /// <summary>
        /// A finished module gets the done image first. Otherwise a module is current while today
        /// lies between its available date and that date plus the module length, end excluded. For
        /// example, key 1 with a 1 March start and 7 days is current from 8 to 14 March. The last
        /// module keeps the current image after its window ends, until it is finished.
        /// </summary>
        public async Task<string> SelectImageSourceForModule(IEnumerable<Assignment> assignmentsInTotal, IEnumerable<Assignment> assignmentsForModuleQuery, DateTime journeyCreateDateTime, int moduleNumber, int moduleAvailabilityInDays)
        {
            var assignmentsForModule = assignmentsForModuleQuery.ToList();
            var didCustomerFinishModule = await DidCustomerEndModule(assignmentsForModule, moduleNumber);
            if (didCustomerFinishModule) return DoneModuleImageSource;

            var moduleAvailableDate = GetModuleAvailableDate(journeyCreateDateTime, moduleNumber, moduleAvailabilityInDays);
            
            var currentDate = DateTime.Today;
            var endOfModuleAvailabilityDate = moduleAvailableDate.AddDays(moduleAvailabilityInDays);
            var isCurrentModule = currentDate >= moduleAvailableDate.Date && currentDate < endOfModuleAvailabilityDate.Date;

            var isLastModule = IsModuleLastModule(assignmentsInTotal, moduleNumber);

            return isCurrentModule || isLastModule ? CurrentModuleImageSource : ModuleNotStartedButAvailable;
        }

        public async Task<bool> DidCustomerEndModule(IEnumerable<Assignment> assignmentsForModule, int numberOfModule)
        {
            // The quiz service is asked only for prefitting modules. For any other module,
            // customerEndedPreFittingExercises stays false and is not used.
            var currentModueIsPrefitting = numberOfModule < 0;
            var customerEndedPreFittingExercises = numberOfModule < 0 && !_isCurrentlyPrefitting;
            if (currentModueIsPrefitting)
            {
                customerEndedPreFittingExercises = (await _prefittingQuizService.GetPrefittingQuizStateAsync()).Equals(LessonQuizState.Finished) || !_isCurrentlyPrefitting;
            }

            // With bonus lessons activated, every assignment needs a rating. Otherwise bonus
            // assignments are ignored, and a module whose assignments are all bonus counts as
            // ended, since All is true on an empty sequence.
            var areBonusLessonsActivated = _bonusLessonService.AreBonusLessonsActivated(numberOfModule);
            bool Query(Assignment assignment) => assignment.Rating != null;

            if (areBonusLessonsActivated)
            {
                var didCustomerEndModule = assignmentsForModule.All(Query);
                // A regular module ends when the ratings are complete. A prefitting module counts
                // as ended whenever the customer is no longer prefitting; during prefitting it
                // also needs the quiz finished and the ratings complete.
                return !currentModueIsPrefitting && didCustomerEndModule ||
                       currentModueIsPrefitting && (_isCurrentlyPrefitting && customerEndedPreFittingExercises && didCustomerEndModule || !_isCurrentlyPrefitting);
            }

            var didCustomerEndModuleExcludingBonusLessons = assignmentsForModule.Where(assignment => !assignment.IsBonus).All(Query);
            return !currentModueIsPrefitting && didCustomerEndModuleExcludingBonusLessons ||
                   currentModueIsPrefitting && (_isCurrentlyPrefitting && customerEndedPreFittingExercises && didCustomerEndModuleExcludingBonusLessons || !_isCurrentlyPrefitting);
        }

        /// <summary>
        /// assignmentsInTotal must not be empty, because Max throws on an empty sequence;
        /// SetModuleSection's early return ensures this. Any key at or above the highest Week
        /// counts as the last module.
        /// </summary>
        private static bool IsModuleLastModule(IEnumerable<Assignment> assignmentsInTotal, int moduleNumber)
        {
            var greatestModuleKeyQuery = assignmentsInTotal.Max(assignment => assignment.Week);

            var isLastModule = moduleNumber >= greatestModuleKeyQuery;
            return isLastModule;
        }

        /// <summary>
        /// Negative keys are clamped to zero, so the prefitting module shares module 0's start
        /// date. Key 3 with 10-day modules starting 1 March gives 31 March.
        /// </summary>
        private static DateTime GetModuleAvailableDate(DateTime journeyStartDateTime, int moduleNumber, int moduleAvailabilityInDays)
        {
            var numberOfModule = Math.Max(0, moduleNumber);
            return journeyStartDateTime.AddDays(moduleAvailabilityInDays * numberOfModule);
        }

        /// <summary>
        /// Key 0 yields the prefix, " 1:  " and the first headline. Negative keys yield only the
        /// description, with no number.
        /// </summary>
        private string CreateModuleTitle(IGrouping<int, Assignment> module)
        {
            var hearingSuccessModulePrefix = AppResources.HearingSuccessModulePrefix;
            var descriptionInTitle = GetModuleDescriptionInTitle(module.Key);
            var currentModuleNumber = module.Key + ModuleNameIncrementer;
            var moduleTitle = module.Key >= 0 ? $"{hearingSuccessModulePrefix} {currentModuleNumber}{":  "}" : string.Empty;
            return moduleTitle + descriptionInTitle;
        }

        private string GetModuleDescriptionInTitle(int moduleKey)
        {
            switch (moduleKey)
            {
                case -1:
                    return AppResources.PreFittingModuleName;
                case 0:
                    return AppResources.ModuleOneHeadline;
                case 1:
                    return AppResources.ModuleTwoHeadline;
                case 2:
                    return AppResources.ModuleThreeHeadline;
                case 3:
                    return AppResources.ModuleFourHeadline;
                // Keys outside -1 to 3 log an error and give an empty description, leaving only
                // the numbered prefix as the title.
                default:
                    Log.Error("Module key not mapped to title");
                    return string.Empty;
            }
        }

        private ICommand CreateNavigateToModuleCommand(IEnumerable<Assignment> assignmentsInModule, string moduleTitle, int moduleIndex)
        {
            var assignmentsInModuleQuery = assignmentsInModule;
            var navigationCommand = new Action(() =>
            {
                // SetModuleSection passes a List, so the IList cast succeeds and no new list is
                // built when the command runs.
                var assignments = assignmentsInModuleQuery as IList<Assignment> ?? assignmentsInModuleQuery.ToList();
                // First always finds an element because GroupBy yields no empty groups, and all
                // assignments in a group share one Week.
                var isPrefittingModule = assignments.First().Week < 0;
                if (isPrefittingModule)
                {
                    // The tracking method is async void, so navigation continues without waiting
                    // for the event to be sent.
                    TrackPrefittingModuleStartedEvent();
                }

                var hearingSuccessModule = CreateModuleData(assignments, moduleTitle, moduleIndex, isPrefittingModule);

                var navigationArgs = new BaseNavigationArgsBuilder()
                    .WithPayload(hearingSuccessModule)
                    .BuildBase();

                // A new detail view model is created on each execution and receives the module
                // through the navigation payload.
                var moduleDetailViewModel = BaseViewModel.CreateViewModel<ModuleDetailViewModel>();
                _navigationService.Navigate(moduleDetailViewModel, navigationArgs);
            });

            return _commandFactoryService.Create(navigationCommand);
        }

        /// <summary>
        /// Only Task lessons (passed as hearing lessons) and Educational lessons are kept;
        /// assignments with any other lesson type appear in neither list.
        /// </summary>
        private static HearingSuccessModule CreateModuleData(IEnumerable<Assignment> assignmentsInModuleQuery, string moduleTitle, int moduleIndex, bool isPrefittingModule)
        {
            var assignmentsInModule = assignmentsInModuleQuery.ToList();
            var hearingLessonsQuery = assignmentsInModule.Where(assignment => assignment.Lesson.Type == LessonType.Task);
            var educationalLessonsQuery = assignmentsInModule.Where(assignment => assignment.Lesson.Type == LessonType.Educational);

            return new HearingSuccessModuleBuilder()
                .WithTitle(moduleTitle)
                .WithIndex(moduleIndex)
                .WithHearingLessons(hearingLessonsQuery)
                .WithEducationalLessons(educationalLessonsQuery)
                .WithPrefittingFlag(isPrefittingModule)
                .Build();
        }

        private async void TrackPrefittingModuleStartedEvent()
        {
            Models.Customer customer = await _customerService.GetCustomerAsync();
            // No event is tracked when no customer is returned, and a customer without an Id is
            // tracked with an empty id string.
            if (customer == null)
            {
                return;
            }
            string customerId = customer.Id.HasValue ? customer.Id.Value.ToString() : string.Empty;
            TrackableActionContextData trackableActionContextData = new TrackableActionContextDataBuilder()
                .WithDataSet(
                    TrackableAppointmentPreparationModuleClicked.CustomerIdDataSetId, customerId)
                .Build();
            TrackableAction trackableAction = new TrackableActionBuilder()
                .WithId(TrackableAppointmentPreparationModuleClicked.TrackPrefittingStartedActionId)
                .WithContextData(trackableActionContextData).Build();

            _userTrackingService.Track(trackableAction);
        }
    }
}
