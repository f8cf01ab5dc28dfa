/*
 * Drives the detail page of a hearing lesson. The page shows the heading, texts and top image
 * taken from the bound Assignment, shows the lesson's how-to text in an alert, and hosts a
 * satisfaction rating widget. A rating picked in the widget flows through OnSelectedRatingChanged
 * and ChoiceSelected, which store it on the Assignment. Ratings that SatisfactionRating does not
 * mark as quiz-provoking are then submitted to the backend, tracked, and the page goes back; other
 * ratings start a lesson quiz and navigate to its page. The widget is enabled only while the
 * device is online and no rating exists, and this is recomputed on connectivity changes and in
 * Init.
 */
using System;
using System.Net;
using System.Windows.Input;
using GalneNix.Builder;
using GalneNix.Enums;
using GalneNix.Exceptions;
using GalneNix.Models;
using GalneNix.Models.Navigation;
using GalneNix.Resources;
using GalneNix.Services;
using System.Threading.Tasks;
using Telravio.Core.MVVM;
using Telravio.Core.MVVM.Services;
using Telravio.Core.Navigation;
using Telravio.Core.Patterns;
using GalneNix.Models.UserTacking;
using Telravio.Core.Patterns.Builder;
using Telravio.Core.Utils;
using GalneNix.Widgets;
using Telravio.Core.Logging;

namespace GalneNix.ViewModels
{
    public class HearingLessonDetailViewModel : ViewWithTitleViewModel, INavigateable
    {
        private readonly IAlertMessageService _alertMessageService;
        private readonly IQuizService _quizService;
        private readonly ISubmitQuizResultService _submitQuizResultService;
        private readonly INavigationService<PropertyChangedHandlerBase> _navigationService;
        private readonly IAppConnectivityService _appConnectivityService;
        private readonly ICommandFactoryService _commandFactoryService;
        private readonly IJourneyDataService _journeyDataService;
        private readonly ILessonsQuizService _lessonsQuizService;
        private bool _isTopImageVisible;
        private ICommand _howToCommand;
        private RatingViewModel _lessonRatingViewModel;
        private Assignment _assignment;
        private readonly IUserTrackingAndFilteringService _userTrackingService;
        /// <summary>
        /// Both ids are filled only by NavigatedTo with LessonNavigationArgs. Until then they stay
        /// null and are tracked as empty strings.
        /// </summary>
        private int? _moduleId;
        private int? _lessonId;

        /// <summary>
        /// Getter of image on top of assignment page.
        /// Set to true by SetupTopImage if URL for image in lesson in assignment is not null.
        /// False when not any assignment or image is set.
        /// </summary>
        public bool IsTopImageVisible
        {
            get { return _isTopImageVisible; }
            set { SetValue(ref _isTopImageVisible, value); }
        }
        
        public ICommand HowToCommand
        {
            get { return _howToCommand; }
            set { SetValue(ref _howToCommand, value); }
        }

        public RatingViewModel LessonRatingViewModel
        {
            get { return _lessonRatingViewModel; }
            set { SetValue(ref _lessonRatingViewModel, value); }
        }
        
