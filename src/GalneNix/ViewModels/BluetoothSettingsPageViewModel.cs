/*
 * Holds the bindable state of a settings page: a TV box navigation entry and switches for motion
 * sensor, data logging opt-out and Nele, each an InfoButtonViewModel. The constructor stores the
 * services and then runs the Init methods. Each Init method computes visibility, enabled state and
 * initial switch position once from device, journey, locator and configuration state. In acoustic
 * mode the buttons get a command that shows a pairing alert instead of their own action. Two BLE
 * callbacks, subscribed during construction, can later hide the TV box button when streaming uses
 * the microphone or the device falls back to acoustic mode.
 */
using System;
using System.Diagnostics;
using System.Windows.Input;
using Telravio.Core.Logging;
using Telravio.Core.MVVM;
using Telravio.Core.MVVM.Services;
using Telravio.Core.Navigation;
using Telravio.Platform.Services;
using Autofac;
using BluetoothLE.Core.BusinessLayer.DataStructures.ActiveProgramInfo;
using BluetoothLE.Core.BusinessLayer.Manager;
using Foundation.Core.BusinessLayer.Commands;
using Foundation.Core.BusinessLayer.Configuration;
using Foundation.Core.BusinessLayer.DBManager;
using Foundation.Core.BusinessLayer.DataStructures;
using Foundation.Core.BusinessLayer.Utilities;
using GalneNix.ApplicationLayer.BluetoothLE;
using GalneNix.Builder;
using GalneNix.Enums;
using GalneNix.Models.UserTacking;
using GalneNix.Resources;
using GalneNix.Services;
using GalneNix.Views;
using MyHearing.Core;
using Xamarin.Forms;
using ICommand = System.Windows.Input.ICommand;

namespace GalneNix.ViewModels
{
	internal class BluetoothSettingsPageViewModel : ViewWithTitleViewModel, INavigateable
	{
		#region Private fields

		private IConfigFileManager _configFileManager;
		private IPlatformInfoService _platformInfoService;
		private IDeviceAccess _deviceAccess;
		private ILocalValueStoreService _localValueStoreService;
		/// <summary>
		/// Taken from App.Locator rather than injected; only used to check whether
		/// IDataLoggingService is registered.
		/// </summary>
		private ILocator _locator;
		/// <summary>
		/// Supplies BluetoothEnabled for ShowBluetoothDependentUi, while _deviceSelectionService of
		/// the same interface supplies RemoteFittingEnabled.
		/// </summary>
		private IHearingDeviceService _deviceService;
		private IMotionSensorService _motionSensorService;
		private ICommandFactoryService _commandFactory;
		private INavigationService<PropertyChangedHandlerBase> _navigationService;
		private ITvBoxManager _tvBoxManager;
		private IBleConnectionCallbackHandler _bleConnectionCallbackHandler;
		private IBleNotificationCallbackHandler _callBackHandler;
		private IDataLoggingService _dataLoggingService;
		private IUserTrackingAndFilteringService _userTrackingAndFilteringService;
		private readonly IAlertMessageService _alertMessageService;
		private IJourneyService _journeyService;
		private IHearingDeviceService _deviceSelectionService;

		#endregion

		/// <summary>
		/// These four properties are assigned once by the Init methods; only
		/// TvBoxInfoButtonViewModel and MotionSensorInfoButtonViewModel are changed afterwards.
		/// </summary>
		public InfoButtonViewModel UserGuideNeleSwitchButton { get { return _userGuideNeleSwitchButton; } set { SetValue(ref _userGuideNeleSwitchButton, value); } }
		public InfoButtonViewModel MotionSensorInfoButtonViewModel { get { return _motionSensorInfoButtonViewModel; } set { SetValue(ref _motionSensorInfoButtonViewModel, value); } }

		public InfoButtonViewModel TvBoxInfoButtonViewModel { get { return _tvBoxInfoButtonViewModel; } set { SetValue(ref _tvBoxInfoButtonViewModel, value); } }
		public InfoButtonViewModel UserGuideDataLoggingOptOutButton { get { return _userGuideDataLoggingOptOutButton; } set { SetValue(ref _userGuideDataLoggingOptOutButton, value); } }

