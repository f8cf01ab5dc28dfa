/*
 * Drives a modal daily-satisfaction prompt. The constructor fills the fitter widget, tip text,
 * confirmation text, rating control and skip button; two of these fill in asynchronously and are
 * not awaited. Picking a rating goes to OnDailySatisfactionRated, which takes one of two paths: it
 * starts a quiz and opens QuestionViewModel modally, or it submits the rating at once, shows the
 * confirmation and closes after two seconds. When the quiz comes back with QuestionNavigationArgs,
 * NavigatedTo records that result and runs the same delayed close. Both the delayed close and the
 * skip button send a tracking event built from whichever rating is selected at that moment.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Telravio.Core;
using Telravio.Core.Builder;
using Telravio.Core.Logging;
using Telravio.Core.MVVM;
using Telravio.Core.MVVM.Services;
using Telravio.Core.Navigation;
using GalneNix.Builder;
using GalneNix.Enums;
using GalneNix.Models;
using GalneNix.Models.Navigation;
using GalneNix.Resources;
using GalneNix.Services;
using GalneNix.Models.UserTacking;

namespace GalneNix.ViewModels
{
	public class DailySatisfactionInterstitialViewModel : ViewWithTitleViewModel, INavigateable
	{
		// fields
		private FitterWidgetViewModel _fitterWidgetViewModel;

		private ButtonViewModel _skipButtonViewModel;

		private RatingViewModel _dailySatisfactionRating;

		private string _dailyText;
		private bool _isDailyTextVisible;

		private string _confirmationText;
		private bool _isConfirmationTextVisible;

		// properties
		public FitterWidgetViewModel FitterWidgetViewModel
		{
			get { return _fitterWidgetViewModel; }
			set { SetValue (ref _fitterWidgetViewModel, value); }
		}

		public ButtonViewModel SkipButtonViewModel
		{
			get { return _skipButtonViewModel; }
			set { SetValue (ref _skipButtonViewModel, value); }
		}

		public RatingViewModel DailySatisfactionRating
		{
			get { return _dailySatisfactionRating; }
			set { SetValue (ref _dailySatisfactionRating, value); }
		}

		public string DailyText
		{
			get { return _dailyText; }
			set { SetValue (ref _dailyText, value); }
		}

		public bool IsDailyTextVisible
		{
			get { return _isDailyTextVisible; }
			set { SetValue (ref _isDailyTextVisible, value); }
		}

		public string ConfirmationText
		{
			get { return _confirmationText; }
			set { SetValue (ref _confirmationText, value); }
		}

		public bool IsConfirmationTextVisible
		{
			get { return _isConfirmationTextVisible; }
			set { SetValue (ref _isConfirmationTextVisible, value); }
		}

		private readonly IEmployeeService _employeeService;
		private readonly INavigationService<PropertyChangedHandlerBase> _navigationService;
		private readonly ICommandFactoryService _commandFactoryService;
		private readonly IAppConnectivityService _appConnectivityService;
		private readonly ISubmitQuizResultService _resultSubmissionService;
		private readonly ISatisfactionDataService _satisfactionDataService;
		private readonly IJourneyDataService _journeyDataService;
		private readonly IQuizService _quizService;
		private readonly ISatisfactionNotificationService _satisfactionNotificationService;
		private readonly SatisfactionMetaDataService _satisfactionMetaDataService;
		private readonly IUserTrackingAndFilteringService _userTrackingAndFilteringService;
		private readonly ICustomerService _customerService;

		// constructors
		public DailySatisfactionInterstitialViewModel (IEmployeeService employeeService,
			INavigationService<PropertyChangedHandlerBase> navigationService,
			ICommandFactoryService commandFactoryService,
			IAppConnectivityService appConnectivityService,
			ISubmitQuizResultService resultSubmissionService,
			ISatisfactionDataService satisfactionDataService,
			IJourneyDataService journeyDataService,
			IQuizService quizService,
			ISatisfactionNotificationService satisfactionNotificationService,
			SatisfactionMetaDataService satisfactionMetaDataService,
			IUserTrackingAndFilteringService userTrackingAndFilteringService,
			ICustomerService customerService)
		{
			this._employeeService = employeeService;
			this._navigationService = navigationService;
			this._commandFactoryService = commandFactoryService;
			this._appConnectivityService = appConnectivityService;
			this._resultSubmissionService = resultSubmissionService;		
			this._satisfactionDataService = satisfactionDataService;
			this._journeyDataService = journeyDataService;
			this._quizService = quizService;
			this._satisfactionNotificationService = satisfactionNotificationService;
			this._satisfactionMetaDataService = satisfactionMetaDataService;
			this._userTrackingAndFilteringService = userTrackingAndFilteringService;
			this._customerService = customerService;

			IsConfirmationTextVisible = false;

			// InitFitterWidgetViewModel and InitDailyText are async void, so the constructor
			// returns before their awaits finish and their properties change later through
			// SetValue. The rating control and skip button are built synchronously here, before
			// any rating callback can fire.
			InitFitterWidgetViewModel ();
			InitDailyText ();
			InitConfirmationText ();
			InitDailySatisfactionRating ();
			InitSkipButtonViewModel ();
		}

		private async void InitFitterWidgetViewModel()
		{
			// When the employee result tests false, the widget is left unset and only an error is
			// logged.
			var maybeEmployee = await this._employeeService.GetEmployeeAsync ();

			if (!maybeEmployee) {
				Log.Error ("Could not retrieve employee");
				return;
			}

			var employee = maybeEmployee.Object;

			FitterWidgetViewModel = new FitterWidgetViewModelBuilder ()
				.WithFitterImageUri (employee.GetAvatarImageUrl ())
				.WithFitterName (employee.GetFullName ())
				.Build ();
		}

		private void InitDailySatisfactionRating()
		{
			// Without the connectivity service the rating control is not built, and
			// DailySatisfactionRating stays null.
			if (this._appConnectivityService == null)
			{
				Log.Error ("Dependency not set");
				return;
			}

			var satisfactionOptions = SatisfactionRatingOptions.Create ();
			var title = AppResources.TitleYourDailySatisfaction;
			// The rating is enabled only if the device is online at construction time; this value
			// is read once and is not refreshed here.
			var isEnabled = this._appConnectivityService.IsOnline;

            DailySatisfactionRating = new RatingViewModelBuilder ()
                .WithSatisfactionRatings (satisfactionOptions.Collection)
				.WithOnSelectedChanged (OnDailySatisfactionRated)
				.WithTitle (title)
				.WithIsEnabled (isEnabled)
				.Build ();
		}

		private async void InitDailyText()
		{
			try 
			{
				// The tip is marked visible before the journey lookup, so it shows while DailyText
				// is still unset.
				IsDailyTextVisible = true;

				var maybeJourneyData = await _journeyDataService.GetJourneyDataAsync ();

				// If the journey data is not valid, the name stays empty and the format string
				// gets an empty argument; otherwise first and last name are joined by one space.
				string customerName = "";
				if (maybeJourneyData.IsValid) {					
					Customer customer = maybeJourneyData.Object.JourneyCustomer;
                    customerName = customer.FirstName + " " + customer.LastName;
				}
                // Any exception, for example from a missing customer on valid data, is logged and
                // leaves DailyText unset.
                DailyText = string.Format(AppResources.DailySatisfactionInterstitialUserTipText, customerName);
			} catch (Exception ex) {
				Log.Exception (ex);
			}
		}

		private void InitConfirmationText()
		{
			ConfirmationText = AppResources.DailySatisfactionInterstitialConfirmationText;
			IsConfirmationTextVisible = false;
		}

		/// <summary>
		/// Switches to the confirmation state and hides the rating, tip and skip button, so no
		/// second rating or skip can be made from this screen.
		/// </summary>
		private void ShowConfirmationText()
		{
			this.IsConfirmationTextVisible = true;
            this.DailySatisfactionRating.IsVisible = false;
			this.IsDailyTextVisible = false;
			this.SkipButtonViewModel.IsVisible = false;
		}

		/// <summary>
		/// Being async void, this returns to its caller at the delay. After 2000 ms it closes the
		/// modal and then sends the tracking event, which reads the rating still selected.
		/// </summary>
		private async void PerformPostRating()
		{
			await DelayActionAsync(2000, () =>
				{
					_navigationService.BackModal();
					TrackInterstitialSatisfaction();

				});
		}

		/// <summary>
		/// Waits the given number of milliseconds and then runs the action; an exception from the
		/// action faults the returned task.
		/// </summary>
		public async Task DelayActionAsync(int delay, Action action)
		{
			await Task.Delay (delay);
			action();
		}


		/// <summary>
		/// Ratings for which IsQuizProvokedForRating is true take the quiz path, and all others are
		/// submitted directly; each handler catches and logs its own exceptions.
		/// </summary>
		private async void  OnDailySatisfactionRated(SatisfactionRating selectedRating)
		{
			var choiceId = selectedRating.Value;

			if (SatisfactionRating.IsQuizProvokedForRating (choiceId))
			{
				await HandleDoesNeedQuiz (choiceId);

			} else {

				await HandleDoesNotNeedQuiz (choiceId);
			}
		}
			
		private async Task HandleDoesNeedQuiz(int choiceId)
		{
			try {

				// The quiz is started before the question view is created. If starting throws, no
				// navigation happens, the error is only logged and the interstitial stays open.
				await this._quizService.StartDailySatisfactionQuiz (choiceId);

				var nextViewModel = CreateViewModel<QuestionViewModel> ();
				var navArgs = GetNavigationArgsForNavigator ();

				this._navigationService.NavigateModal (nextViewModel, navArgs);

			} catch (Exception ex) {
				Log.Exception (ex);
			}
		}

		private async Task HandleDoesNotNeedQuiz(int choiceId)
		{
			try {

				// The confirmation appears before the network calls, so it shows while the
				// submission is in progress. On any failure the catch closes the modal.
				ShowConfirmationText ();

				await this._resultSubmissionService.PostSatisfactionResult (choiceId, null);

                // Runs only after the post has completed, so the refreshed satisfaction data is
                // requested after the submission.
                await _satisfactionDataService.GetOnlineSatisfactionAsync();

				// Builds the same kind of args a finished quiz supplies, with DailySatisfaction
				// type and default QuestionOptions, so RateDailySatisfaction is fed the same way
				// on both paths.
				var questionNavigationArgs = new QuestionNavigationArgsBuilder ()
					.QuestionType (QuestionType.DailySatisfaction)
					.OptionsSelected (default(QuestionOptions))
					.Build ();

                _satisfactionDataService.RateDailySatisfaction(questionNavigationArgs);

				_satisfactionMetaDataService.StoreLastSatisfactionRate ();

                // The returned task is not awaited: the journey refresh runs in the background,
                // and its failures do not reach this catch.
                _journeyDataService.GetJourneyDataOnlineAsync();

				// PerformPostRating returns at its delay, so this method ends at once and the
				// close happens two seconds later, outside this try.
				PerformPostRating ();

			} catch (Exception ex) {
				Log.Exception (ex);
				_navigationService.BackModal ();
			}
		}

		/// <summary>
		/// The Back action passes a plain BaseNavigationArgs. NavigatedTo tells it apart from the
		/// QuestionNavigationArgs checked there.
		/// </summary>
		private BaseNavigationArgs GetNavigationArgsForNavigator()
		{
			var toolbarArgs = new ToolbarArgsBuilder ()
				.WithTitle (AppResources.CaptionBack)
				.WithAction (() => 
					{
						_navigationService.BackModal (new BaseNavigationArgs ());
					})
				.Build ();

			return new BaseNavigationArgsBuilder ()
				.WithNavigationMode (NavigationMode.Modal)
				.WithNavigationFeature (NavigationFeature.All)				
				.WithToolbar (toolbarArgs)
				.BuildBase ();
		}

		private void InitSkipButtonViewModel()
		{
			// Tracking starts with isSkipped true, but it is async void, so BackModal runs before
			// the customer lookup finishes. The event still carries any rating already selected.
			var action = new Action (() =>
				{
					TrackInterstitialSatisfaction (true);
					_navigationService.BackModal ();
				});

			var command = this._commandFactoryService.Create (action);

			SkipButtonViewModel = new ButtonViewModelBuilder ()
				.WithText (AppResources.ForceUpdateSkipButton)
				.WithCommand (command)
				.WithVisibility (true)
				.Build ();
		}

		// INavigateable implementation
		public async void NavigatedTo(BaseNavigationArgs arg)
		{
			// Recorded on every arrival, including a return from the quiz.
			_satisfactionMetaDataService.StoreLastSatisfactionView ();

			// QuestionNavigationArgs bring a quiz result: it is recorded, the confirmation is
			// shown and the delayed close is started. PerformPostRating returns at its delay, so
			// StoreLastSatisfactionRate still runs before the close.
			if (arg is QuestionNavigationArgs) {
				
				ShowConfirmationText ();

				var questionNavigationArgs = (QuestionNavigationArgs)arg;

                _satisfactionDataService.RateDailySatisfaction(questionNavigationArgs);

				PerformPostRating ();

				_satisfactionMetaDataService.StoreLastSatisfactionRate ();
			}
            else if (this.DailySatisfactionRating.SelectedRating != null)
            {
				// Any other arrival with a selection clears IsRated on the selected rating.
				this.DailySatisfactionRating.SelectedRating.IsRated = false;
			}
		}

		public void NavigateFrom (BaseNavigationArgs arg)
		{

		}

        /// <summary>
        /// Reads the selection at call time. If no customer is returned, nothing is tracked.
        /// </summary>
        private async void TrackInterstitialSatisfaction(bool isSkipped = false)
        {
            var satisfactionRating = this.DailySatisfactionRating.SelectedRating;
            var customer = await _customerService.GetCustomerAsync();
            if (customer == null)
            {
                return;
            }

            // A customer without an Id gives an empty string; Id 42 gives "42".
            var customerId = customer.Id.HasValue ? customer.Id.Value.ToString() : string.Empty;

            // Empty strings stand for a missing rating and for a non-skipped action, so each event
            // carries the same three data sets.
            var contextData = new TrackableActionContextDataBuilder()
                .WithDataSet(TrackablePrefittingEnded.CustomerIdDataSetId, customerId)
                .WithDataSet(TrackableDailySatisfactionRating.RatingDataSetId, satisfactionRating == null ? string.Empty : satisfactionRating.Value.ToString())
                .WithDataSet(TrackableDailySatisfactionRating.RatingAction, isSkipped ? "skipped" : string.Empty)
                .Build();

            var trackableAction = new TrackableActionBuilder()
                .WithId(TrackableDailySatisfactionRating.InterstitialSatisfactionId)
                .WithContextData(contextData)
                .Build();

            _userTrackingAndFilteringService.Track(trackableAction);
        }
	}
}