        public HearingLessonDetailViewModel(
            IAlertMessageService alertMessageService, 
            IQuizService quizService, 
            ISubmitQuizResultService submitQuizResultService,
            INavigationService<PropertyChangedHandlerBase> navigationService,
            IAppConnectivityService appConnectivityService,
            ICommandFactoryService commandCommandFactoryService,
            IUserTrackingAndFilteringService userTrackingService,
            IJourneyDataService journeyDataService,
            ILessonsQuizService lessonsQuizService)
        {
            _userTrackingService = userTrackingService;
            _commandFactoryService = commandCommandFactoryService;
            _appConnectivityService = appConnectivityService;
            _navigationService = navigationService;
            _alertMessageService = alertMessageService;
            _quizService = quizService;
            _submitQuizResultService = submitQuizResultService;
            _journeyDataService = journeyDataService;
            _lessonsQuizService = lessonsQuizService;
            // InitLessonRating must run before HandleConnectivityState, because
            // OnConnectivityChanged returns early while LessonRatingViewModel is null. In the
            // other order the initial enabled state would never be applied.
            InitHowToCommand();
            InitLessonRating();
            HandleConnectivityState();
        }

        
        private void InitHowToCommand()
        {
            // Without a command factory, HowToCommand stays null and the how-to button has no
            // action.
            if (_commandFactoryService == null)
            {
                Log.Error("Dependency not set");
                return;
            }

            Action performHowToCommand = () =>
            {
                // The action reads Assignment when it runs, not when it is created, so it shows
                // the how-to of whichever assignment is bound at tap time. A missing assignment
                // and a missing lesson both log the same message and show nothing.
                if (Assignment == null)
                {
                    LogCannotProceedWithShowingHowTo();
                    return;

                }

                Lesson lesson = Assignment.Lesson;

                if (lesson == null)
                {
                    LogCannotProceedWithShowingHowTo();
                    return;
                }

                string howTo = lesson.HowTo;
                _alertMessageService.ShowInfoAlert(AppResources.TitleHowTo, howTo);
            };

            HowToCommand = _commandFactoryService.Create(performHowToCommand);
        }

        private static void LogCannotProceedWithShowingHowTo()
        {
            Log.Error("No assignment defined, cannot show how-to");
        }

        private void HandleConnectivityState()
        {
            // InitSelectedItemInRatingWidget reads _appConnectivityService without this check, so
            // Init needs the service to be present.
            if (_appConnectivityService == null)
            {
                return;
            }

            // Removing the handler before adding it keeps exactly one subscription even if this
            // runs more than once.
            _appConnectivityService.StateChanged -= OnConnectivityChanged;
            _appConnectivityService.StateChanged += OnConnectivityChanged;

            // The handler is called once directly with the current state, so the widget starts in
            // the right enabled state instead of waiting for the first change event.
            OnConnectivityChanged(null, _appConnectivityService.CurrentConnectivityState);
        }

        private void OnConnectivityChanged(object sender, ConnectivityState e)
        {
            if (LessonRatingViewModel == null)
            {
                return;
            }

            // We do not want to trigger this code below when we do not have a valid LessonRatingViewModel, as we will get a null reference exception.

            if (_appConnectivityService.IsOnline)
            {
                // assume that we can update rating if no rating is set

                bool enabled = LessonRatingViewModel.SelectedRating == null;
                // For example, online with a rating of 3 already selected gives IsEnabled false,
                // so a chosen rating cannot be changed.
                LessonRatingViewModel.IsEnabled = enabled;
            }
            else
            {
                // when we are offline we do not want to be able to update the selected rating

                LessonRatingViewModel.IsEnabled = false;
            }
        }

        private void InitLessonRating()
        {
            // The widget's choices come from SatisfactionRatingOptions. Every selection change is
            // routed to OnSelectedRatingChanged, which starts the rating flow.
            SatisfactionRatingOptions ratingOptions = SatisfactionRatingOptions.Create();

            LessonRatingViewModel = new RatingViewModelBuilder()
                .WithSatisfactionRatings(ratingOptions.Collection)
                .WithDescriptionVisible(true)
                .WithOnSelectedChanged(OnSelectedRatingChanged)
                .Build();
        }

        private void OnSelectedRatingChanged(SatisfactionRating selectedRating)
        {
            // A null selection is logged and ignored, so nothing is stored or submitted.
            if (selectedRating == null)
            {
                Log.Error("Could not process rating");
                return;
            }

            ChoiceSelected(selectedRating.Value);
        }

        /// <summary>
        /// Init relies on Assignment having been set first; with no assignment, the widget keeps
        /// its construction state.
        /// </summary>
        public override void Init()
        {
            InitSelectedItemInRatingWidget();
        }

        /// <summary>
        /// The Assignment setter does not call this method, so callers must invoke it after setting
        /// Assignment for IsTopImageVisible to match TopImageUrl.
        /// </summary>
        public void SetupTopImage()
        {
            if (Assignment == null)
            {
                SetTopImageInvisible();
                return;
            }

            Lesson lesson = Assignment.Lesson;

            if (lesson != null && lesson.mediaItem != null)
            {
                // The image is visible exactly when TopImageUrl would return a non-null URL.
                IsTopImageVisible = lesson.mediaItem.Url != null;
                return;
            }
            
            SetTopImageInvisible();
        }

