/*
 * Drives the hearing-success screen: it builds a training-progress bar with a percentage title, a
 * button that opens the successes detail page and a daily-satisfaction rating, then keeps them
 * current from journey, satisfaction, connectivity and lifecycle events. Journey data changes only
 * mark a refresh as pending, and the refresh runs through HandlePendingUiUpdate when the page is
 * navigated to or from. A selected rating either starts a quiz or is posted directly, and the
 * paths that finish a rating store it and reschedule the next satisfaction reminder. On navigation
 * the page also sets the iOS motion-sensor state and tries Bluetooth pairing after a delay until
 * an attempt has run.
 */
using System;
using System.Threading.Tasks;
using Autofac;
using Telravio.Core.Logging;
using Telravio.Core.MVVM.Services;
using Telravio.Core.Navigation;
using Telravio.Core.Notifications;
using Telravio.Core.Notifications.ViewModels;
using Telravio.Core.Patterns;
using Telravio.Platform.Services;
using BluetoothLE.Core;
using BluetoothLE.Core.BusinessLayer.Communication;
using BluetoothLE.Core.BusinessLayer.Manager;
using BluetoothLE.Core.BusinessLayer.PairingManager;
using Foundation.Core.BusinessLayer.Configuration;
using GalneNix.Builder;
using GalneNix.Enums;
using GalneNix.Models;
using GalneNix.Models.Navigation;
using GalneNix.Models.UserTacking;
using GalneNix.Repositories;
using GalneNix.Resources;
using GalneNix.Services;
using MyHearing.Core;

namespace GalneNix.ViewModels
{
	public class HearingSuccessViewModel : ViewWithTitleViewModel, INotificationSupport, INavigateable
	{
		#region Privates members, backing fields

		/// <summary>
		/// Set once HandleBluetoothOnStartup has run a pairing attempt; while it is false, every
		/// NavigatedTo waits and tries again.
		/// </summary>
		private bool _btHandled;
		private ProgressIndicatorViewModel _journeyProgressIndicator;
		private ConstantTextWithChangingTextViewModel _journeyProgressTitle;
		private ButtonViewModel _mySuccessesButtonViewModel;
		private RatingViewModel _dailySatisfactionRating;
		/// <summary>
		/// Starts as UpdatePending so the first navigation loads journey data; OnJourneyDataChanged
		/// sets it again and HandlePendingUiUpdate clears it.
		/// </summary>
		private UiUpdateRequestStatus _uiUpdateRequestStatus = UiUpdateRequestStatus.UpdatePending;

		#endregion

		#region Dependencies

		private readonly IJourneyDataService _journeyDataService;
		private readonly ICommandFactoryService _commandFactoryService;
		private readonly ISatisfactionDataService _satisfactionDataService;
		private readonly INavigationService<Telravio.Core.MVVM.PropertyChangedHandlerBase> _navigationService;
		private readonly IAlertMessageService _alertMessageService;
		private readonly ISubmitQuizResultService _resultSubmissionService;
		private readonly IQuizService _quizService;
		private readonly IAppConnectivityService _appConnectivityService;
		private readonly IUserTrackingAndFilteringService _userTrackingService;
		private readonly IJourneyAchievementsService _journeyAchievementsService;
		private readonly ILifeCycleService _lifeCycleService;
		private readonly ISatisfactionNotificationService _satisfactionNotificationService;
		private readonly SatisfactionMetaDataService _satisfactionMetaDataService;
		private readonly IUiThreadProviderService _uiThreadProviderService;
		private readonly Telravio.Core.MVVM.ILocator _locator;
		
