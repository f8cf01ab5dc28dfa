/*
 * Backs the intro screen of the prefitting questionnaire, which shows a heading, text, top image
 * and a start button. The lesson quiz to run arrives as the navigation payload in NavigatedTo and
 * is kept until the button is pressed. Pressing start stores a flag that the survey has begun,
 * navigates back and tracks a started event. It then opens a LessonQuizViewModel with the kept
 * quiz as payload. NavigatedTo therefore has to run before the button is used, or the quiz view
 * receives a null quiz.
 */
using GalneNix.Builder;
using GalneNix.Models.UserTacking;
using Telravio.Core.Builder;
using Telravio.Core.Logging;
using Telravio.Core.MVVM.Services;
using Telravio.Core.Navigation;
using Telravio.Core.MVVM;
using GalneNix.Models;
using GalneNix.Resources;
using GalneNix.Services;

namespace GalneNix.ViewModels
{
    public class PrefittingSurveyIntroViewModel : ViewWithTitleViewModel, INavigateable
    {
        /// <summary>
        /// Set only by NavigatedTo. It stays null when the payload was missing or was not a
        /// LessonQuiz.
        /// </summary>
        private GalneNix.Models.LessonQuiz _lessonQuiz;

        private string _contentHeading;
        private string _contentText;
        private string _topImageSource;
        private ButtonViewModel _bottomButtonViewModel;

        private readonly INavigationService<PropertyChangedHandlerBase> _navigationService;
        private readonly ICommandFactoryService _commandFactoryService;

        private readonly ILocalValueStoreService _localValueStoreService;

        private readonly IUserTrackingAndFilteringService _userTrackingService;
        private readonly ICustomerService _customerService;


        /// <summary>
        /// Image file name that InitBindings assigns to TopImageSource.
        /// </summary>
        private const string ImageResourceName = "top_image_survey_intro.png";

        #region Bindings

        public string ContentHeading
        {
            get { return _contentHeading; }
            set { SetValue(ref _contentHeading, value); }
        }

        public string ContentText
        {
            get { return _contentText; }
            set { SetValue(ref _contentText, value); }
        }

        public string TopImageSource
        {
            get { return _topImageSource; }
            set { SetValue(ref _topImageSource, value);}
        }

        public ButtonViewModel BottomButtonViewModel
        {
            get { return _bottomButtonViewModel; }
        }

        #endregion

        public PrefittingSurveyIntroViewModel(
            INavigationService<PropertyChangedHandlerBase> navigationService,
            ICommandFactoryService commandFactoryService,
            ILocalValueStoreService locatioValueStoreService,
			IUserTrackingAndFilteringService userTrackingService,
			ICustomerService customerService
        )
        {
            _navigationService = navigationService;
            _commandFactoryService = commandFactoryService;            
		    _localValueStoreService = locatioValueStoreService;
			_userTrackingService = userTrackingService;
            _customerService = customerService;

            InitBindings();
            InitBottomButtonViewModel();
        }

        /// <summary>
        /// Uses the notifying setters, so these values also reach a view that is already bound.
        /// </summary>
        private void InitBindings()
        {
            TopImageSource = ImageResourceName;
            ContentHeading = AppResources.PreFittingQuestionnaireIntroHeading;
            ContentText = AppResources.PreFittingQuestionnaireIntro;
            Title = AppResources.PreFittingQuestionnaireTitle;
        }


        private void InitBottomButtonViewModel()
        {
            var bottomButtonCommandAction =new System.Action( async() =>
            {
                // The flag is stored before any navigation, so the survey counts as started even
                // if a later step fails.
                _localValueStoreService.StoreBoolValue(Constants.LocalValueKey.IsPrefittingNeedAssesmentSurveyStarted, true);
                
                // The back navigation is awaited, so the intro page is gone before the quiz view
                // is created and pushed.
                await _navigationService.BackAsync();

                // The payload carries the quiz stored earlier by NavigatedTo.
                var lessonquizViewmodel = CreateViewModel<LessonQuizViewModel>();
                var payload = new BaseNavigationArgsBuilder()
                    .WithPayload(_lessonQuiz)
                    .BuildBase();

				// Not awaited, so the customer lookup and tracking finish independently of the
				// navigation below.
				TrackFiveLastQuestionsStartedEvent();

                _navigationService.Navigate(lessonquizViewmodel, payload);
            });
            var bottomButtonCommand = _commandFactoryService.Create(bottomButtonCommandAction);
            _bottomButtonViewModel = new ButtonViewModelBuilder()
                .WithText(AppResources.PreFittingQuestionnaireStart)
                .WithCommand(bottomButtonCommand)
                .Build();
        }

		/// <summary>
		/// Sends the started tracking action with the customer id, or an empty string when the
		/// customer has no id. Nothing is sent when no customer is found.
		/// </summary>
		private async void TrackFiveLastQuestionsStartedEvent()
		{
			var customer = await _customerService.GetCustomerAsync();
			if (customer == null)
				return;

			string customerID = customer.Id.HasValue ? customer.Id.Value.ToString() : string.Empty;

			TrackableActionContextData contextData = new TrackableActionContextDataBuilder()
				.WithDataSet(TrackablePrefittingFiveLastStarted.CustomerIdDataSetId, customerID)
				.Build();

			TrackableAction trackableAction = new TrackableActionBuilder()
				.WithId(TrackablePrefittingFiveLastStarted.ActionId)
				.WithContextData(contextData)
				.Build();

			_userTrackingService.Track(trackableAction);
		}

        public void NavigatedTo(BaseNavigationArgs arg)
        {
            // The as cast yields null for a missing payload or another payload type, which leaves
            // any previously stored quiz in place.
            var data = arg.Payload as LessonQuiz;
            if (data == null)
            {
                return;
            }
            _lessonQuiz = data;
        }

        /// <summary>
        /// There is nothing to clean up when leaving this page.
        /// </summary>
        public void NavigateFrom(BaseNavigationArgs arg)
        {
            return;
        }
    }
}