        private void SetTopImageInvisible()
        {
            IsTopImageVisible = false;
        }

        private void InitSelectedItemInRatingWidget()
        {
            if (_assignment == null)
            {
                return;
            }

            // The saved rating is pushed into the widget before the enabled state is computed. For
            // example, rating 4 while online gives IsEnabled false, no rating while online gives
            // true, and no rating while offline gives false.
            int? rating = _assignment.Rating;

            LessonRatingViewModel.SetRating(rating);

            bool isOnline = _appConnectivityService.IsOnline;

            // IsEnabled is set to all but when rating has a velue or when we are offline.
            LessonRatingViewModel.IsEnabled = !rating.HasValue && isOnline;
        }

        public Assignment Assignment
        {
            get { return _assignment; }
            set
            {
                // Setting the assignment raises change notifications for the four derived text and
                // image properties so bindings re-read them. IsTopImageVisible is not refreshed
                // here.
                _assignment = value;
                NotifyPropertyChange("HeadingText");
                NotifyPropertyChange("ExpectationText");
                NotifyPropertyChange("InstructionText");
                NotifyPropertyChange("TopImageUrl");
            }
        }

        public string TopImageUrl
        {
            get
            {
                // Each derived property returns null when the assignment or its lesson is missing,
                // so bindings get an empty value instead of an exception.
                if (Assignment == null || Assignment.Lesson == null || Assignment.Lesson.mediaItem == null)
                {
                    return null;
                }

                return Assignment.Lesson.mediaItem.Url;
            }
        }

        public string HeadingText
        {
            get
            {
                if (Assignment == null || Assignment.Lesson == null)
                {
                    return null;
                }

                return Assignment.Lesson.Heading;
            }
        }

        public string InstructionText
        {
            get
            {
                if (Assignment == null || Assignment.Lesson == null)
                {
                    return null;
                }

                return Assignment.Lesson.Description;
            }
        }

        public string ExpectationText
        {
            get
            {
                if (Assignment == null || Assignment.Lesson == null)
                {
                    return null;
                }

                return Assignment.Lesson.Summary;
            }
        }

        /// <summary>
        /// Submit assignment result to backend as result of satisfaction rating
        /// </summary>
        public virtual async Task SubmitAssignmentResult(int rating, string assignmentUri)
        {
            await SubmitAssignmentResultAsync(rating, assignmentUri);
        }

        /// <summary>
        /// A WebException shows a generic network alert. A BackendException is logged, and after
        /// the try/catch its response content is read and shown only if a message comes back.
        /// Exceptions of any other type propagate to the awaiting caller.
        /// </summary>
        public virtual async Task SubmitAssignmentResultAsync(int rating, string assignmentUri)
        {
            BackendException backendException = null;

            try
            {
                await _submitQuizResultService.PostAssignmentResult(rating, null, assignmentUri);
            }
            catch (WebException webEx)
            {
                Log.Exception(webEx);
                _alertMessageService.ShowInfoAlert("Network error");
            }
            catch (BackendException ex)
            {
                // Services shall handle critical exceptions e.g.: NotActivatedException, 
                // and no-critical issues leave to manage by a call place.

                backendException = ex;
                Log.Exception(ex);
            }

            // If an exception has occurred and it's no-critical
            // we show the backend message for User.

            if (backendException != null)
            {
                BackendErrorMessage backendErrorMessage = await backendException.GetHttpResponseContentMessage();

                if (backendErrorMessage != null)
                {
                    _alertMessageService.ShowInfoAlert(backendErrorMessage.Content);
                }
            }
        }
        
        // Callback when rating was changed