		#region Private fields

		private InfoButtonViewModel _userGuideNeleSwitchButton;
		private InfoButtonViewModel _motionSensorInfoButtonViewModel;
		private InfoButtonViewModel _tvBoxInfoButtonViewModel;
		private InfoButtonViewModel _userGuideDataLoggingOptOutButton;

		#endregion

		#region ctor

		public BluetoothSettingsPageViewModel(IPlatformInfoService platformInfoService, IHearingDeviceService deviceService, IDeviceAccess deviceAccess,
			IMotionSensorService motionSensorService, ILocalValueStoreService localValueStoreService, ICommandFactoryService commandFactory,
			INavigationService<PropertyChangedHandlerBase> navigationService, ITvBoxManager tvBoxManager,
			IBleConnectionCallbackHandler bleConnectionCallbackHandler,
			IBleNotificationCallbackHandler bleCallBackHandler, IDataLoggingService dataLoggingService, IConfigFileManager configFileManager,
			IUserTrackingAndFilteringService userTrackingAndFilteringService, IAlertMessageService alertMessageService, IJourneyService journeyService,
			IHearingDeviceService deviceSelectionService)
		{
			_configFileManager = configFileManager;
			_platformInfoService = platformInfoService;
			_deviceAccess = deviceAccess;
			_localValueStoreService = localValueStoreService;
			_motionSensorService = motionSensorService;
			_locator = App.Locator;
			_deviceService = deviceService;
			_commandFactory = commandFactory;
			_navigationService = navigationService;
			_tvBoxManager = tvBoxManager;
			_bleConnectionCallbackHandler = bleConnectionCallbackHandler;
			_callBackHandler = bleCallBackHandler;
			_dataLoggingService = dataLoggingService;
			_userTrackingAndFilteringService = userTrackingAndFilteringService;
			_alertMessageService = alertMessageService;
			_journeyService = journeyService;
			_deviceSelectionService = deviceSelectionService;

			Title = AppResources.BTSettingsMoreSettings;
			
			// InitTvBoxButton runs before the callbacks are subscribed, because both handlers
			// dereference TvBoxInfoButtonViewModel and the fallback handler does so without a null
			// check.
			InitTvBoxButton();
			InitActiveProgramInfoCallBackHandler();
			InitFallBackInfoCallBackHandler();
			InitAppInfoMotionSensorSwitch();
			InitAppInfoNeleSwitch();
			InitAppInfoDataLoggingOptOutButton();
		}

		#endregion ctor

		#region public methods

		/// <summary>
		/// When ShowBluetoothDependentUi is false, an invisible placeholder is assigned so the
		/// binding still has an object, and the service and journey queries are skipped.
		/// </summary>
		private void InitAppInfoDataLoggingOptOutButton()
		{
			var showBluetoothDependentUi = ShowBluetoothDependentUi();
	
			if (!showBluetoothDependentUi)
			{
				UserGuideDataLoggingOptOutButton = new InfoButtonViewModelBuilder()
					.WithVisibility(false)
					.Build();
				return;
			}
			
			var title = AppResources.UserGuideDataLoggingTitle;
			// Receives the new switch value as the command parameter; null is ignored, and any
			// non-bool value would throw InvalidCastException at the cast.
			var switchActionCommand = new Action<object>(obj =>
			{
				if (obj == null)
				{
					return;
				}
				
				
				if ((bool?)obj == true)
				{
					_dataLoggingService.Enable();
					TrackDataLoggingStateChange(true);
				}
				else
				{
					_dataLoggingService.Disable();
					TrackDataLoggingStateChange(false);
				}
			});
			
			// Built from a new FormsCommandFactoryService so the command passes its parameter to
			// the Action<object>; the alert command comes from the injected factory.
			var command = new FormsCommandFactoryService().Create(switchActionCommand);
			var bluetoothEnabled = !_deviceAccess.IsAcousticMode;
			var showNeedTransmitterAlert = _commandFactory.Create(DisabledButtonAction);
			// Blocks until the asynchronous prefitting check completes.
			var isInPreFittingMode = _journeyService.IsPrefittingModeActiveAsync().Result;

			var isRemoteFittingEnabled = _deviceSelectionService.RemoteFittingEnabled;
			// Example: not prefitting, remote fitting enabled, not acoustic gives true; any one of
			// these failing disables the switch.
			var isEnabled = !isInPreFittingMode && isRemoteFittingEnabled && bluetoothEnabled;
			
			UserGuideDataLoggingOptOutButton = new InfoButtonViewModelBuilder()
				.WithTitle(title)
				.WithCommand(bluetoothEnabled? command: showNeedTransmitterAlert)
				.IsEnabled(isEnabled)
				.WithInfoButtonType(InfoButtonType.Switch)
				.IsSwitchOn(!_dataLoggingService.IsDisabled)
				.WithVisibility(showBluetoothDependentUi)
				.Build();
	
		}
		