		/// <summary>
		/// Resolved lazily on the first pairing attempt in HandlePairWithBluetoothHis and reused
		/// afterwards, as is the connection callback below.
		/// </summary>
		private IBlePairingManager _blePairingManager;
		/// <summary>
		/// Resolved in the constructor through ResolveContainerObjects; HandleBluetoothOnStartup
		/// reads its IsAcousticMode.
		/// </summary>
		private IDeviceAccess _deviceAccess;
		private IBleConnectionCallback _connectionCallback;
		/// <summary>
		/// Injected through the constructor and filled with each journey data load in
		/// UpdateFromJourneyData.
		/// </summary>
		private JourneyModuleSectionViewModel _journeyModuleSectionViewModel;

		#endregion

		#region View Model Properties

		private CenteredNotificationViewModel _notificationViewModel;
		
		public ProgressIndicatorViewModel JourneyProgressIndicator
		{
			get => _journeyProgressIndicator;
			set => SetValue(ref _journeyProgressIndicator, value);
		}

		public ConstantTextWithChangingTextViewModel JourneyProgressTitle
		{
			get => _journeyProgressTitle;
			set => SetValue(ref _journeyProgressTitle, value);
		}

		public ButtonViewModel MySuccessesButtonViewModel
		{
			get => _mySuccessesButtonViewModel;
			set => SetValue(ref _mySuccessesButtonViewModel, value);
		}

		public RatingViewModel DailySatisfactionRating
		{
			get => _dailySatisfactionRating;
			set => SetValue(ref _dailySatisfactionRating, value);
		}

		#endregion

		#region Initialization

		public HearingSuccessViewModel
		(
			IJourneyDataService journeyDataService,
			ICommandFactoryService commandFactoryService,
			ISatisfactionDataService satisfactionDataService,
			INavigationService<Telravio.Core.MVVM.PropertyChangedHandlerBase> navigationService,
			IQuizService quizService,
			IAlertMessageService alertMessageService,
			ISubmitQuizResultService resultSubmissionService,
			IAppConnectivityService appConnectivityService,
			IUserTrackingAndFilteringService userTrackingService,
			IJourneyAchievementsService journeyAchievementsService,
			ILifeCycleService lifeCycleService,
			ISatisfactionNotificationService satisfactionNotificationService,
			SatisfactionMetaDataService satisfactionMetaDataService,
			IUiThreadProviderService uiThreadProviderService,
			JourneyModuleSectionViewModel journeyModuleSectionViewModel
		)
		{
			_locator = App.Locator;
			_userTrackingService = userTrackingService;
			_appConnectivityService = appConnectivityService;
			_quizService = quizService;
			_resultSubmissionService = resultSubmissionService;
			_alertMessageService = alertMessageService;
			_navigationService = navigationService;
			_satisfactionDataService = satisfactionDataService;
			_commandFactoryService = commandFactoryService;
			_journeyDataService = journeyDataService;
			_journeyAchievementsService = journeyAchievementsService;
			_lifeCycleService = lifeCycleService;
			_satisfactionNotificationService = satisfactionNotificationService;
			_uiThreadProviderService = uiThreadProviderService;
			_journeyModuleSectionViewModel = journeyModuleSectionViewModel;

			_satisfactionMetaDataService = satisfactionMetaDataService;

			// Order matters: _deviceAccess is resolved first, and the child view models are built
			// before the handlers are registered, because OnConnectivityStateChanged writes to
			// DailySatisfactionRating.
			ResolveContainerObjects();

			InitViewTitle();
			InitJourneyProgressIndicator();
			InitJourneyProgressTitle();
			InitSuccessesButton();
			InitDailySatisfactionRating();

			RegisterAsListenerForConnectivityState();
			RegisterForJourneyDataChangedEvent();
			RegisterForDailySatisfactionRatedEvent();

			// Started without being awaited, so construction does not wait for the reminder to be
			// scheduled.
			_satisfactionNotificationService.ScheduleNextNotificationAsync();

			RegisterForLifecyleEvents();
		}

