/*
 * Boots the Xamarin.Forms application on a background task and chooses its first page. The
 * constructor shows a launch page and queues bootstrapping. Bootstrapping builds or updates the
 * Autofac container, wraps it in the static Locator and swaps in a splash page. It then wires
 * platform, journey, connectivity, VoIP and Bluetooth handlers and builds the first page through
 * MainPageBuilder from login, connectivity, journey and update state. Most handlers are static and
 * resolve services through Locator or AppContainer.Container, so they work only after
 * HandleBootstrapApplicationLocator has run. Page changes are posted to the main thread with
 * Device.BeginInvokeOnMainThread or IUiThreadProviderService.
 */
using System;
using Foundation.Core.BusinessLayer.Configuration;
using Xamarin.Forms;
using GalneNix.Builder;
using GalneNix.Enums;
using GalneNix.Services;
using GalneNix.ApplicationLayer.BluetoothLE;
using GalneNix.Views;
using System.Linq;
using GalneNix.ViewModels;
using Telravio.Core.MVVM;
using Telravio.Core.Patterns;
using MyHearing.Core;
using Autofac;
using Telravio.Core.Locator.Factories;
using Telravio.Core.Navigation;
using System.Threading.Tasks;
using GalneNix.Models;
using Telecare.VideoCall.BusinessLayer;
using GalneNix.VideoCall.Services;
using GalneNix.Models.Push;
using GalneNix.Models.UserTacking;

namespace GalneNix
{
	public partial class App : Application
	{
		/// <summary>
		/// Extra wait in ShowFirstPage, applied only when a delay is requested and the brand is
		/// WHITELABEL.
		/// </summary>
		private const int SplashScreenDelayInMilliseconds = 1635;
		/// <summary>
		/// Holds the most recently constructed App, assigned first thing in the constructor.
		/// </summary>
		public static App Instance;
		/// <summary>
		/// Assigned in RegisterConnectivityHandler. ShowFirstPage reads it, so that registration
		/// must run before the first page is chosen.
		/// </summary>
		private IAppConnectivityService _connectivityService;
		/// <summary>
		/// Resolved in ShowFirstPage. LoginAsync and OfflineMode use it, so they must only run
		/// after that assignment.
		/// </summary>
		private IUserService _userService;
		private IPlatformNavigationProvider _formsPlatformNavigationProvider;
		/// <summary>
		/// Resolved on the first registration and reused after that, so repeated registration keeps
		/// one handler instance.
		/// </summary>
		private IBleConnectionCallbackHandler _bleConnectionCallbackHandler;

		/// <summary>
		/// Service locator over the Autofac container, set in HandleBootstrapApplicationLocator. It
		/// is null until then, so every Locator call here depends on bootstrapping having reached
		/// that step.
		/// </summary>
		public static Telravio.Core.MVVM.ILocator Locator { get; set; }
		/// <summary>
		/// Invoked once during bootstrapping, after the lifecycle Start event, and only if a
		/// subscriber is set.
		/// </summary>
		public Action AppInitialized { get; set; }
		/// <summary>
		/// Receives the setup's ContainerBuilder before the container is created or updated, so
		/// extra registrations land in the built container.
		/// </summary>
		public Action<ContainerBuilder> RegisterPlatformDependenciesHandler { get; set; }
		/// <summary>
		/// Invoked on the main thread after the first page has been set.
		/// </summary>
		public Action MainPageLoaded { get; set; }

		/// <summary>
		/// Shows a launch page synchronously and returns. All bootstrapping runs later on a
		/// background task, so Locator is not ready when the constructor returns.
		/// </summary>
		public App(AppSetup appSetup)
		{
			Instance = this;

			InitializeComponent();
			MainPage = new LaunchScreenPage();

			BootstrapApplicationAsync(appSetup);
		}

		/// <summary>
		/// Resolves the VoIP service and subscribes its connection-lost and incoming-call handlers.
		/// </summary>
		private void RegisterEventsForVoipCallService()
		{
			IVoIPCallService voipCallService = Locator.Resolve<IVoIPCallService>();
			
			RegisterVoipCallServiceConnectionLostEvent(voipCallService);
			RegisterForVoipIncomingCallEvent(voipCallService);
		}