		/// <summary>
		/// Shared alert action that every button in this page gets as its command in acoustic mode,
		/// telling the user to pair.
		/// </summary>
		private void DisabledButtonAction()
		{
			var pageTitle = AppResources.BTSettingsMoreSettings;
			var infoText = AppResources.TextNeedToPair;
			var buttonText = AppResources.PreFittingEndButton;

			_alertMessageService.ShowCustomInfoAlertWithImage(pageTitle, infoText, buttonText);
		}

		private void InitTvBoxButton()
		{
			var title = AppResources.TvBoxPageTitle;
			var command = _commandFactory.Create(NavigateToTvBox);
			// The button shows only on iOS, outside acoustic mode, when the TV box manager reports
			// a box. In acoustic mode the button is therefore hidden even though it gets the alert
			// command.
			var isTvBoxAvailable = !_deviceAccess.IsAcousticMode && _tvBoxManager.IsTvBoxAvailable() && TargetPlatform.iOS == Xamarin.Forms.Device.OS;
			var bluetoothEnabled = !_deviceAccess.IsAcousticMode;
			var showNeedTransmitterAlert = _commandFactory.Create(DisabledButtonAction);

			
			TvBoxInfoButtonViewModel = new InfoButtonViewModelBuilder()
				.WithTitle(title)
				.WithImageSource("tv_small.png")
				.WithCommand(bluetoothEnabled? command: showNeedTransmitterAlert)
				.WithInfoButtonType(InfoButtonType.Navigating)
				.WithVisibility(isTvBoxAvailable)
				.Build();
		}

		private void NavigateToTvBox()
		{
			// The TV box page model is resolved from the container at tap time, not at
			// construction.
			var viewModelToShow = AppContainer.Container.Resolve<TVBoxViewModel>();
			_navigationService.Navigate(viewModelToShow);
		}

		#region Motion Sensor 
		
		private void InitActiveProgramInfoCallBackHandler()
		{
			if (_callBackHandler == null)
			{
				Log.Error("BLE ActiveProgramInfo not set");
				return;
			}
			
			// Removing before adding keeps one subscription on this instance even if this method
			// runs twice; removing an absent handler does nothing.
			_callBackHandler.ActiveProgramInfoUpdate -= OnActiveProgramInfoUpdated;
			_callBackHandler.ActiveProgramInfoUpdate += OnActiveProgramInfoUpdated;
		}
		
		/// <summary>
		/// Hides the TV box button when the active program streams from the microphone and the
		/// manager reports no TV box; nothing here makes it visible again.
		/// </summary>
		public void OnActiveProgramInfoUpdated(object sender, ActiveProgramInfo activeProgramInfo)
		{
			if(activeProgramInfo.AudioStreamingSource != null
				&& TvBoxInfoButtonViewModel != null && !_tvBoxManager.IsTvBoxAvailable()
				&& activeProgramInfo.AudioStreamingSource?.AudioStreamingSourceValue == EnumAudioStreamingSource.Mic)
			{
				TvBoxInfoButtonViewModel.IsVisible = false;
			}
		}

