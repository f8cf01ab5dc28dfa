/*
 * Backs the screen at the end of the prefitting survey, which offers a redo button and a finish
 * button. Redo resets the stored quiz, closes the modal and builds a fresh lesson quiz. It then
 * tries to start that quiz and navigates to a LessonQuizViewModel with the quiz as payload. Finish
 * closes the modal, loads the answered quiz and posts it, and only on a success status stores the
 * posted flag and sends a tracking event. Both tracking helpers look up the customer and send an
 * action carrying its id, or an empty string when the id is absent; when no customer is found,
 * nothing is sent.
 */
using System.Threading.Tasks;
using GalneNix.Builder;
using static GalneNix.Constants;
using GalneNix.Services;
using GalneNix.Models.UserTacking;
using Telravio.Core.Builder;
using Telravio.Core.Logging;
using Telravio.Core.MVVM;
using Telravio.Core.MVVM.Services;
using Telravio.Core.Navigation;
using GalneNix.Resources;
using GalneNix.Repositories;

namespace GalneNix.ViewModels
{
    /// <summary>
    /// Texts and image come from resources once in the constructor, and the getters raise no change
    /// notifications.
    /// </summary>
    public class PrefittingSurveyCompletedViewModel : BaseViewModel
    {
        private string _backgroundImageSource;
        private string _heading;
        private string _description;

        private ButtonViewModel _redoButtonViewModel;
        private ButtonViewModel _bottomButtonViewModel;

        private readonly ICommandFactoryService _commandFactoryService;
        private readonly INavigationService<PropertyChangedHandlerBase> _navigationService;

        private readonly IPrefittingQuizPreparationService _prefittingQuizPreparationService;
        private readonly IPrefittingQuizRepository _prefittingQuizRepository;
        private readonly IPrefittingQuizBackendService _prefittingQuizBackendService;
        private readonly ILessonsQuizService _lessonsQuizService;
        private readonly ILocalValueStoreService _localValueStoreService;

		/// <summary>
		/// Used by the two tracking helpers to send the redo and ended actions.
		/// </summary>
		private readonly IUserTrackingAndFilteringService _userTrackingService;
		private readonly ICustomerService _customerService;

        public PrefittingSurveyCompletedViewModel(
            ICommandFactoryService commandFactoryService,
            INavigationService<PropertyChangedHandlerBase> navigationService,
            IPrefittingQuizPreparationService prefittingQuizPrefittingQuizPreparationService,
            IPrefittingQuizRepository prefittingQuizRepository,
            ILessonsQuizService lessonsQuizService,
            IPrefittingQuizBackendService prefittingQuizBackendService,
            ILocalValueStoreService localValueStoreService,
            	IUserTrackingAndFilteringService userTrackingService, ICustomerService customerService)
        {
            _lessonsQuizService = lessonsQuizService;
            _commandFactoryService = commandFactoryService;
            _navigationService = navigationService;
            _prefittingQuizPreparationService = prefittingQuizPrefittingQuizPreparationService;
            _prefittingQuizRepository = prefittingQuizRepository;
			_prefittingQuizBackendService = prefittingQuizBackendService;
            _localValueStoreService = localValueStoreService;
            _userTrackingService = userTrackingService;
            _customerService = customerService;

            // All fields are set here before the view binds. The command actions only run later,
            // when a button is pressed.
            InitHeading();
            InitDescription();
            InitBackgroundImage();
            InitRedoButton();
            InitBottomButtonViewModel();
        }


        #region Bindings

        public string BackgroundImageSource
        {
            get { return _backgroundImageSource; }
        }

        public string Heading
        {
            get { return _heading; }
        }

        public string Description
        {
            get { return _description; }
        }

        public ButtonViewModel RedoButtonViewModel
        {
            get { return _redoButtonViewModel; }
        }

        public ButtonViewModel BottomButtonViewModel
        {
            get { return _bottomButtonViewModel; }
        }

        #endregion

        private void InitHeading()
        {
            _heading = AppResources.PrefittingQuestionnaireGreat;
        }

        private void InitDescription()
        {
            _description = AppResources.PrefittingQuestionnaireEnd;
        }

        private void InitBackgroundImage()
        {
            _backgroundImageSource = "daily_satisfaction_intertitial_bg.png";
        }