		/// <summary>
		/// Fire-and-forget: queues bootstrapping on the thread pool after a 150 ms delay and
		/// returns at once. The task is not awaited, so exceptions raised inside it do not reach
		/// the caller.
		/// </summary>
		private void BootstrapApplicationAsync(AppSetup appSetup)
		{
			Task.Run(async () =>
			{ 
				await Task.Delay(150);
				HandleBootstrapApplication(appSetup);
			});
		}

		/// <summary>
		/// The order matters. The locator must exist before any Resolve call. Connectivity must be
		/// registered before ShowFirstPage reads _connectivityService. Deep links are marked ready
		/// only after the first page is set, and the Bluetooth fallback handler is subscribed last.
		/// </summary>
		private async void HandleBootstrapApplication(AppSetup appSetup)
		{
			HandleBootstrapApplicationLocator(appSetup);

			// This method runs on a background task, so the page swap is posted to the main
			// thread.
			Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
			{
				MainPage =
					new SplashScreenPage()
					{
						BindingContext = BaseViewModel.CreateViewModel<SplashScreenViewModel>()
					};
			});

			HandleBootstrapApplicationPlatformSpecific();
			HandleBootstrapApplicationJourney();
			Bootstrapper.Init(Locator);
			// Raises Start only after the app and platform bootstrappers have registered their
			// services.
			Locator.Resolve<ILifeCycleService>().RaiseLifeCycleEvent(this, LifeCycleEvent.Start);

			SetPairingAddress();
			CallInitiatedDelegate();
			InitializeAnalytics();
			// Not awaited, so lesson, configuration and brand initialization run alongside the
			// rest of bootstrapping.
			InitializeDataServicesAsync();
			InitializeLogRepository();
			RegisterConnectivityHandler();
			RegisterEventsForVoipCallService();

			// On the initial launch, update checks are forced and the splash delay is allowed.
			await ShowFirstPage(true, true);
			InitDeeplinkService();

			Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
			{
				if (AppData.IsAlphaBuild)
				{
					ShowAlphaWarning();
				}
				MainPageLoaded?.Invoke();
			});