		private void InitFallBackInfoCallBackHandler()
		{
			if (_bleConnectionCallbackHandler == null)
			{
				Log.Message("Connection change info error");
				return;
			}
			
			_bleConnectionCallbackHandler.OnFallBack -= OnFallBackInfoUpdated;
			_bleConnectionCallbackHandler.OnFallBack += OnFallBackInfoUpdated;
		}

		/// <summary>
		/// Only hides on a switch to acoustic mode; a later false value does not restore the
		/// button.
		/// </summary>
		private async void OnFallBackInfoUpdated(object sender, bool isAcousticMode)
		{
			if (isAcousticMode)
			{
				TvBoxInfoButtonViewModel.IsVisible = false;
			}
		}
		
		#endregion
		
		private void InitAppInfoMotionSensorSwitch()
		{
			MotionSensorInfoButtonViewModel = CreateAppInfoMotionSensorSwitch();
			// Overrides the WithVisibility(true) set in CreateAppInfoMotionSensorSwitch with the
			// Bluetooth-dependent check.
			MotionSensorInfoButtonViewModel.IsVisible = ShowBluetoothDependentUi();

			var aadManager = AppContainer.Container.Resolve<IAadManager>();
			const TargetPlatform ios = TargetPlatform.iOS;
			
			// On iOS the switch position follows motion-activity authorization, replacing the
			// position taken from the motion sensor service.
			if (ios == Xamarin.Forms.Device.OS && aadManager != null)
			{
				MotionSensorInfoButtonViewModel.IsSwitchOn = aadManager.IsMotionActivityAuthorized;
			}
		}

		private InfoButtonViewModel CreateAppInfoMotionSensorSwitch()
		{
			var title = AppResources.MotionSensorTitle;
			var action = new Action<object>(obj =>
			{
				if (obj == null)
				{
					return;
				}

				var aadManager = AppContainer.Container.Resolve<IAadManager>();

				const TargetPlatform ios = TargetPlatform.iOS;
				// On iOS without motion-activity authorization, a permission alert is shown and
				// the service state and tracking are left unchanged.
				if (ios == Xamarin.Forms.Device.OS && aadManager != null && !aadManager.IsMotionActivityAuthorized)
				{
					_alertMessageService.ShowInfoAlert(AppResources.MotionSensorPermissionTitle,
						AppResources.MotionSensorPermissionInfoText);
					return;
				}

				if ((bool?) obj == true)
				{
					_motionSensorService.Enable();
					TrackMotionSensorStateChange(true);
				}
				else
				{
					_motionSensorService.Disable();
					TrackMotionSensorStateChange(false);
				}
			});

			var command = new FormsCommandFactoryService().Create(action);
			var bluetoothEnabled = !_deviceAccess.IsAcousticMode;
			var showNeedTransmitterAlert = _commandFactory.Create(DisabledButtonAction);
			
			var isInPreFittingMode = _journeyService.IsPrefittingModeActiveAsync().Result;
			
			var isRemoteFittingEnabled = _deviceSelectionService.RemoteFittingEnabled;
			var isEnabled = !isInPreFittingMode && isRemoteFittingEnabled && bluetoothEnabled;

			return new InfoButtonViewModelBuilder()
				.WithTitle(title)
				.WithInfoButtonType(InfoButtonType.Switch)
				.WithCommand(bluetoothEnabled? command: showNeedTransmitterAlert)
				.WithVisibility(true)
				.IsSwitchOn(!_motionSensorService.IsDisabled)
				.IsEnabled(isEnabled)
				.Build();
		}