        private void InitRedoButton()
        {
			// The async lambda is passed as a plain Action, so the command returns at the first
			// await and the remaining steps continue on their own.
			var redoButtonCommandAction = new System.Action(async () => {

				_prefittingQuizRepository.ResetPrefittingQuizAsync();
				// Closes this end screen before the new quiz is created and opened on top.
				_navigationService.BackModal();

				// Waits 100 ms after closing the modal before the new quiz is built and shown.
				await Task.Delay(100);

				var prefittingLessonQuiz = await _prefittingQuizPreparationService.CreateLessonQuiz();

				bool isLessonQuizStarted = await _lessonsQuizService.TryStartLessonQuizAsync(prefittingLessonQuiz);
				// A failed start is only logged, and the code still goes on to navigate to the
				// quiz view with the created quiz.
				if(!isLessonQuizStarted)
				{
					Log.Error("Error on starting preffiting quiz");
				}

				// The new quiz reaches LessonQuizViewModel as the navigation payload.
				var payload = new BaseNavigationArgsBuilder()
					.WithPayload(prefittingLessonQuiz)
					.BuildBase();

				var quizViewmodel = CreateViewModel<LessonQuizViewModel>();

				// Tracking is not awaited, so navigation does not wait for the customer lookup.
				TrackFiveLastQuestionsModuleRedoEvent();

				_navigationService.Navigate(quizViewmodel, payload);
			});
            var redoButtonCommand = _commandFactoryService.Create(redoButtonCommandAction);
            _redoButtonViewModel = new ButtonViewModelBuilder()
                .WithText(AppResources.PreFittingRedoButton)
                .WithCommand(redoButtonCommand)
                .Build();

        }

        private void InitBottomButtonViewModel()
        {
            var bottomButtonCommandAction = new System.Action(async () => 
			{               
				// The modal closes before the upload, so the screen is gone whether or not the
				// post succeeds.
				_navigationService.BackModal();

				var prefittingQuiz = await _prefittingQuizPreparationService.GetAnsweredPrefittingQuizAsync();

				var response = await _prefittingQuizBackendService.PostPrefittingQuiz(prefittingQuiz);
				// This is the same key that PrefittingHearingSuccessViewModel checks. A failed
				// post leaves the flag unset, so that screen's life-cycle handler can post the
				// finished quiz later.
				if(response.IsSuccessStatusCode)
				{
					_localValueStoreService.StoreBoolValue(LocalValueKey.IsPrefittingNeedAssesmentsurveyPosted, true);
					TrackFiveLastQuestionsModuleEndedEvent();
				}
            });

            var finishButtonCommand = _commandFactoryService.Create(bottomButtonCommandAction);
            _bottomButtonViewModel = new ButtonViewModelBuilder()
				.WithText(AppResources.PreFittingFinishButton)
				.WithCommand(finishButtonCommand)
				.Build();
        }

		/// <summary>
		/// Sends the ended tracking action with the customer id, and returns without tracking when
		/// no customer is found.
		/// </summary>
		private async void TrackFiveLastQuestionsModuleEndedEvent()
		{
			var customer = await _customerService.GetCustomerAsync();
			if (customer == null)
				return;

			// A customer without an id is still tracked, with an empty string as the id value.
			string customerID = customer.Id.HasValue ? customer.Id.Value.ToString() : string.Empty;

			TrackableActionContextData contextData = new TrackableActionContextDataBuilder()
				.WithDataSet(TrackablePrefittingFiveLastEnded.CustomerIdDataSetId, customerID)
				.Build();

			TrackableAction trackableAction = new TrackableActionBuilder()
				.WithId(TrackablePrefittingFiveLastEnded.ActionId)
				.WithContextData(contextData)
				.Build();

			_userTrackingService.Track(trackableAction);
		}

		/// <summary>
		/// Works like TrackFiveLastQuestionsModuleEndedEvent and differs only in the redo action id
		/// and data set id.
		/// </summary>
		private async void TrackFiveLastQuestionsModuleRedoEvent()
		{
			var customer = await _customerService.GetCustomerAsync();
			if (customer == null)
				return;

			string customerID = customer.Id.HasValue ? customer.Id.Value.ToString() : string.Empty;

			TrackableActionContextData contextData = new TrackableActionContextDataBuilder()
				.WithDataSet(TrackablePrefittingFiveLastRedo.CustomerIdDataSetId, customerID)
				.Build();

			TrackableAction trackableAction = new TrackableActionBuilder()
				.WithId(TrackablePrefittingFiveLastRedo.ActionId)
				.WithContextData(contextData)
				.Build();

			_userTrackingService.Track(trackableAction);
		}
    }
}