			RegisterForBluetoothConnectionCallbackHandler();
		}

		/// <summary>
		/// Drops old log entries first, then routes the global Log to the resolved repository.
		/// </summary>
		private static void InitializeLogRepository()
		{
			var logRepo = Locator.Resolve<Telravio.Core.Logging.ILogRepository>();
			logRepo.ClearOldEntries();

			Telravio.Core.Logging.Log.Instance.Repository = logRepo;
		}

		/// <summary>
		/// Marks the UI as ready for deep links. It is called after the first page has been set.
		/// </summary>
		private static void InitDeeplinkService()
		{
			var deeplinkService = Locator.Resolve<IDeepLinkResolvingService>();
			deeplinkService.UIState = UIState.ReadyForDeepLinks;
		}
		
		/// <summary>
		/// Starts InitializeServicesAsync on the thread pool without awaiting it. Warning 4014 is
		/// suppressed for that discarded task.
		/// </summary>
		private static void InitializeDataServicesAsync()
		{
			#pragma warning disable 4014
			Task.Run(() =>
			#pragma warning restore 4014		
			{
				return InitializeServicesAsync();
			});
		}

		private void InitializeAnalytics()
		{
			InitializeUserTracking();
		}

		/// <summary>
		/// Optional hook. With no handler, the builder is used unchanged.
		/// </summary>
		private void CallPlatformDependenciesHandler(ContainerBuilder containerBuilder)
		{
			if (RegisterPlatformDependenciesHandler == null)
			{
				return;
			}

			RegisterPlatformDependenciesHandler(containerBuilder);
		}

		private void CallInitiatedDelegate()
		{
			if (AppInitialized == null)
			{
				return;
			}

			AppInitialized();
		}

		/// <summary>
		/// Lets the hearing device service follow journey changes, and opens the post-prefitting
		/// screen when a journey starts.
		/// </summary>
		static void HandleBootstrapApplicationJourney()
		{
			IHearingDeviceService hearingDeviceService = Locator.Resolve<IHearingDeviceService>();
			IJourneyDataService journeyDataService = Locator.Resolve<IJourneyDataService>();
			hearingDeviceService.RegisterForJourneyChanged(journeyDataService);
			journeyDataService.JourneyStarted += OnJourneyStarted;
		}

		/// <summary>
		/// Maps Device.OS to EnumPlatform. On any other platform, AppData.ApplicationPlatform keeps
		/// its previous value, and that value is passed to the platform bootstrapper.
		/// </summary>
		static void HandleBootstrapApplicationPlatformSpecific()
		{
			switch (Xamarin.Forms.Device.OS)
			{
				case TargetPlatform.iOS:
					AppData.ApplicationPlatform = EnumPlatform.iOS;
					break;
				case TargetPlatform.Android:
					AppData.ApplicationPlatform = EnumPlatform.Android;
					break;
			}

			Telravio.Platform.Bootstrapper.Init(Locator, AppData.ApplicationPlatform);
		}

		/// <summary>
		/// Platform registrations are added first. The container is then created if none exists, or
		/// updated otherwise, and Locator is rebuilt over whichever container results.
		/// </summary>
		void HandleBootstrapApplicationLocator(AppSetup appSetup)
		{
			CallPlatformDependenciesHandler(appSetup.ContainerBuilder);

			if (AppContainer.Container == null)
			{
				AppContainer.Container = appSetup.CreateContainer();
			}
			else
			{
				AppContainer.Container = appSetup.UpdateContainer();
			}
			App.Locator = LocatorFactory.CreateLocatorFromExistingAutofac(GetAppContainer());
		}

		/// <summary>
		/// Opens PostPrefittingViewModel modally, dispatched through the UI thread provider.
		/// </summary>
		private static void OnJourneyStarted(object sender, EventArgs args)
		{
			IUiThreadProviderService uiThreadProviderService = GetAppContainer().Resolve<IUiThreadProviderService>();
			uiThreadProviderService.ExecuteOnUiThread(() =>
			{
				var navigationService = Locator.Resolve<INavigationService<PropertyChangedHandlerBase>>();
				PostPrefittingViewModel postPrefittingViewModel = Locator.CreateInstance<PostPrefittingViewModel>();
				navigationService.NavigateModal(postPrefittingViewModel);
			});
		}

		protected override void OnStart()
		{
			base.OnStart();
		}

		/// <summary>
		/// The container or lifecycle service may not exist yet if the app sleeps before
		/// bootstrapping finishes; in that case the Sleep event is skipped.
		/// </summary>
		protected override void OnSleep()
		{
			base.OnSleep();

			IContainer appContainer = GetAppContainer();
			if (appContainer == null ||
				!appContainer.IsRegistered<ILifeCycleService>())
			{
				return;
			}

			appContainer.Resolve<ILifeCycleService>().RaiseLifeCycleEvent(this, LifeCycleEvent.Sleep);
		}

		/// <summary>
		/// Uses the same guard as OnSleep. After Resume is raised, pairing addresses are synced
		/// again.
		/// </summary>
		protected override void OnResume()
		{
			base.OnResume();

			IContainer appContainer = GetAppContainer();
			if (appContainer == null ||
				!appContainer.IsRegistered<ILifeCycleService>())
			{
				return;
			}

			appContainer.Resolve<ILifeCycleService>().RaiseLifeCycleEvent(this, LifeCycleEvent.Resume);
			SetPairingAddress();
		}

		/// <summary>
		/// For each ear side that has a shared pairing id, copies it into the configuration's
		/// acoustic address only when it differs from the stored one. A side without an id keeps
		/// its stored address.
		/// </summary>
		static void SetPairingAddress()
		{
			Foundation.Core.BusinessLayer.Manager.ISharedPairingChannel sharedPairingChannel = Locator.Resolve<Foundation.Core.BusinessLayer.Manager.ISharedPairingChannel>();
			Foundation.Core.BusinessLayer.DBManager.IFoundationConfigurationManager foundationConfigurationManager = Locator.Resolve<Foundation.Core.BusinessLayer.DBManager.IFoundationConfigurationManager>();
			if (sharedPairingChannel.IsPairingIdExists(EnumEarSide.Left))
			{
				if (sharedPairingChannel.IsPairingIdChanged(foundationConfigurationManager.AcousticAddressLeft, EnumEarSide.Left))
				{
					foundationConfigurationManager.AcousticAddressLeft = sharedPairingChannel.GetPairingId(EnumEarSide.Left);
				}
			}
			if (sharedPairingChannel.IsPairingIdExists(EnumEarSide.Right))
			{
				if (sharedPairingChannel.IsPairingIdChanged(foundationConfigurationManager.AcousticAddressRight, EnumEarSide.Right))
				{
					foundationConfigurationManager.AcousticAddressRight = sharedPairingChannel.GetPairingId(EnumEarSide.Right);
				}
			}
		}

		public void InitializeUserTracking()
		{
			var userTracker = Locator.Resolve<IUserTrackingAndFilteringService>();
			userTracker.TrackLifeCycleEvent();
		}

		static async void InitializeMobileCenter()
		{
			#pragma warning disable RECS0165
			Microsoft.AppCenter.AppCenter.Start("ios=<APP_CENTER_IOS_SECRET>;android=<APP_CENTER_ANDROID_SECRET>",
				typeof(Microsoft.AppCenter.Analytics.Analytics), typeof(Microsoft.AppCenter.Crashes.Crashes));
			#pragma warning restore RECS0165

			bool crashesEnabled = await Microsoft.AppCenter.Crashes.Crashes.IsEnabledAsync();

			var logger = GetAppContainer().Resolve<Foundation.Core.BusinessLayer.Logger.ILogger>();
			logger.Log("MobileCenter isEnabled : ", crashesEnabled.ToString());
			logger.FileLog.Log("MobileCenter isEnabled : ", crashesEnabled.ToString());
		}

		/// <summary>
		/// Unsubscribing first keeps a single subscription if this runs more than once. The handler
		/// is then called with the current state, so startup connectivity is reflected immediately.
		/// </summary>
		private void RegisterConnectivityHandler()
		{
			_connectivityService = Locator.Resolve<IAppConnectivityService>();
			_connectivityService.StateChanged -= OnHandleConnectivityChange;
			_connectivityService.StateChanged += OnHandleConnectivityChange;
			OnHandleConnectivityChange(null, _connectivityService.CurrentConnectivityState);
		}

		/// <summary>
		/// None means the state is unknown, so it is only logged. Connected clears the offline
		/// notification. Any other state shows a popup during an active video call, and otherwise a
		/// persistent offline notification.
		/// </summary>
		static void OnHandleConnectivityChange(object sender, ConnectivityState connectivityState)
		{
			if (connectivityState.Equals(ConnectivityState.None))
			{
                Telravio.Core.Logging.Log.Error("State of connection was not initialized");
                return;
			}

			IInAppNotificationService notificationService = Locator.Resolve<IInAppNotificationService>();

			if (connectivityState.Equals(ConnectivityState.Connected))
			{
				notificationService.ClearPersistentNotification(PersistentNotification.Offline);
			}
			else
			{
				IVideoRemoteFittingComponent videoCallComponent = Locator.Resolve<IVideoRemoteFittingComponent>();
				if (videoCallComponent != null && videoCallComponent.IsVideoCallInProcess)
				{
					ShowNoNetworkConnectivityPopUp();
				}
				else 
				{ 
					ShowNotificationForBeingOffline(notificationService);
				}
			}
		}

		/// <summary>
		/// Shows an image alert with the video-call-down texts and a close button title, resolved
		/// from the container.
		/// </summary>
		private static void ShowNoNetworkConnectivityPopUp()
		{
			var title = GalneNix.Resources.AppResources.VideoCallDown;
			var content = GalneNix.Resources.AppResources.VideoCallDownText;
			var image = "VideoCall_no_connection.png";

			var alertMessageService = AppContainer.Container.Resolve<IAlertMessageService>();
			alertMessageService.ShowCustomInfoAlertWithImage(title, content, GalneNix.Resources.AppResources.RemoteTuningCallCloseButtonTitle, null, null, image);
		}

		static void ShowNotificationForBeingOffline(IInAppNotificationService notificationService)
		{
			var message = GalneNix.Resources.AppResources.PersistentNotificationTextOffline;
			notificationService.ShowPersistentNotification(message, PersistentNotification.Offline);
		}

		/// <summary>
		/// Unsubscribe-then-subscribe leaves exactly one subscription even when called repeatedly.
		/// </summary>
		private void RegisterVoipCallServiceConnectionLostEvent(IVoIPCallService voipCallService)
		{
			voipCallService.OnConnectionLost -= OnVoipCallConnectionLost;
			voipCallService.OnConnectionLost += OnVoipCallConnectionLost;
		}

		/// <summary>
		/// A lost VoIP connection shows the same no-network popup as a connectivity loss during a
		/// call, on the UI thread.
		/// </summary>
		static void OnVoipCallConnectionLost(object sender, EventArgs eventArgs)
		{
			IUiThreadProviderService uiThreadProviderService = GetAppContainer().Resolve<IUiThreadProviderService>();
			uiThreadProviderService.ExecuteOnUiThread(() =>
			{
				ShowNoNetworkConnectivityPopUp();
			});
		}

		private static void RegisterForVoipIncomingCallEvent(IVoIPCallService voipCallService)
		{
			voipCallService.ShowIncomingVoIPEvent -= ShowVoipIncomingCall;
			voipCallService.ShowIncomingVoIPEvent += ShowVoipIncomingCall;
		}

		/// <summary>
		/// Presents a newly created CallForegroundViewModel modally on the UI thread each time the
		/// incoming-call event fires.
		/// </summary>
		static void ShowVoipIncomingCall(object sender, VoIP voipModel)
		{
			IUiThreadProviderService uiThreadProviderService = GetAppContainer().Resolve<IUiThreadProviderService>();
			uiThreadProviderService.ExecuteOnUiThread(() =>
			{
				var navigationService = Locator.Resolve<INavigationService<PropertyChangedHandlerBase>>();
				CallForegroundViewModel callForegroundViewModel = Locator.CreateInstance<CallForegroundViewModel>();
				navigationService.NavigateModal(callForegroundViewModel);
			});
		}

		/// <summary>
		/// Runs three initializations concurrently and waits for all of them. The default tracking
		/// context is added only after all three succeed, and that step is not awaited.
		/// </summary>
		static async Task InitializeServicesAsync()
		{
			IContainer container = GetAppContainer();
			var lessonDataService = container.Resolve<ILessonDataService>();
			var appConfigurationService = container.Resolve<IAppConfigurationService>();
			var brandService = container.Resolve<IBrandService>();

			await Task.WhenAll(new[]
			{
				lessonDataService.Initialize(),
				appConfigurationService.Initialize(),
				brandService.InitPrimaryAppColor()
			});

			InitUserTrackingDefaultContextData();
		}

		static async void InitUserTrackingDefaultContextData()
		{
			await AddDefaultContextDataToTrackingService();
		}

		/// <summary>
		/// Builds the default tracking context, with HCP details when the customer has one, and
		/// registers it with the tracking service.
		/// </summary>
		static async Task AddDefaultContextDataToTrackingService()
		{
			TrackableActionContextData data = (await AddHcpDetailsToContextDataBuilder(new TrackableActionContextDataBuilder())).Build();
			GetAppContainer().Resolve<IUserTrackingAndFilteringService>().AddDefaultContextData(data);
		}
		
		static IContainer GetAppContainer()
		{
			return AppContainer.Container;
		}

		/// <summary>
		/// Returns the builder unchanged when the customer has no HCP. Otherwise it adds the HCP
		/// id, the shop name and the customer id. The customer id is an empty string when the
		/// customer or its Id is null; for example, Id 42 gives "42".
		/// </summary>
		static async Task<TrackableActionContextDataBuilder> AddHcpDetailsToContextDataBuilder(TrackableActionContextDataBuilder builderToAddTo)
		{
			ICustomerService customerService = GetAppContainer().Resolve<ICustomerService>();
			Customer customerEntity = await customerService.GetCustomerAsync();

			HCP hcp = customerService.GetHcpInCustomer(customerEntity);
			string hcpShopName = customerService.GetHcpShopName(hcp);

			string customerId = customerEntity != null && customerEntity.Id.HasValue ? customerEntity.Id.Value.ToString() : string.Empty;

			if (hcp == null)
			{
				return builderToAddTo;
			}

			builderToAddTo
				.WithDataSet(TrackableConntectedHcp.HcpId, hcp.Id.ToString())
				.WithDataSet(TrackableConntectedHcp.HcpShopName, hcpShopName)
				.WithDataSet(TrackableConntectedHcp.CustomerIdDataSetId, customerId);

			return builderToAddTo;
		}

		/// <summary>
		/// Reuses an existing, unexpired access token. Otherwise it performs a login and casts the
		/// result to bool.
		/// </summary>
		async Task<bool> LoginAsync()
		{
			if (_userService.AccessTokenExists() && !_userService.IsAccessTokenExpired())
			{
				return true;
			}

			return (bool)await _userService.LoginAsync();
		}

		/// <summary>
		/// Inverts the journey service's enabled flag.
		/// </summary>
		async static Task<bool> IsJourneyDeactivated()
		{
			return !await GetJourneyService().IsJourneyEnabledAsync();
		}

		static IJourneyService GetJourneyService()
		{
			return GetAppContainer().Resolve<IJourneyService>();
		}

		/// <summary>
		/// Chooses the first page from connectivity at call time and navigates to it. The brand
		/// color is initialized again before navigation, and later navigation page changes replace
		/// MainPage.
		/// </summary>
		public async Task ShowFirstPage(bool withForceUpdate, bool withDelay)
		{
			IBrandService brandService = Locator.Resolve<IBrandService>();
			if (withDelay && brandService.AppBrand == Brand.WHITELABEL)
			{
				await Task.Delay(SplashScreenDelayInMilliseconds);
			}

			_userService = Locator.Resolve<IUserService>();

			Page page = null;

			// Any state other than Connected, including None, takes the offline path.
			if (_connectivityService.CurrentConnectivityState == ConnectivityState.Connected)
			{
				page = await OnlineMode(withForceUpdate);
			}
			else
			{
				page = await OfflineMode();
			}

			await brandService.InitPrimaryAppColor();

			_formsPlatformNavigationProvider = Locator.Resolve<IPlatformNavigationProvider>();
			_formsPlatformNavigationProvider.NavigationPageChanged += NavigationPageChanged;
			_formsPlatformNavigationProvider.SetCurrentNavigation(page);

#pragma warning disable 4014
			// Not awaited, so the Initialized event fires about 500 ms later, independent of this
			// method completing.
			Task.Run(() => NotifyAboutAppIsInitialized());
#pragma warning restore 4014
		}

		private async void NotifyAboutAppIsInitialized()
		{
			await Task.Delay(500);
			Locator.Resolve<ILifeCycleService>().RaiseLifeCycleEvent(this, LifeCycleEvent.Initialized);
		}

		static void ShowAlphaWarning()
		{
			AppContainer.Container.Resolve<IAlertMessageService>().ShowInfoAlert(GalneNix.Resources.AppResources.AlphaWarningTitle, GalneNix.Resources.AppResources.AlphaWarningText);
		}

		/// <summary>
		/// MainPage is replaced on the main thread, because this event can be handled off it.
		/// </summary>
		void NavigationPageChanged(object sender, Page navigationPage)
		{
			Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
			{
				MainPage = navigationPage;
			});
		}

		/// <summary>
		/// Login, journey state and prefitting state are awaited one after another and passed to
		/// MainPageBuilder. When withForceUpdate is false, the update flags are never set on the
		/// builder.
		/// </summary>
		async Task<Page> OnlineMode(bool withForceUpdate)
		{
			bool loginResult = await LoginAsync();
			bool isJourneyDeactivated = await IsJourneyDeactivated();
			bool isPrefittingActivated = await IsPrefittingActivated();

			var builder = new MainPageBuilder().WithConnectivity(ConnectivityState.Connected).WithUserIsLogged(loginResult)
				.WithIsPrefittingActivated(isPrefittingActivated).WithJourneyIsDeactivated(isJourneyDeactivated);
			
			if (!withForceUpdate)
			{
				return builder.Build();
			}
	
			IAppConfigurationService appConfigService = Locator.Resolve<IAppConfigurationService>();
			bool needsUpdate = appConfigService.NeedsUpdate();
			bool mustUpdate = appConfigService.MustUpdate();

			return builder.WithNeedsUpdate(needsUpdate).WithMustUpdate(mustUpdate).Build();
		}

		private static async Task<bool> IsPrefittingActivated()
		{
			return await GetJourneyService().IsPrefittingModeActiveAsync();
		}

		/// <summary>
		/// Awaits GetJourneyOnlineAsync before reading journey and prefitting state. It then builds
		/// a NotConnected page whose access depends on whether the user may use the app offline.
		/// </summary>
		async Task<Page> OfflineMode()
		{
			await Locator.Resolve<IJourneyDataService>().GetJourneyOnlineAsync();

			bool canAccessOffline = _userService.CanAccessOffline();
			bool isJourneyDeactivated = await IsJourneyDeactivated();
			bool isPrefittingActivated = await IsPrefittingActivated();

			return new MainPageBuilder().WithConnectivity(ConnectivityState.NotConnected).WithCanAccessOffline(canAccessOffline)
				.WithIsPrefittingActivated(isPrefittingActivated).WithJourneyIsDeactivated(isJourneyDeactivated).Build();
		}

		/// <summary>
		/// Acts only when MainPage is a NavigationPage. A tabbed page switches to tab index, and a
		/// drawer page selects the master item at index. For example, index 2 skips two items and
		/// picks the third, while an index past the end makes First throw
		/// InvalidOperationException.
		/// </summary>
		public void GoToPageIndex(int index)
		{
			if (!(MainPage is NavigationPage navigationPage))
			{
				return;
			}

			Page detailPage = navigationPage.CurrentPage;
			if (detailPage is MainTabbedPage)
			{
				(detailPage as MainTabbedPage).GoToTab(index);
			}
			else if (detailPage is MainDrawerPage)
			{
				if (!(((BindableObject) detailPage).BindingContext is MainDrawerPageViewModel mainDrawerPage))
				{
					return;
				}

				MasterPageViewModel viewModel = mainDrawerPage.MasterPageViewModel;
				var selectedItem = viewModel.MasterPageItems.Skip(index).First();
				// Setting SelectedItem only when it differs leaves an already selected item
				// untouched.
				if (viewModel.SelectedItem != selectedItem)
				{
					viewModel.SelectedItem = selectedItem;
				}
			}
		}

		void RegisterForBluetoothConnectionCallbackHandler()
		{
			if (_bleConnectionCallbackHandler == null)
			{
				_bleConnectionCallbackHandler = Locator.Resolve<IBleConnectionCallbackHandler>();
			}

			_bleConnectionCallbackHandler.OnFallBack -= OnFallBackInfoUpdated;
			_bleConnectionCallbackHandler.OnFallBack += OnFallBackInfoUpdated;
		}

		/// <summary>
		/// Acts only when the fallback leaves acoustic mode and the current screen is not
		/// DiscoveredHiViewModel. It then tries to pair; on success it closes the current modal and
		/// shows the firmware-updated screen on the UI thread. Any other pairing result does
		/// nothing.
		/// </summary>
		async void OnFallBackInfoUpdated(object sender, bool isAcousticMode)
		{
			if (isAcousticMode)
			{
				return;
			}

			INavigationService<PropertyChangedHandlerBase> navigationService = 
				Locator.Resolve<INavigationService<PropertyChangedHandlerBase>>();

			if (IsScanningHIs(navigationService))
			{
				return;
			}

			var pairingManager = Locator.Resolve<BluetoothLE.Core.BusinessLayer.PairingManager.IBlePairingManager>();
			BluetoothLE.Core.BusinessLayer.Communication.EnumBlePairingStatus result = await pairingManager.Pair(null);

			if (result == BluetoothLE.Core.BusinessLayer.Communication.EnumBlePairingStatus.BLEStatus_Successful)
			{
				Action action = () =>
				{
					navigationService.BackModal();

					// Checked again when the action runs, so a device that is back in acoustic
					// mode gets no firmware screen.
					if (Locator.Resolve<IDeviceAccess>().IsAcousticMode)
					{
						return;
					}

					var firmwareUpdatedPageViewModel = Locator.Resolve<FirmwareUpdatedPageViewModel>();
					navigationService.NavigateModal(firmwareUpdatedPageViewModel);
				};

				Locator.Resolve<IUiThreadProviderService>().ExecuteOnUiThread(action);
			}
		}

		/// <summary>
		/// True only when a current view model exists and is a DiscoveredHiViewModel. An absent
		/// view model counts as not scanning.
		/// </summary>
		bool IsScanningHIs(INavigationService<PropertyChangedHandlerBase> navigationService)
		{
			Maybe<PropertyChangedHandlerBase> maybeViewModel = navigationService.GetCurrentViewModelMaybe();

			if (!maybeViewModel.IsValid)
			{
				return false;
			}

			return (maybeViewModel.Object is DiscoveredHiViewModel);
		}
	}
}