		public void CreateNotificationViewModelGenericBuilder()
		{
			_locator.CreateInstance<NotificationViewModelGenericBuilder>()
				.WithHeaderImageSource("ic_volume_down.png")
				.WithHeaderTitle("Popup")
				.WithCancelAction(() => {})
				.WithDoAction(() => {})
				.WithCancelButtonTitle("Cancel")
				.WithDoButtonTitle("Apply")
				.WithContentDescription("this is my description")
				.WithIsFooterVisible(true)
				.Enqueue();
		}

		private void RegisterForLifecyleEvents()
		{
			// Each Register method removes the handler before adding it, so repeated calls leave
			// exactly one subscription.
			_lifeCycleService.OnLifeCycleEvent -= OnLifeCycleEvent;
			_lifeCycleService.OnLifeCycleEvent += OnLifeCycleEvent;
		}

		/// <summary>
		/// Only Resume is handled: returning to the app asks the notification service whether to
		/// show the daily satisfaction modal.
		/// </summary>
		private async void OnLifeCycleEvent(object sender, LifeCycleEvent e)
		{
			if (e == LifeCycleEvent.Resume)
			{
				await OpenDailySatisfactionModalIfNecessary();
			}
		}

		private void RegisterForDailySatisfactionRatedEvent()
		{
			_satisfactionDataService.OnDailySatisfactionRated -= OnDailySatisfactionRated;
			_satisfactionDataService.OnDailySatisfactionRated += OnDailySatisfactionRated;
		}

		/// <summary>
		/// Handles ratings reported by the satisfaction data service; a null argument is logged and
		/// ignored, otherwise the rating control is brought up to date and the reminder is stored
		/// and rescheduled.
		/// </summary>
		private void OnDailySatisfactionRated(object sendder, QuestionNavigationArgs questionNavigationArgs)
		{
			if (questionNavigationArgs is null)
			{
				Log.Error("Question Navigation Arguments are null");
				return;
			}

			DailySatisfactionRatedWithQuestionNavArg(questionNavigationArgs);
			StoreAndScheduleSatisfactionNotification();
		}

		private void RegisterForJourneyDataChangedEvent()
		{
			_journeyDataService.JourneyDataChanged -= OnJourneyDataChanged;
			_journeyDataService.JourneyDataChanged += OnJourneyDataChanged;
		}

		/// <summary>
		/// Does not refresh the screen at once; it checks achievements and marks a refresh as
		/// pending for the next HandlePendingUiUpdate.
		/// </summary>
		private void OnJourneyDataChanged(object sender, Journey eventArgs)
		{
			_journeyAchievementsService.CheckForJourneyAchievement();
	
			_uiUpdateRequestStatus = UiUpdateRequestStatus.UpdatePending;
		}

		private void RegisterAsListenerForConnectivityState()
		{
			if (_appConnectivityService is null)
			{
				Log.Error("Dependency not set");
				return;
			}

			_appConnectivityService.StateChanged -= OnConnectivityStateChanged;
			_appConnectivityService.StateChanged += OnConnectivityStateChanged;
		}

		private void OnConnectivityStateChanged(object sender, ConnectivityState e)
		{
			// The rating is enabled only while the app is online; UpdateData applies the same rule
			// after each refresh.
			var isOnline = _appConnectivityService.IsOnline;
			DailySatisfactionRating.IsEnabled = isOnline;
		}

		private void InitViewTitle()
		{
			Title = Resources.AppResources.CaptionSuccess;
		}

		private void InitSuccessesButton()
		{
			var title = Resources.AppResources.TitleHearingSuccesses;
			// Local function used as the button command; the detail view model is resolved from
			// the container on each tap, not at construction.
			void OnMySuccessesButtonTapped()
			{
				var viewModel = AppContainer.Container.Resolve<HearingSuccessesDetailViewModel>();
				_navigationService.Navigate(viewModel);
			}
			var newConnectionCommand = _commandFactoryService.Create(OnMySuccessesButtonTapped);
			
			MySuccessesButtonViewModel = new ButtonViewModelBuilder()
				.WithText(title)
				.WithCommand(newConnectionCommand)
				.Build();
		}

