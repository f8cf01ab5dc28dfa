/*
 * Shows a lesson's content on a page. The lesson comes from an assigned Assignment, or from a
 * lesson category passed as the navigation payload, and is fetched through the lesson data
 * service. NavigatedTo drives the flow: it reads the navigation arguments, then InitLesson fetches
 * the lesson and UpdateUi adds each sorted content item to one of two layouts. When an assignment
 * is not yet rated and the device is online, it is rated with a fixed 10, journey data is
 * refreshed and the rating is tracked. Videos reported by the view are gathered and sent as one
 * tracking action under the category's video id.
 */
using Telravio.Core.Logging;
using Telravio.Core.MVVM;
using Telravio.Core.Navigation;
using GalneNix.Builder;
using GalneNix.Exceptions;
using GalneNix.Messages;
using GalneNix.Models;
using GalneNix.Models.Navigation;
using GalneNix.Models.UserTacking;
using GalneNix.Resources;
using GalneNix.Services;
using GalneNix.Widgets;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace GalneNix.ViewModels
{
    public class GenericContentViewModel : ViewWithTitleViewModel, INavigateable
    {
        readonly ISubmitQuizResultService _submitQuizResultService;
        readonly IAlertMessageService _alertMessageService;
        readonly ILessonDataService _lessonDataService;
        readonly Telravio.Core.Navigation.INavigationService<PropertyChangedHandlerBase> _navigationService;
        readonly ILocalizationService _localizationService;
        readonly IUserTrackingAndFilteringService _userTrackingService;
        readonly IJourneyDataService _journeyDataService;
        readonly IAppConnectivityService _connectivityService;

        /// <summary>
        /// Holds one entry per VideoId, because AddWatchedVideo removes an earlier entry with the
        /// same id before adding the new one.
        /// </summary>
        readonly List<WatchedVideo> _watchedVideos = new List<WatchedVideo>();

        /// <summary>
        /// Set only when a fetch succeeds. While it is non-null, NavigatedTo and InitLesson skip
        /// fetching, so content is built once per view model instance.
        /// </summary>
        Lesson _fetchedLesson;
        /// <summary>
        /// Set only by TrackAccordingToLessonCategory for the six listed categories. When the page
        /// shows an assignment it stays unset, and TrackWatchedVideos uses it as it is.
        /// </summary>
        string _videoTrackingId;
        /// <summary>
        /// Set through ChoiceSelected and passed to the quiz start. It stays 0 until a choice is
        /// made.
        /// </summary>
        int _choiceId;
        /// <summary>
        /// Filled from LessonNavigationArgs together with the lesson id. Both are sent as strings
        /// in the rating tracking, or as an empty string when they have no value.
        /// </summary>
        int? _moduleID;
        int? _lessondID;
        bool _isFetching;
        /// <summary>
        /// When true, TrackWatchedVideos sends nothing.
        /// </summary>
        bool _deactivateVideoTracking;

        public Assignment Assignment { get; set; }
        public LessonCategory? SelectedLessonCategory { get; set; }
        public StackLayout ContentPageLayout { get; set; }
        public StackLayout MainContentLayout { get; set; }
        public ScrollView ContentScrollView { get; set; }
        /// <summary>
        /// Chooses the target layout and the rating path. A prefitting lesson is rated only through
        /// the content callback, not during the load.
        /// </summary>
        public bool IsPrefittingLesson { get; set; }
        public ICommand TakeQuizCommand { get; protected set; }

        /// <summary>
        /// True only while no lesson is loaded and no fetch is running, so a second NavigatedTo
        /// during a fetch does not start another one.
        /// </summary>
        bool ShouldUpdateLesson => _fetchedLesson == null && !_isFetching;

        public GenericContentViewModel(ISubmitQuizResultService submitQuizResultService, IAlertMessageService alertMessageService, IQuizService quizService, Telravio.Core.Navigation.INavigationService<PropertyChangedHandlerBase> navigationService, ILocalizationService localizationService, ILessonDataService lessonDataService, IUserTrackingAndFilteringService userTrackingService, IJourneyDataService journeyDataService, IAppConnectivityService connectivityService)
        {
            _journeyDataService = journeyDataService;
            _connectivityService = connectivityService;
            _localizationService = localizationService;
            _userTrackingService = userTrackingService;
            _navigationService = navigationService;
            _submitQuizResultService = submitQuizResultService;
            _alertMessageService = alertMessageService;
            _lessonDataService = lessonDataService;
            // The quiz starts only when the assignment has a lesson with a start question. Once
            // the quiz service has prepared it, a new QuestionViewModel is navigated to. Backend
            // and web failures are logged and nothing is navigated; other exceptions are not
            // caught here.
            TakeQuizCommand = new Command(async empty =>
            {
                try
                {
                    if (Assignment != null && Assignment.Lesson != null && Assignment.Lesson.StartQuestion != null)
                    {
                        await quizService.StartLessonQuiz(_choiceId, Assignment.Lesson.StartQuestion, Assignment.Uri);
                        var questionViewModel = CreateViewModel<QuestionViewModel>();
                        _navigationService.Navigate(questionViewModel);
                    }
                }
                catch (BackendException e)
                {
                    Log.Exception(e);
                }
                catch (WebException e)
                {
                    Log.Exception(e);
                }
            });
        }

        /// <summary>
        /// InitLesson has already checked that Assignment is non-null. This returns without
        /// fetching or rating when the lesson or its Uri is null or empty. A failed fetch leaves
        /// _fetchedLesson null but still goes on to rate a lesson that is not prefitting.
        /// </summary>
        async Task InitEducationalLesson()
        {
            if (Assignment.Lesson == null || Assignment.Lesson.Uri == null || Assignment.Lesson.Uri == string.Empty)
                return;

            try
            {
                _fetchedLesson = await _lessonDataService.GetLessonAsync(Assignment.Lesson.Uri);
            }
            catch (BackendException e)
            {
                Log.Exception(e);
                _alertMessageService.ShowInfoAlert(AppResources.App_Info_error);
            }
            catch (WebException e)
            {
                Log.Exception(e);
            }

            if (!IsPrefittingLesson)
            {
                await RateEducationalLesson();
            }
        }

        /// <summary>
        /// Passed as the prefitting content callback. Rating is awaited before going back;
        /// BackAsync itself is not awaited.
        /// </summary>
        public async Task RateEducationalLessonAndNavigateBack()
        {
            await RateEducationalLesson();
            _navigationService.BackAsync();
        }

        /// <summary>
        /// Runs only when online and only while Assignment.Rating has no value. It posts 10 for
        /// Assignment.Uri, refreshes journey data, and only then stores the rating locally, so a
        /// later call posts nothing. If the post throws, the exception is logged and Rating stays
        /// unset, so the next call tries again.
        /// </summary>
        async Task RateEducationalLesson()
        {
            if (_connectivityService.IsOnline)
            {
                try
                {
                    if (!Assignment.Rating.HasValue)
                    {
                        await _submitQuizResultService.PostAssignmentResult(10, null, Assignment.Uri);
                        await _journeyDataService.GetJourneyDataOnlineAsync();
                        Assignment.Rating = 10;
                        TrackEducationalLessonRated();
                    }
                }
                catch (Exception e)
                {
                    Log.Exception(e);
                }
            }
        }

        /// <summary>
        /// Ids go in as their string form: a module id of 3 becomes "3", and an unset id becomes an
        /// empty string.
        /// </summary>
        void TrackEducationalLessonRated()
        {
            var ratedAction = new TrackableActionContextDataBuilder()
                .WithDataSet(TrackableEducationalLessonRated.ModuleNameDataSetId, !_moduleID.HasValue ? string.Empty : _moduleID.ToString())
                .WithDataSet(TrackableEducationalLessonRated.LessonTitleDataSetId, !_lessondID.HasValue ? string.Empty : _lessondID.ToString())
                .Build();

            var trackableAction = new TrackableActionBuilder().WithId(TrackableEducationalLessonRated.RatedId).WithContextData(ratedAction).Build();
            _userTrackingService.Track(trackableAction);
        }

        /// <summary>
        /// BackendException and WebException are caught here; any other failure propagates to
        /// InitLesson and leaves _isFetching set to true.
        /// </summary>
        async Task InitCategoryLesson()
        {
            try
            {
                // .Value is safe to read here because InitLesson calls this method only when
                // SelectedLessonCategory.HasValue.
                var lesson = await _lessonDataService.GetLessonAsync(SelectedLessonCategory.Value);

                _fetchedLesson = lesson;
            }
            catch (BackendException)
            {
                _alertMessageService.ShowInfoAlert(AppResources.App_Info_error);
            }
            catch (WebException e)
            {
                Log.Exception(e);
            }
        }

        /// <summary>
        /// An assignment takes precedence when both an assignment and a category are set. UpdateUi
        /// still runs after a failed fetch, and then returns early because _fetchedLesson is null.
        /// </summary>
        async Task InitLesson()
        {
            if (!ShouldUpdateLesson)
                return;

            _isFetching = true;

            if (Assignment != null)
            {
                await InitEducationalLesson();
            }
            else if (SelectedLessonCategory.HasValue)
            {
                await InitCategoryLesson();
            }

            _isFetching = false;

            await UpdateUi();
        }

        /// <summary>
        /// Contents is sorted in place using the items' own ordering. Each item is awaited before
        /// the next, so the on-screen order matches the sort. Prefitting items go to
        /// ContentPageLayout with a callback that rates and navigates back; other items go to
        /// MainContentLayout with no callback. If one item throws, the remaining items are skipped
        /// and the error is logged.
        /// </summary>
        async Task UpdateUi()
        {
            if (_fetchedLesson == null || _fetchedLesson.Contents == null) return;

            try
            {
                _fetchedLesson.Contents.Sort();

                // The prefitting layout is cleared once and then takes every item, as the default
                // layout does.
                if (IsPrefittingLesson)
                    ContentPageLayout.Children.Clear();
                foreach (var content in _fetchedLesson.Contents)
                {
                    if (IsPrefittingLesson)
                    {
                        await new ContentPagerViewHelper(ModuleType.Prefitting, async () => await RateEducationalLessonAndNavigateBack()).AddItem(ContentPageLayout, content);
                    }
                    else
                    {
                        await new ContentPagerViewHelper(ModuleType.Default, null).AddItem(MainContentLayout, content);
                    }
                }
            }
            catch (Exception e)
            {
                Log.Exception(e);
            }

            // Runs even after an exception, so items added so far are still laid out.
            // ContentScrollView must be set by this point.
            ContentScrollView.ForceLayout();
        }

        public override void OnViewDisappearing(VisualElement view)
        {
            base.OnViewDisappearing(view);
            // Sends the "OnDisappearing" message with this view model as sender, for any
            // subscriber to act on.
            MessagingCenter.Send(this, "OnDisappearing");
        }

        public void ChoiceSelected(int choiceId)
        {
            _choiceId = choiceId;
        }

        /// <summary>
        /// This is async void. The navigation arguments are applied on every visit, so the title,
        /// ids and tracking switch update even when the early return then skips loading.
        /// </summary>
        public async void NavigatedTo(BaseNavigationArgs arg)
        {
            HandleNavigationArg(arg);
            if (_fetchedLesson != null)
                return;
            await InitLesson();
        }

        /// <summary>
        /// Each handler checks the argument type itself, so one argument can feed several handlers.
        /// arg must be non-null because its Payload is read.
        /// </summary>
        void HandleNavigationArg(BaseNavigationArgs arg)
        {
            HandleNavigationArgAsLessonCategory(arg);
            HandleNavigationArgAsEducationalLesson(arg);

            var genericContentNavigationArgs = arg as GenericContentNavigationArgs;
            if (genericContentNavigationArgs == null)
                return;

            HandleGenericContentNavigationArgs(genericContentNavigationArgs);
        }

        void HandleGenericContentNavigationArgs(GenericContentNavigationArgs genericContentNavigationArgs)
        {
            _deactivateVideoTracking = genericContentNavigationArgs.DeactivateVideoTracking;
        }

        void HandleNavigationArgAsEducationalLesson(BaseNavigationArgs baseNavigationArgs)
        {
            var lessonNavigationArgs = baseNavigationArgs as LessonNavigationArgs;
            if (lessonNavigationArgs == null)
                return;

            _moduleID = lessonNavigationArgs.ModuleId;
            _lessondID = lessonNavigationArgs.LessonId;
        }

        /// <summary>
        /// Only a LessonCategory payload counts. It sets the category that InitLesson loads, the
        /// title, and the video tracking id.
        /// </summary>
        void HandleNavigationArgAsLessonCategory(BaseNavigationArgs arg)
        {
            var payload = arg.Payload;
            if (!(payload is LessonCategory)) return;

            var lessonCategory = (LessonCategory)payload;

            SelectedLessonCategory = lessonCategory;
            SetTitleAccordingToLessonCategory(lessonCategory);
            TrackAccordingToLessonCategory(lessonCategory);
        }

        /// <summary>
        /// Any category not listed gets an empty title.
        /// </summary>
        void SetTitleAccordingToLessonCategory(LessonCategory lessonCategory)
        {
            switch (lessonCategory)
            {
                case LessonCategory.FAQ_BATTERY:
                    Title = AppResources.CaptionBatteriesNotLastLong;
                    break;
                case LessonCategory.FAQ_BROKEN:
                    Title = AppResources.CaptionHearingAidNotWorking;
                    break;
                case LessonCategory.FAQ_WHISTLING:
                    Title = AppResources.CaptionSoundIsWhistling;
                    break;
                case LessonCategory.FAQ_TOO_QUIET:
                    Title = AppResources.CaptionHearingAidTooQuiet;
                    break;
                case LessonCategory.USAGE:
                    Title = AppResources.CaptionUsageAndHandling;
                    break;
                case LessonCategory.MAINTENANCE:
                    Title = AppResources.CaptionCareAndMaintenance;
                    break;
                default:
                    Title = string.Empty;
                    break;
            }
        }

        /// <summary>
        /// A category that is not listed leaves _videoTrackingId unchanged. Only MAINTENANCE and
        /// USAGE also send an entered-view action.
        /// </summary>
        void TrackAccordingToLessonCategory(LessonCategory lessonCategory)
        {
            switch (lessonCategory)
            {
                case LessonCategory.FAQ_BROKEN:
                    _videoTrackingId = TrackableVideo.FaqBroken;
                    break;
                case LessonCategory.FAQ_TOO_QUIET:
                    _videoTrackingId = TrackableVideo.FaqQuiet;
                    break;
                case LessonCategory.FAQ_WHISTLING:
                    _videoTrackingId = TrackableVideo.FaqWhistling;
                    break;
                case LessonCategory.FAQ_BATTERY:
                    _videoTrackingId = TrackableVideo.FaqBattery;
                    break;
                case LessonCategory.MAINTENANCE:
                    _videoTrackingId = TrackableVideo.CareAndMaintenance;
                    TrackEnteredUsageMaintenance();
                    break;
                case LessonCategory.USAGE:
                    _videoTrackingId = TrackableVideo.UsageAndHandling;
                    TrackEnteredUsageHandling();
                    break;
            }
        }

        /// <summary>
        /// The care-and-maintenance video id is also used as this action's id. The usage case uses
        /// the usage view id instead.
        /// </summary>
        void TrackEnteredUsageMaintenance()
        {
            var trackableAction = new TrackableActionBuilder().WithId(TrackableVideo.CareAndMaintenance).WithTrackOnce(TrackOnceType.OnceForAction).Build();
            _userTrackingService.Track(trackableAction);
        }

        void TrackEnteredUsageHandling()
        {
            var trackableAction = new TrackableActionBuilder().WithId(TrackableUsageMaintenance.EnteredViewId).WithTrackOnce(TrackOnceType.OnceForAction).Build();
            _userTrackingService.Track(trackableAction);
        }

        /// <summary>
        /// A repeated id replaces the earlier entry and moves it to the end. Reports for A, B, then
        /// A leave B followed by the newest A.
        /// </summary>
        public void AddWatchedVideo(WatchedVideo video)
        {
            var v = _watchedVideos.FirstOrDefault(l => l.VideoId == video.VideoId);
            if (v != null)
            {
                _watchedVideos.Remove(v);
            }
            _watchedVideos.Add(video);
        }

        /// <summary>
        /// All gathered videos are encoded into one data string and stored under
        /// TrackableVideo.DataKey in a single action with the category's video id. The id and data
        /// are then logged. The list is not cleared, so a later call reports the same videos again.
        /// </summary>
        public void TrackWatchedVideos()
        {
            if (!_watchedVideos.Any() || _deactivateVideoTracking)
            {
                return;
            }


            var trackingDataString = WatchedVideo.GenerateTrackingDataString(_watchedVideos);
            var trackableActionContextData = new TrackableActionContextDataBuilder()
                .WithDataSet(TrackableVideo.DataKey, trackingDataString)
                .Build();

            var trackableAction = new TrackableActionBuilder()
                .WithId(_videoTrackingId)
                .WithContextData(trackableActionContextData)
                .Build();

            _userTrackingService.Track(trackableAction);
            Log.Message($"{_videoTrackingId}  {trackingDataString}");
        }

        /// <summary>
        /// Leaving the page needs no handling.
        /// </summary>
        public void NavigateFrom(BaseNavigationArgs arg) { }
    }
}