		private void InitAppInfoNeleSwitch()
		{
			var showNele = true;

			// The switch is hidden unless the platform is Android, a config file exists with
			// NeleAvailable set, and the Bluetooth-dependent UI is shown.
			var conf = _configFileManager.GetConfigFile();

			if (_platformInfoService.ExecutingPlatform != EnumPlatform.Android || conf == null || !conf.NeleAvailable ||
				!ShowBluetoothDependentUi())
			{
				UserGuideNeleSwitchButton = new InfoButtonViewModelBuilder()
					.WithVisibility(false)
					.Build();
				showNele = false;
				return;
			}

			var title = AppResources.UserGuideNeleSwitchTitle;
			var action = new Action<object>(obj =>
			{
				if (obj == null)
				{
					return;
				}

				// Hard cast: a non-bool parameter throws. The value is sent as one byte, true as 1
				// and false as 0.
				var result = (bool) obj;

				//send nele command
				_deviceAccess.SendNeleCommand((byte) (result ? 1 : 0));
			});

			var command = new FormsCommandFactoryService().Create(action);

			//nele state
			var neleState = _localValueStoreService.ReadBoolValue(Constants.LocalValueKey.DeviceNeleState);
			// A missing stored value means the switch starts off, which also makes the cast to
			// bool below safe.
			if (!neleState.HasValue)
			{
				neleState = false;
			}
			var bluetoothEnabled = !_deviceAccess.IsAcousticMode;
			var showNeedTransmitterAlert = _commandFactory.Create(DisabledButtonAction);
			var isInPreFittingMode = _journeyService.IsPrefittingModeActiveAsync().Result;

			var isRemoteFittingEnabled = _deviceSelectionService.RemoteFittingEnabled;
			var isEnabled = !isInPreFittingMode && isRemoteFittingEnabled && bluetoothEnabled;
			
			UserGuideNeleSwitchButton = new InfoButtonViewModelBuilder()
				.WithTitle(title)
				.WithInfoButtonType(InfoButtonType.Switch)
				.WithCommand(bluetoothEnabled? command: showNeedTransmitterAlert)
				.WithVisibility(showNele)
				.IsSwitchOn((bool) neleState)
				.IsEnabled(isEnabled)
				.Build();
		}
		
		private bool ShowBluetoothDependentUi()
		{
			// Both conditions are needed. For example, with Bluetooth enabled but no
			// IDataLoggingService registered in the locator, this returns false and the dependent
			// buttons are hidden.
			var shouldShowBluetoothDependentUi = _deviceService.BluetoothEnabled && _locator.IsRegistered<IDataLoggingService>();
			return shouldShowBluetoothDependentUi;
		}

		#endregion

		#region implementation of INavigateable

		/// <summary>
		/// Empty navigation hooks: all button state is built in the constructor, so returning to
		/// the page does not recompute it.
		/// </summary>
		public void NavigatedTo(BaseNavigationArgs arg)
		{
		}

		public void NavigateFrom(BaseNavigationArgs arg)
		{
		}
		
		#endregion

		/// <summary>
		/// Records one data-settings-changed action carrying the motion sensor state as the string
		/// "true" or "false".
		/// </summary>
		private void TrackMotionSensorStateChange(bool isEnabled)
		{

			var trackDataSettingsChanged = new TrackableActionContextDataBuilder()
				.WithDataSet(TrackableDataSettingsChanged.MotionSensonState, isEnabled ? "true" : "false")
				.Build();

			var trackableAction = new TrackableActionBuilder()
				.WithId(TrackableDataSettingsChanged.DataSettingsChangedId)
				.WithContextData(trackDataSettingsChanged)
				.Build();

			_userTrackingAndFilteringService.Track(trackableAction);
		}

		/// <summary>
		/// Same shape as the motion sensor tracking, but carries the data logging state under its
		/// own key.
		/// </summary>
		private void TrackDataLoggingStateChange(bool isEnabled)
		{

			var trackDataSettingsChanged = new TrackableActionContextDataBuilder()
				.WithDataSet(TrackableDataSettingsChanged.DataLoggingState, isEnabled ? "true" : "false")
				.Build();

			var trackableAction = new TrackableActionBuilder()
				.WithId(TrackableDataSettingsChanged.DataSettingsChangedId)
				.WithContextData(trackDataSettingsChanged)
				.Build();

			_userTrackingAndFilteringService.Track(trackableAction);
		}
	}
}