		private void InitJourneyProgressTitle()
		{
			// The constant part ends with ": " and ApplyJourneyProgressText fills the changing
			// part, giving text such as the training-status title followed by ": 46%".
			var text = Resources.AppResources.TitleYourTrainingStatus + ": ";
			JourneyProgressTitle = new ConstantTextWithChangingTextViewModelBuilder()
				.WithConstantText(text)
				.Build();
		}

		private void InitJourneyProgressIndicator()
		{
			// 100 steps in total make CurrentStep read as a percentage;
			// SetJourneyProgressToCorrectValue scales the journey fraction by 100 to match.
			JourneyProgressIndicator = new ProgressIndicatorViewModelBuilder()
				.WithStepsInTotal(100)
				.Build();
		}

		private void InitDailySatisfactionRating()
		{
			// If the connectivity service is missing, DailySatisfactionRating stays null;
			// RegisterAsListenerForConnectivityState returns early in the same case, so the
			// connectivity handler is never attached.
			if (_appConnectivityService is null)
			{
				Log.Error("Dependency not set");
				return;
			}

			var ratingOptions = SatisfactionRatingOptions.Create();
			var title = Resources.AppResources.TitleYourDailySatisfaction;
			var isEnabled = _appConnectivityService.IsOnline;

			// WithOnSelectedChanged binds the single-argument OnDailySatisfactionRated overload,
			// so selecting a value in the control starts the quiz-or-post decision.
			DailySatisfactionRating = new RatingViewModelBuilder()
				.WithSatisfactionRatings(ratingOptions.Collection)
				.WithOnSelectedChanged(OnDailySatisfactionRated)
				.WithTitle(title)
				.WithIsEnabled(isEnabled)
				.Build();
		}

		private async void OnDailySatisfactionRated(SatisfactionRating selectedRating)
		{
			var ratingValue = selectedRating.Value;
			// IsQuizProvokedForRating splits ratings into those that first need a quiz and those
			// that are posted straight away.
			if (SatisfactionRating.IsQuizProvokedForRating(ratingValue))
			{
				await HandleDoesNeedQuiz(ratingValue);
			}
			else
			{
				await HandleDoesNotNeedQuiz(ratingValue);
			}
		}

		private async Task HandleDoesNeedQuiz(int choiceId)
		{
			try
			{
				// The quiz is started before the question page opens, so if starting fails the
				// user stays on this page and sees the error alert.
				await _quizService.StartDailySatisfactionQuiz(choiceId);
				var questionViewModel = CreateViewModel<QuestionViewModel>();
				_navigationService.Navigate(questionViewModel);
			}
			catch (Exception ex)
			{
				Log.Exception(ex);
				_alertMessageService.ShowInfoAlert(Resources.AppResources.TextErrorDailySatisfactionRating);
			}
		}

		private async Task HandleDoesNotNeedQuiz(int choiceId)
		{
			try
			{
				// Steps run in order and a failure in any of them skips the rest: post without
				// options, reload the online satisfaction, store and reschedule the reminder,
				// confirm with an alert, track, reload journey data online, then refresh the
				// screen.
				await _resultSubmissionService.PostSatisfactionResult(choiceId, null);
				await _satisfactionDataService.GetOnlineSatisfactionAsync();

				StoreAndScheduleSatisfactionNotification();

				var alertMessage = Resources.AppResources.ContentDailySatisfactionPopup;
				_alertMessageService.ShowInfoAlert(alertMessage);

				// No quiz ran on this path, so the default QuestionOptions is tracked as the
				// selected options.
				TrackDailySatisfactionRating(default(QuestionOptions));

				await _journeyDataService.GetJourneyDataOnlineAsync();
				UpdateData();
			}
			catch (Exception ex)
			{
				Log.Exception(ex);
				_alertMessageService.ShowInfoAlert(Resources.AppResources.TextErrorDailySatisfactionRating);
			}
		}