        public void ChoiceSelected(int choiceId)
        {
            if (Assignment == null)
            {
                return;
            }

            // Only the first rating is processed: once Assignment.Rating holds a value, later
            // selections return here, matching the widget being disabled once rated.
            if (Assignment.Rating != null)
            {
                return;
            }

            // The rating is stored on the assignment before any network call, so later calls to
            // ChoiceSelected return early even if the submission or quiz start below fails.
            UpdateLocalAssignmentToSelectedRating(choiceId);
            ProcessSelectedChoice(choiceId);
        }

        /// <summary>
        /// The parameter is nullable so NavigatedTo can clear the rating by passing null.
        /// </summary>
        private void UpdateLocalAssignmentToSelectedRating(int? choiceId)
        {
            if (choiceId != null)
            {
                Assignment.Rating = choiceId.Value;
            }
            else
            {
                Assignment.Rating = null;
            }
        }

        // This method decide navigation by choiceId, We will submit the assissment result for some cases,
        // and for some other cases we need to start the asssessment quiz and this method handles it.

        public virtual async void ProcessSelectedChoice(int choiceId)
        {
            // Ratings for which SatisfactionRating provokes no quiz are submitted directly, then
            // tracked, and the page is left. All other ratings take the quiz path.
            if (!SatisfactionRating.IsQuizProvokedForRating(choiceId))
            {
                await SubmitAssignmentResult(choiceId, Assignment.Uri);
                // The default result is passed because no quiz ran on this path.
                NavigateBackAfterTrackingLog(default(QuestionFinishedResult));
                return;
            }
            
            HandleChoiceBelowQuizThreshold(choiceId);
        }

        private void NavigateBackAfterTrackingLog(QuestionFinishedResult questionFinishedResult)
        {
            try
            {
                // The journey data call's result is not awaited, so tracking and navigation follow
                // at once. Any exception thrown synchronously by these three calls is logged
                // instead of escaping.
                _journeyDataService.GetJourneyDataOnlineAsync();
                TrackHearingLessonRating(questionFinishedResult);

                _navigationService.BackAsync();
            }
            catch (Exception exception)
            {
                Log.Exception(exception);
            }
        }

        private void TrackHearingLessonRating(QuestionFinishedResult questionFinishedResult)
        {
            if (_userTrackingService == null)
            {
                Log.Error("Dependency not set");
                return;
            }

            // The assessment options come from the result passed in, while the rating is read from
            // the widget rather than from Assignment.Rating.
            QuestionOptions optionsSelectedWhileAssessment = questionFinishedResult.SelectedOptions;
            SatisfactionRating selectedRating = LessonRatingViewModel.SelectedRating;

            // Missing ids and a missing selected rating are recorded as empty strings. For
            // example, _moduleId 7 with no _lessonId yields "7" and "".
            TrackableActionContextData contextData = new TrackableActionContextDataBuilder()
                .WithDataSet(TrackableHearingLessonRating.ModuleNameDataSetId, !_moduleId.HasValue ? string.Empty : _moduleId.ToString())
                .WithDataSet(TrackableHearingLessonRating.LessonTitleDataSetId, !_lessonId.HasValue ? string.Empty : _lessonId.ToString())
                .WithDataSet(TrackableHearingLessonRating.OptionsSelectedDataSetId, optionsSelectedWhileAssessment.ToString())
                .WithDataSet(TrackableHearingLessonRating.RatingValueDataSetId, selectedRating == null ? string.Empty : selectedRating.Value.ToString())
                .Build();

            var trackableAction = new TrackableActionBuilder()
                .WithId(TrackableHearingLessonRating.RatedLessonId)
                .WithContextData(contextData)
                .Build();

            _userTrackingService.Track(trackableAction);
        }

        /// <summary>
        /// Choice is below quiz threshold, so we need to start the assessment quiz here
        /// </summary>

        public virtual void HandleChoiceBelowQuizThreshold(int choiceId)
        {
            // This call fires the async work without waiting for it, so callers return before the
            // quiz has started.
            HandleChoiceBelowQuizThresholdAsync(choiceId);
        }

        // We're _async void here because on the ViewModel layer no one can handle async Task methods.
        // Exceptions handling for async void we will handle here locally.

