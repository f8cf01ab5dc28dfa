/*
 * Shows a hearing success module as three sections of info buttons: hearing lessons, educational
 * lessons and a quiz section. NavigatedTo either gets a HearingSuccessModule payload or some other
 * payload. A module payload rebuilds the lesson buttons, sets the title and is stored in
 * _currentModuleData. Any other payload re-runs the bonus lesson update and refreshes the button
 * images from the module stored earlier. Both paths rebuild the quiz section, which gets a
 * prefitting questionnaire button only for a prefitting module. Each lesson button creates its
 * detail view model, sends a tracking event for lessons with a negative week, and navigates with
 * the lesson and module IDs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Telravio.Core.Builder;
using Telravio.Core.Logging;
using Telravio.Core.MVVM;
using Telravio.Core.MVVM.Services;
using Telravio.Core.Navigation;
using GalneNix.Builder;
using GalneNix.Enums;
using GalneNix.Models;
using GalneNix.Models.Navigation;
using GalneNix.Models.UserTacking;
using GalneNix.Resources;
using GalneNix.Services;
using GalneNix.Views;
using Xamarin.Forms;

namespace GalneNix.ViewModels
{
    /// <summary>
    /// NavigatedTo and NavigateFrom are the INavigateable members; all section content is filled
    /// from NavigatedTo, not from the constructor.
    /// </summary>
    public class ModuleDetailViewModel : ViewWithTitleViewModel, INavigateable
    {
        private readonly ICommandFactoryService _commandFactoryService;
        private readonly ILocalizationService _localizationService;
        private readonly INavigationService<PropertyChangedHandlerBase> _navigationService;
        private readonly IBonusLessonService _bonusLessonService;
        private readonly IUserTrackingAndFilteringService _userTrackingService;
        private readonly ICustomerService _customerService;
        private readonly ILessonsQuizService _lessonsQuizService;
        private readonly IPrefittingQuizPreparationService _prefittingQuizPreparationService;
        private readonly ILocalValueStoreService _localValueStoreService;
        private readonly IJourneyService _journeyService;
        private readonly IAlertMessageService _alertMessageService;
        private InfoButtonSectionViewModel _hearingLessonsSectionViewModel;
        private InfoButtonSectionViewModel _educationalLessonsSectionViewModel;
        private InfoButtonSectionViewModel _quizSectionViewModel;
        /// <summary>
        /// The module from the last module payload. NavigatedTo calls without a module payload read
        /// it back through HandleUpdateUiFromExistingData and ResolveAssignmentForLesson.
        /// </summary>
        private HearingSuccessModule _currentModuleData;
        /// <summary>
        /// False from the constructor until NavigatedTo copies the module's flag. It decides
        /// whether the quiz section gets a button, whether hearing lessons are hidden, and what
        /// educational lesson pages receive.
        /// </summary>
        private bool _isPrefittingModule;

        public InfoButtonSectionViewModel HearingLessonsSectionViewModel
        {
            get { return _hearingLessonsSectionViewModel; }
            set { SetValue(ref _hearingLessonsSectionViewModel, value); }
        }

        public InfoButtonSectionViewModel EducationalLessonsSectionViewModel
        {
            get { return _educationalLessonsSectionViewModel; }
            set { SetValue(ref _educationalLessonsSectionViewModel, value); }
        }

        public InfoButtonSectionViewModel QuizSectionViewModel
        {
            get { return _quizSectionViewModel; }
            set { SetValue(ref _quizSectionViewModel, value); }
        }

        public bool IsPrefittingModule
        {
            get { return _isPrefittingModule; }
            set { SetValue(ref _isPrefittingModule, value); }
        }

        public ModuleDetailViewModel(
            ICommandFactoryService commandFactoryService,
            INavigationService<PropertyChangedHandlerBase> navigationService,
            ILocalizationService localizationService,
            IBonusLessonService bonusLessonService,
            IUserTrackingAndFilteringService userTrackingService,
            ICustomerService customerService,
            ILessonsQuizService lessonsQuizService,
            IPrefittingQuizPreparationService prefittingQuizPreparationService,
            ILocalValueStoreService localValueStoreService,
            IJourneyService journeyService,
            IAlertMessageService alertMessageService)
        {
            _localizationService = localizationService;
            _navigationService = navigationService;
            _commandFactoryService = commandFactoryService;
            _bonusLessonService = bonusLessonService;
            _userTrackingService = userTrackingService;
            _lessonsQuizService = lessonsQuizService;
            _prefittingQuizPreparationService = prefittingQuizPreparationService;
            _localValueStoreService = localValueStoreService;
            _journeyService = journeyService;
            _alertMessageService = alertMessageService;
            _customerService = customerService;

            // Only titles are set here; the InfoButtons come later from NavigatedTo.
            // QuizSectionViewModel stays null until InitQuizLessonsSection assigns it.
            InitHearingLessonsSection();
            InitEducationalLessonsSection();

            IsPrefittingModule = false;
        }

        private void InitHearingLessonsSection()
        {
            string title = AppResources.HearingSuccessModuleHearingLessonTitle;
            HearingLessonsSectionViewModel = new InfoButtonSectionViewModelBuilder()
                .WithTitle(title)
                .Build();
        }

        private void InitEducationalLessonsSection()
        {
            string title = AppResources.HearingSuccessModuleEducationalLessonTitle;
            EducationalLessonsSectionViewModel = new InfoButtonSectionViewModelBuilder()
                .WithTitle(title)
                .Build();
        }

        /// <summary>
        /// Runs as async void, so callers do not wait. For a non-prefitting module the section is
        /// built at once from an empty builder; otherwise it is built after the prefitting quiz has
        /// been prepared.
        /// </summary>
        private async void InitQuizLessonsSection()
        {
            var quizSectionBuilder = new InfoButtonSectionViewModelBuilder();

            if (IsPrefittingModule)
            {
                await InitQuizSectionWithPrefittingQuizAsync(quizSectionBuilder);
            }

            // Assigning through the property raises the change notification, so a bound view sees
            // the section even though it arrives after the awaited work.
            QuizSectionViewModel = quizSectionBuilder.Build();
        }

        private async Task InitQuizSectionWithPrefittingQuizAsync(
            InfoButtonSectionViewModelBuilder quizSectionBuilder)
        {
            LessonQuiz prefittingLessonQuiz = await _prefittingQuizPreparationService.CreateLessonQuiz();

            // A quiz type of None means there is no questionnaire to offer, so the section is
            // hidden and no quiz is started.
            if (prefittingLessonQuiz.QuizType == LessonQuizType.None)
            {
                quizSectionBuilder.WithVisibility(false);
                return;
            }

            // A failed start is only logged; the button is still built from the same quiz object.
            if (!await _lessonsQuizService.TryStartLessonQuizAsync(prefittingLessonQuiz))
            {
                Log.Error("Error on starting preffiting quiz");
            }

            var startPrefittingQuizCommand =
                InitStartPrefittingQuizCommand(
                    prefittingLessonQuiz);

            // A finished quiz gets the done image; any other state gets the undone image.
            bool quizFinished = prefittingLessonQuiz.QuizState == LessonQuizState.Finished;
            string imageSource = GetImageSourceForInfoButton(!quizFinished);

            // The non-short-circuit | awaits IsPrefittingModeActiveAsync even when the quiz is
            // finished. The button is enabled if either is true, so an unfinished quiz outside
            // prefitting mode gives a disabled button.
            var isEnabled =
                prefittingLessonQuiz.QuizState == LessonQuizState.Finished
                | await _journeyService.IsPrefittingModeActiveAsync();

            var preFittingBuilder = new InfoButtonViewModelBuilder()
                .WithTitle(AppResources.PreFittingQuestionnaireTitle)
                .WithCommand(startPrefittingQuizCommand)
                .WithInfoButtonType(InfoButtonType.Navigating)
                .IsEnabled(isEnabled)
                .WithIconTint(Color.Transparent)
                .WithImageSource(imageSource);

            // The section shows just this one button and hides its own title.
            quizSectionBuilder
                .WithInfoButton(preFittingBuilder.Build())
                .WithVisibility(true)
                .WithTitleVisibility(false);
        }

        private ICommand InitStartPrefittingQuizCommand(LessonQuiz prefittingLessonQuiz)
        {
            // State is read when the button is tapped, not when it is built. Four outcomes are
            // checked in this order: the survey intro if the stored flag is not set and prefitting
            // is active; the already-sent modal if the quiz is finished; the quiz page if
            // prefitting is active; otherwise an alert.
            Action startPrefittingQuiz = async () =>
            {
                // A missing stored value counts as false, so with prefitting active the survey
                // intro comes first until the flag is written.
                bool healthInsuranceAskedInPrefitting =
                    _localValueStoreService.ReadBoolValue(Constants.LocalValueKey.IsPrefittingNeedAssesmentSurveyStarted) ?? false;

                bool prefittingSurveyNotStartedYet = !healthInsuranceAskedInPrefitting;
                bool isCurrentlyPrefitting = await _journeyService.IsPrefittingModeActiveAsync();

                var questionNavigationArgs = new BaseNavigationArgsBuilder()
                    .WithPayload(prefittingLessonQuiz)
                    .BuildBase();

                if (prefittingSurveyNotStartedYet && isCurrentlyPrefitting)
                {
                    // Questionaires are in order if prefittingSurveyNotStartedYet is true it goes first to prefitting survey
                    var prefittingSurveyIntroViewModel = CreateViewModel<PrefittingSurveyIntroViewModel>();
                    _navigationService.Navigate(prefittingSurveyIntroViewModel, questionNavigationArgs);
                }
                else if (await _prefittingQuizPreparationService.GetPrefittingQuizStateAsync() == LessonQuizState.Finished)
                {
                    // Opened modally and without navigation arguments, unlike the other two
                    // targets.
                    var prefittingSurveyAlreadySentViewModel = CreateViewModel<PrefittingSurveyAlreadySentViewModel>();
                    _navigationService.NavigateModal(prefittingSurveyAlreadySentViewModel);
                }
                else if (isCurrentlyPrefitting)
                {
                    var prefittingLessonQuizViewModel = CreateViewModel<LessonQuizViewModel>();
                    _navigationService.Navigate(prefittingLessonQuizViewModel, questionNavigationArgs);
                }
                else
                {
                    ShowSurveyCannotCompleteAlert();
                }
            };

            // The async lambda is an async void Action, so the command's call returns at the first
            // await while the navigation decision finishes later.
            return _commandFactoryService.Create(startPrefittingQuiz);
        }

        /// <summary>
        /// Reached only when the quiz is not finished and prefitting mode is not active; the last
        /// argument is passed as null.
        /// </summary>
        private void ShowSurveyCannotCompleteAlert()
        {
            string title = AppResources.PreFittingQuestionnaireNoSubmitTItle;
            string message = AppResources.PreFittingQuestionnaireNoSubmit;
            string endButton = AppResources.PreFittingEndButton;

            _alertMessageService.ShowCustomInfoAlertWithImage(title, message, endButton, null);
        }

        public void NavigatedTo(BaseNavigationArgs arg)
        {
            var data = arg.Payload;

            // Check if data is module data. Otherwise resolve original data
            if (!(data is HearingSuccessModule))
            {
                // A payload that is not a HearingSuccessModule, null included, takes this path and
                // works from the module stored by an earlier module navigation.
                HandleUpdateUiFromExistingData();
                InitQuizLessonsSection();
                return;
            }

            var hearingSuccessModuleData = (HearingSuccessModule)data;
            HandleModuleData(hearingSuccessModuleData);

            // HandleModuleData uses its parameter, so storing the module only afterwards does not
            // change the buttons it builds.
            _currentModuleData = hearingSuccessModuleData;

            IsPrefittingModule = _currentModuleData.IsPrefittingModule;

            // In a prefitting module the hearing lessons are hidden, and so is the educational
            // section's title.
            HearingLessonsSectionViewModel.IsVisible = !IsPrefittingModule;

            if (IsPrefittingModule)
            {
                EducationalLessonsSectionViewModel.IsTitleVisible = false;
            }

            // Rebuilt on every navigation, so the quiz image and enabled state follow the current
            // quiz state.
            InitQuizLessonsSection();
        }

        private void HandleModuleData(HearingSuccessModule moduleData)
        {
            UpdateHearingLessons(moduleData);
            UpdateEducationalLessons(moduleData);

            Title = moduleData.Title;
        }

        /// <summary>
        /// Builds one navigating button per assignment, in ascending Order. Bonus assignments are
        /// skipped unless bonus lessons are activated for the module's Index. The whole set
        /// replaces the section's InfoButtons, and the section's visibility is left as it is.
        /// </summary>
        private void UpdateHearingLessons(HearingSuccessModule moduleData)
        {
            var hearingLessonsViewModels = new HashSet<InfoButtonViewModel>();

            IEnumerable<Assignment> subItemsOrderedByOrder = SubItemsOrderedByOrder(moduleData.HearingLessonsItem);
            bool areBonusLessonsActive = _bonusLessonService.AreBonusLessonsActivated(moduleData.Index);

            foreach (Assignment assignment in subItemsOrderedByOrder)
            {
                if (!areBonusLessonsActive && assignment.IsBonus)
                {
                    continue;
                }

                Lesson assignmentLesson = assignment.Lesson;
                string assignmentLessonTitle = assignmentLesson.Title;

                // The foreach variable is a fresh variable on each pass, so each lambda navigates
                // to its own assignment and lesson.
                Action makeLessonNavigation = () =>
                {
                    var hearingLessonDetailViewModel = CreateViewModel<HearingLessonDetailViewModel>();

                    TriggerPrefittingLessonTrackingEvent(assignment, assignmentLesson);

                    hearingLessonDetailViewModel.Assignment = assignment;
                    hearingLessonDetailViewModel.Title = assignmentLessonTitle;

                    var hearingLessonNavigationArgs = new LessonNavigationArgsBuilder()
                        .WithLessonID(assignmentLesson.Id)
                        .WithModuleID(moduleData.Index)
                        .Build();

                    _navigationService.Navigate(hearingLessonDetailViewModel, hearingLessonNavigationArgs);
                };

                ICommand infoButtonCommand = _commandFactoryService.Create(makeLessonNavigation);
                string imageSourceForAssignment = GetImageSourceForAssignment(assignment);

                var transparentColor = Color.Transparent;

                var infoButton = new InfoButtonViewModelBuilder()
                    .WithTitle(assignmentLessonTitle)
                    .WithImageSource(imageSourceForAssignment)
                    .WithCommand(infoButtonCommand)
                    .WithIconTint(transparentColor)
                    .WithInfoButtonType(InfoButtonType.Navigating)
                    .Build();

                hearingLessonsViewModels.Add(infoButton);
            }

            // Assigning a new set, rather than changing the old one, lets the section pick up the
            // change through its setter.
            HearingLessonsSectionViewModel.InfoButtons = hearingLessonsViewModels;
        }

        /// <summary>
        /// OrderBy is stable, so assignments with equal Order keep their source order. The result
        /// is computed when it is enumerated.
        /// </summary>
        private static IOrderedEnumerable<Assignment> SubItemsOrderedByOrder(HearingSuccessModuleItem<Assignment> moduleItem)
        {
            HearingSuccessModuleItem<Assignment> currentHearingLessons = moduleItem;

            return currentHearingLessons.SubItems.OrderBy(item => item.Order);
        }

        private static string GetImageSourceForAssignment(Assignment assignment)
        {
            // An assignment without a Rating counts as not finished and gets the undone image.
            bool notRateYet = assignment.Rating == null;
            return GetImageSourceForInfoButton(notRateYet);
        }

        private static string GetImageSourceForInfoButton(bool isNotFinishedYet)
        {
            // Example: true gives "table_Undone.png" and false gives "table_Done.png".
            return isNotFinishedYet ? "table_Undone.png" : "table_Done.png";
        }

        private void UpdateEducationalLessons(HearingSuccessModule moduleData)
        {
            var educationalLessonsViewModels = new HashSet<InfoButtonViewModel>();

            IEnumerable<Assignment> subItemsOrderedByOrder = SubItemsOrderedByOrder(moduleData.EducationalLessonsItem);

            var bonusLessonsActivated = _bonusLessonService.AreBonusLessonsActivated(moduleData.Index);

            foreach (Assignment assignment in subItemsOrderedByOrder)
            {
                if (!bonusLessonsActivated && assignment.IsBonus)
                {
                    continue;
                }

                Lesson assignmentLesson = assignment.Lesson;
                string assignmentLessonTitle = assignmentLesson.Title;

                Action makeLessonNavigation = () =>
                    {
                        var educationalLessonDetailViewModel =
                            CreateViewModel<GenericContentViewModel>();

                        TriggerPrefittingLessonTrackingEvent(assignment, assignmentLesson);

                        educationalLessonDetailViewModel.Assignment = assignment;
                        educationalLessonDetailViewModel.Title = assignmentLessonTitle;
                        // Read when the lambda runs, so it sees the value NavigatedTo sets after
                        // HandleModuleData has built the buttons.
                        educationalLessonDetailViewModel.IsPrefittingLesson = IsPrefittingModule;

                        var educationalLessonNavigationArgs = new LessonNavigationArgsBuilder()
                            .WithModuleID(moduleData.Index)
                            .WithLessonID(assignmentLesson.Id)
                            .Build();

                        _navigationService.Navigate(educationalLessonDetailViewModel, educationalLessonNavigationArgs);
                    };

                ICommand infoButtonCommand = _commandFactoryService.Create(makeLessonNavigation);

                string imageSourceForAssignment = GetImageSourceForAssignment(assignment);
                var transparentColor = Color.Transparent;

                var infoButton = new InfoButtonViewModelBuilder()
                    .WithTitle(assignmentLessonTitle)
                    .WithCommand(infoButtonCommand)
                    .WithImageSource(imageSourceForAssignment)
                    .WithIconTint(transparentColor)
                    .WithInfoButtonType(InfoButtonType.Navigating)
                    .Build();

                educationalLessonsViewModels.Add(infoButton);
            }

            EducationalLessonsSectionViewModel.InfoButtons = educationalLessonsViewModels;
            // Hidden when no button remains, for example when every assignment is a bonus lesson
            // and bonus lessons are not activated.
            EducationalLessonsSectionViewModel.IsVisible = educationalLessonsViewModels.Count > 0;
        }

        private void TriggerPrefittingLessonTrackingEvent(Assignment assignment, Lesson assignmentLesson)
        {
            // A negative week marks a prefitting lesson. Week -1 is tracked; week 0 and later
            // weeks send no event.
            bool isTrackablePrefittingLesson = assignment.Week < 0;

            if (isTrackablePrefittingLesson)
            {
                // A null lesson Id is sent as an empty string.
                string lessonId = assignmentLesson.Id != null ? assignmentLesson.Id.Value.ToString() : string.Empty;

                // TrackPrefittingLessonEvent is async void, so the navigation that follows does
                // not wait for the customer lookup.
                TrackPrefittingLessonEvent(lessonId);
            }
        }

        private void HandleUpdateUiFromExistingData()
        {
            // The callback ignores its argument and rebuilds both lesson sections from the stored
            // module whenever UpdateBonusLessons invokes it.
            _bonusLessonService.UpdateBonusLessons(_currentModuleData, showBonusLessons =>
            {
                HandleModuleData(_currentModuleData);
            });

            // The buttons from both sections are copied into one list, so their images are
            // refreshed in a single pass.
            var allLessons = new List<InfoButtonViewModel>(HearingLessonsSectionViewModel.InfoButtons);
            allLessons.AddRange(EducationalLessonsSectionViewModel.InfoButtons);

            UpdateLessonsFromExistingData(allLessons);
        }

        private void UpdateLessonsFromExistingData(IEnumerable<InfoButtonViewModel> lessons)
        {
            foreach (InfoButtonViewModel infoViewModel in lessons)
            {
                // Buttons hold no link to their assignment, so the assignment is found again by
                // title.
                string imageSourceForAssignment = GetImageSourceForAssignment(ResolveAssignmentForLesson(infoViewModel));

                infoViewModel.ImageSource = imageSourceForAssignment;
            }
        }

        /// <summary>
        /// Educational assignments are put first, so when a title appears in both sections
        /// FirstOrDefault returns the educational one. With no match the result is null.
        /// </summary>
        private Assignment ResolveAssignmentForLesson(InfoButtonViewModel hearingLesson)
        {
            HearingSuccessModuleItem<Assignment> hearingLessonItem = _currentModuleData.HearingLessonsItem;

            var combinedLessons = new List<Assignment>(_currentModuleData.EducationalLessonsItem.SubItems);
            combinedLessons.AddRange(hearingLessonItem.SubItems);

            // The static Equals compares the two title strings and accepts null on either side.
            return combinedLessons.FirstOrDefault(assignment => Equals(assignment.Lesson.Title, hearingLesson.Title));
        }

        /// <summary>
        /// Runs as async void. Nothing is tracked when no customer is returned, and a null customer
        /// Id is sent as an empty string.
        /// </summary>
        private async void TrackPrefittingLessonEvent(string lessonId)
        {
            Customer customer = await _customerService.GetCustomerAsync();
            if (customer == null)
            {
                return;
            }

            string customerId = customer.Id != null ? customer.Id.Value.ToString() : string.Empty;

            TrackableActionContextData trackableActionContextData = new TrackableActionContextDataBuilder()
                .WithDataSet(Models.UserTacking.TrackablePrefittingLessonCompleted.CustomerIdDataSetId, customerId)
                .WithDataSet(Models.UserTacking.TrackablePrefittingLessonCompleted.LessonId, lessonId)
                .Build();

            var trackableAction = new TrackableActionBuilder()
                .WithId(Models.UserTacking.TrackablePrefittingLessonCompleted.TrackLessonCompletedActionId)
                .WithContextData(trackableActionContextData)
                .Build();

            // Both data sets are keyed by ids defined on TrackablePrefittingLessonCompleted.
            _userTrackingService.Track(trackableAction);
        }

        /// <summary>
        /// Leaving keeps every field, and the next NavigatedTo works from this state.
        /// </summary>
        public void NavigateFrom(BaseNavigationArgs arg)
        {
        }
    }
}