		private async void SetDailySatisfactionRatingToCorrectValue()
		{
			// A canceled quiz is first resolved against the previously selected rating, then the
			// control is overwritten with the stored current satisfaction. Callers do not wait for
			// this async void method.
			HandleSituationIfDailySatisfactionQuizWasCanceled();

			if (_satisfactionDataService is null)
			{
				Log.Error("Dependency not set");
				return;
			}

			var currentSatisfaction = await _satisfactionDataService.GetCurrentSatisfactionAsync();
			DailySatisfactionRating.SetRating(currentSatisfaction.Rating);
		}


		private void TrackDailySatisfactionRating(QuestionOptions selectedOptions)
		{
			var rating = DailySatisfactionRating.SelectedRating;
			// Three data sets are tracked: the selected rating value, or empty text when none is
			// selected, the quiz options, and the journey progress on the 0 to 100 scale.
			var contextData = new TrackableActionContextDataBuilder()
				.WithDataSet(
					TrackableDailySatisfactionRating.RatingDataSetId,
					rating == null ? string.Empty : rating.Value.ToString()
				)
				.WithDataSet(
					TrackableDailySatisfactionRating.SelectedOptionsDataSetId,
					selectedOptions.ToString()
				)
				.WithDataSet(
					TrackableDailySatisfactionRating.CurrentJourneyProgressDataSetId,
					JourneyProgressIndicator.CurrentStep.ToString()
				)
				.Build();

			var action = new TrackableActionBuilder()
				.WithId(TrackableDailySatisfactionRating.RatedId)
				.WithContextData(contextData)
				.Build();

			_userTrackingService.TrackFromBackground(action);
		}

		/// <summary>
		/// Three cases: a started but unfinished quiz with a previous rating restores that previous
		/// value; a previous rating without a cancel keeps the current one; no previous rating
		/// clears the current one whether or not a quiz was canceled.
		/// </summary>
		public void HandleSituationIfDailySatisfactionQuizWasCanceled()
		{
			var wasCanceled = DailySatisfactionQuizWasCanceled();
			var previousSelectedRatingRating = DailySatisfactionRating.SelectedRatingBeforeCurrent;
			var previousRatingStored = previousSelectedRatingRating != null;
			if (wasCanceled && previousRatingStored)
			{
				DailySatisfactionRating.SetRating(previousSelectedRatingRating.Value);
			}
			else if (previousRatingStored)
			{
				return;
			}
			else
			{
				DailySatisfactionRating.UnsetCurrentRating();
			}
		}

		/// <summary>
		/// A quiz counts as canceled when it was started but not finished; a missing quiz service
		/// is logged and reported as not canceled.
		/// </summary>
		private bool DailySatisfactionQuizWasCanceled()
		{
			if (_quizService is null)
			{
				Log.Error("Dependency not set");
				return false;
			}

			var isCurrentQuizFinished = _quizService.IsCurrentQuizFinished;
			return isCurrentQuizFinished.IsStarted && !isCurrentQuizFinished.IsFinished;
		}

		/// <summary>
		/// UpdateUiToJourneyData and SetDailySatisfactionRatingToCorrectValue are async void, so
		/// both are only started here and the enabled state is applied before either of them
		/// finishes.
		/// </summary>
		private void UpdateData()
		{
			UpdateUiToJourneyData();
			SetDailySatisfactionRatingToCorrectValue();
			DailySatisfactionRating.IsEnabled = _appConnectivityService.IsOnline;
		}

		private async void UpdateUiToJourneyData()
		{
			var resultMaybe = await _journeyDataService.GetJourneyDataAsync();
			// The result is tested through its boolean conversion; on failure the progress bar and
			// module section keep their last values.
			if (!resultMaybe)
			{
				Log.Error("Could not retrieve journey data");
				return;
			}

			var result = resultMaybe.Object;
			UpdateFromJourneyData(result);
		}
		