        private async void HandleChoiceBelowQuizThresholdAsync(int choiceId)
        {
            try
            {
                Lesson lesson = Assignment.Lesson;

                // Without a lesson, nothing is submitted and no navigation happens.
                if (lesson == null)
                {
                    return;
                }

                Question startQuestion = lesson.StartQuestion;

                // A lesson without a start question submits the rating directly and stays on this
                // page instead of starting a quiz.
                if (startQuestion == null)
                {
                    await SubmitAssignmentResultAsync(choiceId, Assignment.Uri);
                    return;
                }

                // The lesson quiz bundles the chosen rating, the start question's id and the
                // assignment URI. The same object is given to the quiz service and passed as the
                // navigation payload.
                LessonQuiz lessonQuiz = new LessonQuizBuilder()
                    .WithRating(choiceId)
                    .WithStartQuestion(new QuestionId(startQuestion.Id.Value))
                    .WithAssignmentUri(Assignment.Uri)
                    .Build();

                bool started = await _lessonsQuizService.TryStartLessonQuizAsync(lessonQuiz);

                // A failed start is only logged, and navigation to the quiz page follows either
                // way.
                if (!started)
                {
                    Log.Error("Could not start lesson quiz");
                }

                LessonQuizViewModel viewModel = CreateViewModel<LessonQuizViewModel>();
                BaseNavigationArgs navigationArgs = new BaseNavigationArgs { Payload = lessonQuiz };

                _navigationService.Navigate(viewModel, navigationArgs);
            }
            catch (BackendException ex)
            {
                // Services shall handle critical exceptions e.g.: NotActivatedException, 
                // and no-critical issues leave to manage by a call place.

                Log.Exception(ex);
                // Backend and network failures show the same rating error alert; the rating
                // already stored on the assignment stays set.
                _alertMessageService.ShowInfoAlert(AppResources.TextErrorDailySatisfactionRating);
            }
            catch (WebException webEx)
            {
                Log.Exception(webEx);
                _alertMessageService.ShowInfoAlert(AppResources.TextErrorDailySatisfactionRating);
            }
        }

        /// <summary>
        /// Opens the question page with a valid callback wrapping NavigateBackAfterTrackingLog, so
        /// the question page's finished result drives the tracking and the return from this page.
        /// </summary>
        private void NavigateToQuestionViewModel()
        {
            QuestionViewModel viewModel = CreateViewModel<QuestionViewModel>();

            Maybe<Action<QuestionFinishedResult>> callback = new MaybeBuilder<Action<QuestionFinishedResult>>()
                .WithIsValid(true)
                .WithWrappedObject(NavigateBackAfterTrackingLog)
                .Build();

            var navigationArgs = new QuestionNavigationArgsBuilder()
                .WithOnFinishedQuestionCallback(callback)
                .Build();

            _navigationService.Navigate(viewModel, navigationArgs);
        }
        
        public void NavigatedTo(BaseNavigationArgs arg)
        {
            // Three cases are handled. LessonNavigationArgs stores the module and lesson ids used
            // for tracking. QuestionNavigationArgs copies the widget's selected rating onto the
            // assignment and then leaves this page. Any other argument, including null, clears the
            // assignment's rating.
            bool isLessonNavigationArgs = arg is LessonNavigationArgs;
            bool isQuestionNavigationArgs = arg is QuestionNavigationArgs;

            if (isLessonNavigationArgs)
            {
                var lessonNavigationArgs = arg as LessonNavigationArgs;
                _moduleId = lessonNavigationArgs.ModuleId;
                _lessonId = lessonNavigationArgs.LessonId;
            }
            else if (isQuestionNavigationArgs)
            {
                SatisfactionRating rating = LessonRatingViewModel.SelectedRating;

                if (rating != null)
                {
                    UpdateLocalAssignmentToSelectedRating(rating.Value);
                }

                // This page itself is popped right after the rating update.
                _navigationService.BackAsync();
            }
            else
            {
                UpdateLocalAssignmentToSelectedRating(null);
            }
        }

        public void NavigateFrom(BaseNavigationArgs arg)
        {
        }
    }
}