		private void UpdateFromJourneyData(JourneyData journeyData)
		{
			if (journeyData is null)
			{
				Log.Error("Invalid journey data");
				return;
			}

			SetJourneyProgressToCorrectValue(journeyData);
			_journeyModuleSectionViewModel.SetModuleSection(journeyData);
		}

		private void SetJourneyProgressToCorrectValue(JourneyData journeyData)
		{
			if (journeyData is null)
			{
				Log.Error("Invalid journey data");
				return;
			}

			var currentJourneyProgress = journeyData.JourneyCurrentJourneyProgress;
			JourneyProgressIndicator.CurrentStep = currentJourneyProgress * 100;
			// The progress is a fraction and CurrentStep is on the 0 to 100 scale. For example, a
			// progress of 0.456 becomes 45.6, which is shown as "46%".
			var currentProgress = JourneyProgressIndicator.CurrentStep;
			ApplyJourneyProgressText(currentProgress);
		}

		/// <summary>
		/// Math.Round rounds halves to the even neighbour by default, so 44.5 gives "44%" and 45.5
		/// gives "46%".
		/// </summary>
		public void ApplyJourneyProgressText(double currentStep)
		{
			JourneyProgressTitle.ChangeableText = Math.Round(currentStep) + "%";
		}


		#endregion

		#region INavigateable

		/// <summary>
		/// Runs any pending refresh, applies a quiz result carried by QuestionNavigationArgs, sets
		/// the iOS motion-sensor state, then handles Bluetooth.
		/// </summary>
		public async void NavigatedTo(BaseNavigationArgs arg)
		{
			HandlePendingUiUpdate();

			void ExecuteFollowUpBehavior(QuestionNavigationArgs argAsQuestionNavigationArgs)
			{
				DailySatisfactionRatedWithQuestionNavArg(argAsQuestionNavigationArgs);
			}
			
			// Any other argument type casts to null, which still resets the rating control but
			// skips storing, tracking and refreshing.
			var argAsQuestionNavigationArgs = arg as QuestionNavigationArgs;
			ExecuteFollowUpBehavior(argAsQuestionNavigationArgs);

			var container = AppContainer.Container;
			var platformInfoService = container.Resolve<IPlatformInfoService>();
			var hearingDeviceService = container.Resolve<IHearingDeviceService>();
			var bluetoothEnabled = hearingDeviceService.BluetoothEnabled;
			// Only on iOS with Bluetooth enabled: the stored motion sensor state follows whether
			// motion activity is authorized.
			if (platformInfoService.ExecutingPlatform == EnumPlatform.iOS && bluetoothEnabled)
			{
				var aadManager = container.Resolve<IAadManager>();
				var configurationRepository = container.Resolve<IConfigurationRepository>();
				if (aadManager.IsMotionActivityAuthorized)
				{
					await configurationRepository.SetMotionSensorState(MotionSensorState.Activated);
				}
				else
				{
					await configurationRepository.SetMotionSensorState(MotionSensorState.Deactivated);
				}
			}

			// The 1500 ms wait comes before every attempt; _btHandled becomes true only after a
			// pairing attempt, so with Bluetooth off or without acoustic mode the next NavigatedTo
			// tries again.
			if (!_btHandled)
			{
				await Task.Delay(1500);
				HandleBluetoothOnStartup();
			}
		}

		private void HandlePendingUiUpdate()
		{
			if (_uiUpdateRequestStatus != UiUpdateRequestStatus.UpdatePending)
			{
				return;
			}

			_uiUpdateRequestStatus = UiUpdateRequestStatus.NoUpdatePending;

			UpdateData();
		}

		/// <summary>
		/// InitBtHandler runs on every call, before the Bluetooth and acoustic-mode check decides
		/// whether to pair.
		/// </summary>
		private async void HandleBluetoothOnStartup()
		{
			var motionSensorService = _locator.Resolve<IMotionSensorService>();
			motionSensorService.InitBtHandler();
			
			var dataLoggingService = _locator.Resolve<IDataLoggingService>();

			var bluetoothEnabled = _locator.Resolve<IHearingDeviceService>().BluetoothEnabled;
			if (bluetoothEnabled && _deviceAccess.IsAcousticMode)
			{
				await HandlePairWithBluetoothHis();
				_btHandled = true;
			}
		}

		private async Task HandlePairWithBluetoothHis()
		{
			if (_blePairingManager == null)
			{
				_blePairingManager = _locator.Resolve<IBlePairingManager>();
			}

			if (_connectionCallback == null)
			{
				_connectionCallback = _locator.Resolve<IBleConnectionCallback>();
			}

			// Pair is called with null; every status except NoSuccessBecauseNoDeviceFound is
			// reported to the callback as Connected.
			var pairingStatus = await _blePairingManager.Pair(null);
			if (pairingStatus != EnumBlePairingStatus.NoSuccessBecauseNoDeviceFound)
			{
				_connectionCallback.ConnectionChanged(EnumBleConnectionState.Connected);
			}
			else
			{
				_connectionCallback.ConnectionChanged(EnumBleConnectionState.NotConnected);
			}
		}

		/// <summary>
		/// Always brings the rating control up to date; only a non-null argument stores and
		/// reschedules the reminder, tracks the chosen options and refreshes the screen.
		/// </summary>
		private void DailySatisfactionRatedWithQuestionNavArg(QuestionNavigationArgs argAsQuestionNavigationArgs)
		{
			SetDailySatisfactionRatingToCorrectValue();

			if (argAsQuestionNavigationArgs != null)
			{
				StoreAndScheduleSatisfactionNotification();

				TrackDailySatisfactionRating(argAsQuestionNavigationArgs.SelectedOptions);
				UpdateData();
			}
		}

		private void StoreAndScheduleSatisfactionNotification()
		{
			// The already-scheduled flag is cleared before ScheduleNextNotificationAsync is
			// started; that call is not awaited.
			_satisfactionMetaDataService.StoreLastSatisfactionRate();

			_satisfactionMetaDataService.ResetNotificationsAlreadyScheduledFlag();
			_satisfactionNotificationService.ScheduleNextNotificationAsync();
		}

		/// <summary>
		/// Called on app resume; the modal opens only when the notification service says
		/// satisfaction should be asked for.
		/// </summary>
		public async Task OpenDailySatisfactionModalIfNecessary()
		{
			if (await _satisfactionNotificationService.ShouldAskForSatisfaction())
			{
				OpenDailySatisfactionModal();
			}
		}

		public void OpenDailySatisfactionModal()
		{
			var dailySatisfactionViewModel = AppContainer.Container.Resolve<DailySatisfactionInterstitialViewModel>();
			_navigationService.NavigateModal(dailySatisfactionViewModel);
		}

		public void NavigateFrom(BaseNavigationArgs arg)
		{
			// Runs any pending refresh on the calling thread. The status is set to no update
			// pending before UpdateData starts, so a later NavigatedTo does not repeat the refresh.
			HandlePendingUiUpdate();
		}

		#endregion

		#region ModuleSection Tile Properties

		public JourneyModuleSectionViewModel JourneyModuleSectionViewModel
		{
			get => _journeyModuleSectionViewModel;
			set => SetValue(ref _journeyModuleSectionViewModel, value);
		}

		public CenteredNotificationViewModel NotificationViewModel
		{
			get => _notificationViewModel;
			set => SetValue(ref _notificationViewModel, value);
		}

		#endregion

		#region Helper Methods

		/// <summary>
		/// Resolves IDeviceAccess from the locator; the constructor calls this before anything
		/// reads _deviceAccess.
		/// </summary>
		private void ResolveContainerObjects()
		{
			
			_deviceAccess = _locator.Resolve<IDeviceAccess>();
		}

		#endregion
	}
}
