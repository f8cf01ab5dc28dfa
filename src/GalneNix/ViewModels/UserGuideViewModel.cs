/*
 * Backs the user guide screen: an About section of info buttons, standalone buttons for developer
 * logs, data logging and the Nele setting, and commands that open cleaning tips or lesson pages.
 * The constructor stores its services and then builds the buttons and commands. Buttons are
 * assembled with InfoButtonViewModelBuilder. Switch buttons wrap a callback that receives the
 * toggled state as a boxed bool and forwards it to the matching service. Navigating buttons build
 * a target view model on each tap and hand it to the navigation service. Arriving on the screen
 * submits a tracking action marked to be tracked once.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;
using Autofac;
using Foundation.Core.BusinessLayer.Configuration;
using Foundation.Core.BusinessLayer.DataStructures;
using Foundation.Core.BusinessLayer.DBManager;
using GalneNix.Builder;
using GalneNix.Enums;
using GalneNix.Models.Navigation;
using GalneNix.Models.UserTacking;
using GalneNix.Resources;
using GalneNix.Services;
using GalneNix.Widgets;
using Telravio.Core.MVVM;
using Telravio.Core.MVVM.Services;
using Telravio.Core.Navigation;
using Telravio.Platform.Services;
using MyHearing.Core;
using Microsoft.AppCenter;
using GalneNix.Models;
using Xamarin.Forms;
using GalneNix.Views;

namespace GalneNix.ViewModels
{
	public class UserGuideViewModel : ViewWithTitleViewModel, INavigateable
	{
		private readonly IAppInfoService _appInfoService;

		private InfoButtonSectionViewModel _userGuideInfoButtonSectionViewModel;

		private readonly ILocalizationService _localizationService;

		private InfoButtonViewModel _userGuideDataLoggingOptOutButton;

		private InfoButtonViewModel _developerLogsInfoButtonViewModel;

		private InfoButtonViewModel _userGuideNeleSwitchButton;

		private Customer _customer;

		private HtmlContentPageViewModel _appInfoHtmlContentPageViewModel;

		private readonly INavigationService<PropertyChangedHandlerBase> _navigationService;

		private readonly ICommandFactoryService _commandFactoryService;

		private readonly IUserTrackingAndFilteringService _userTrackingService;

		private readonly IDataLoggingService _dataLoggingService;

		private readonly ICustomerService _customerService;

		private readonly ICultureService _cultureService;

		private readonly IHearingDeviceService _deviceService;

		private readonly IPlatformInfoService _platformInfoService;

		private readonly IBrandService _brandService;

		private readonly IMotionSensorService _motionSensorService;

		/// <summary>
		/// Taken from App.Locator rather than injected; used to check whether IDataLoggingService
		/// is registered.
		/// </summary>
		private readonly ILocator _locator;

		private readonly IDeviceAccess _deviceAccess;

		private readonly ILocalValueStoreService _localValueStoreService;

		private readonly IConfigFileManager _configFileManager;

		public ICommand CleaningTipsCommand { get; protected set; }

		public ICommand DeveloperLogsCommand { get; protected set; }

		public ICommand NotAvailableCommand { get; protected set; }

		public ICommand FAQBrokenCommand { get; protected set; }

		public ICommand FAQQuietCommand { get; protected set; }

		public ICommand FAQWhistlingCommand { get; protected set; }

		public ICommand FAQBatteryCommand { get; protected set; }

		public ICommand MaintenanceCommand { get; protected set; }

		public ICommand UsageCommand { get; protected set; }

		public InfoTextButton AppVersionButton { get; set; }

		/// <summary>
		/// SetValue receives this exact property name, so bindings must use the same spelling.
		/// </summary>
		public InfoButtonSectionViewModel UserGuideInfoButtonSectionViewMode
		{
			get
			{
				return _userGuideInfoButtonSectionViewModel;
			}
			set
			{
				SetValue(ref _userGuideInfoButtonSectionViewModel, value, "UserGuideInfoButtonSectionViewMode");
			}
		}

		public InfoButtonViewModel UserGuideDataLoggingOptOutButton
		{
			get
			{
				return _userGuideDataLoggingOptOutButton;
			}
			set
			{
				SetValue(ref _userGuideDataLoggingOptOutButton, value, "UserGuideDataLoggingOptOutButton");
			}
		}

		public InfoButtonViewModel DeveloperLogsInfoButtonViewModel
		{
			get
			{
				return _developerLogsInfoButtonViewModel;
			}
			set
			{
				SetValue(ref _developerLogsInfoButtonViewModel, value, "DeveloperLogsInfoButtonViewModel");
			}
		}

		public InfoButtonViewModel UserGuideNeleSwitchButton
		{
			get
			{
				return _userGuideNeleSwitchButton;
			}
			set
			{
				SetValue(ref _userGuideNeleSwitchButton, value, "UserGuideNeleSwitchButton");
			}
		}

		public HtmlContentPageViewModel AppInfoHtmlContentPageViewModel
		{
			get
			{
				return _appInfoHtmlContentPageViewModel;
			}
			set
			{
				SetValue(ref _appInfoHtmlContentPageViewModel, value, "AppInfoHtmlContentPageViewModel");
			}
		}

		public UserGuideViewModel(IAppInfoService appInfoService, ICustomerService customerService, ILocalizationService localizationService, INavigationService<PropertyChangedHandlerBase> navigationService, ICommandFactoryService commandFactoryService, IUserTrackingAndFilteringService userTrackingService, IDataLoggingService dataLoggingService, ICultureService cultureService, IHearingDeviceService deviceService, IPlatformInfoService platformInfoService, IBrandService brandService, IMotionSensorService motionSensorService, IDeviceAccess deviceAccess, ILocalValueStoreService localValueStoreService, IConfigFileManager configFileManager)
		{
			_userTrackingService = userTrackingService;
			_dataLoggingService = dataLoggingService;
			_cultureService = cultureService;
			_deviceService = deviceService;
			_platformInfoService = platformInfoService;
			_brandService = brandService;
			_locator = App.Locator;
			_motionSensorService = motionSensorService;
			_customerService = customerService;
			_commandFactoryService = commandFactoryService;
			_navigationService = navigationService;
			_localizationService = localizationService;
			_appInfoService = appInfoService;
			_deviceAccess = deviceAccess;
			_localValueStoreService = localValueStoreService;
			_configFileManager = configFileManager;
			base.Title = AppResources.CaptionUserGuide;
			// The Init calls must come after every service field is assigned. InitAboutSection,
			// InitAppInfoNeleSwitch and InitAppInfoDataLoggingOptOutButton all call
			// ShowBluetoothDependentUi, which reads _locator and _deviceService.
			InitAboutSection();
			InitDeveloperLogsButton();
			InitCommands();
			InitAppInfoNeleSwitch();
			InitAppInfoDataLoggingOptOutButton();
		}

		private void InitDeveloperLogsButton()
		{
			// Visible only on alpha builds. The button carries only a visibility flag and a
			// command, with no title or image.
			bool visibility = false;
			if (AppData.IsAlphaBuild)
			{
				visibility = true;
			}
			ICommand command = _commandFactoryService.Create((Action)NavigateToDeveloperLogsScreen);
			var infoButtonViewModel = new InfoButtonViewModelBuilder()
				.WithVisibility(visibility)
				.WithCommand(command)
				.Build();
			DeveloperLogsInfoButtonViewModel = infoButtonViewModel;
		}

		private void NavigateToDeveloperLogsScreen()
		{
			// Resolves a RemoteFittingViewModel from the container and navigates to it as the
			// developer logs screen.
			var developerLogsVieModel = AppContainer.Container.Resolve<RemoteFittingViewModel>();
			_navigationService.Navigate(developerLogsVieModel);
		}

		private void InitCommands()
		{
			// Each command ignores its parameter. The FAQ, maintenance and usage commands differ
			// only in the lesson category passed to PushLessonPage.
			CleaningTipsCommand = new Command(delegate(object obj)
			{
				CleaningTipsViewModel viewModel = BaseViewModel.CreateViewModel<CleaningTipsViewModel>();
				_navigationService.Navigate(viewModel);
			});
			FAQBrokenCommand = new Command(delegate(object obj)
			{
				PushLessonPage(LessonCategory.FAQ_BROKEN);
			});
			FAQQuietCommand = new Command(delegate(object obj)
			{
				PushLessonPage(LessonCategory.FAQ_TOO_QUIET);
			});
			FAQWhistlingCommand = new Command(delegate(object obj)
			{
				PushLessonPage(LessonCategory.FAQ_WHISTLING);
			});
			FAQBatteryCommand = new Command(delegate(object obj)
			{
				PushLessonPage(LessonCategory.FAQ_BATTERY);
			});
			MaintenanceCommand = new Command(delegate(object obj)
			{
				PushLessonPage(LessonCategory.MAINTENANCE);
			});
			UsageCommand = new Command(delegate(object obj)
			{
				PushLessonPage(LessonCategory.USAGE);
			});
		}

		private async void InitAppInfoViewModel()
		{
			// Awaits the customer's country code before localizing the HTML file name, so
			// AppInfoHtmlContentPageViewModel is set only after that call completes.
			string countryCode = await _customerService.GetCustomerCountryCodeAsync();
			string appInfoButtonTitle = GetAppInfoTitle();
			string htmlFileName = Constants.AppInfoHtmlFile;
			string htmlLocalizedFileName = _localizationService.LocalizedHtmlResourceUri(htmlFileName, countryCode);
			AppInfoHtmlContentPageViewModel = new HtmlContentPageViewModelBuilder().WithTitle(appInfoButtonTitle).WithHtmlFileName(htmlLocalizedFileName).Build();
		}

		private void InitAboutSection()
		{
			// The section title depends on the app brand: one brand gets CaptionAboutBrivivia, and
			// every other brand gets CaptionAboutmyHearing.
			string title = (object.Equals(_brandService.AppBrand, Brand.SIEMENS) ? AppResources.CaptionAboutBrivivia : AppResources.CaptionAboutmyHearing);
			InfoButtonViewModel appInfoInfoButton = CreateAppInfoInfoButton();
			InfoButtonViewModel imprintInfoButton = CreateImprintInfoButton();
			InfoButtonViewModel appVersionInfoButton = CreateAppVersionInfoButton();
			// Created up front but added last, so it always comes after the optional motion sensor
			// switch.
			InfoButtonViewModel appInfoAnalyticsOptOutButton = CreatAppInfoAnalyticsOptOutButton();
			List<InfoButtonViewModel> infoButtons = new List<InfoButtonViewModel> { appInfoInfoButton, imprintInfoButton, appVersionInfoButton };
			// The motion sensor switch is added only when Bluetooth-dependent UI is shown and the
			// device is not in acoustic mode. Otherwise the section has four buttons instead of
			// five.
			if (ShowBluetoothDependentUi() && !_deviceAccess.IsAcousticMode)
			{
				infoButtons.Add(CreatAppInfoMotionSensorSwitch());
			}
			infoButtons.Add(appInfoAnalyticsOptOutButton);
			UserGuideInfoButtonSectionViewMode = new InfoButtonSectionViewModelBuilder().WithTitle(title).WithInfoButtons(infoButtons).Build();
		}

		private bool ShowBluetoothDependentUi()
		{
			// Both conditions must hold: Bluetooth is enabled on the device service, and
			// IDataLoggingService is registered with the locator. If either is false, the data
			// logging, motion sensor and Nele switches are hidden.
			bool isDataLoggingRegistered = _locator.IsRegistered<IDataLoggingService>();
			return _deviceService.BluetoothEnabled && isDataLoggingRegistered;
		}

		private InfoButtonViewModel CreateAppInfoInfoButton()
		{
			string appInfoButtonTitle = GetAppInfoTitle();
			// The page view model is built on each tap rather than once, so every navigation gets
			// a fresh instance.
			Action action = delegate
			{
				TextContentPageViewModel viewModel = new TextContentPageViewModelBuilder().WithPageTitle(appInfoButtonTitle).WithContentTitle(AppResources.IntendedUseTitle).WithContentText(AppResources.IntendedUseText)
					.Build();
				_navigationService.Navigate(viewModel);
			};
			ICommand command = _commandFactoryService.Create(action);
			return new InfoButtonViewModelBuilder().WithTitle(appInfoButtonTitle).WithImageSource(Constants.AppInfoButtonImageSource).WithCommand(command)
				.WithInfoButtonType(InfoButtonType.Navigating)
				.Build();
		}

		private InfoButtonViewModel CreatAppInfoMotionSensorSwitch()
		{
			string title = AppResources.MotionSensorTitle;
			Action<object> action = delegate(object obj)
			{
				// Null parameters are ignored. A non-null value must be a boxed bool, or the cast
				// throws.
				if (obj != null)
				{
					bool flag = (bool)obj;
					if (flag)
					{
						_motionSensorService.Enable();
					}
					else
					{
						_motionSensorService.Disable();
					}
				}
			};
			// Built with a new FormsCommandFactoryService and its Action<object> overload, so the
			// callback receives the command parameter.
			ICommand command = new FormsCommandFactoryService().Create(action);
			// The switch starts on unless the motion sensor service reports IsDisabled.
			return new InfoButtonViewModelBuilder().WithTitle(title).WithImageSource("ic_data.png").WithInfoButtonType(InfoButtonType.Switch)
				.WithCommand(command)
				.IsSwitchOn(!_motionSensorService.IsDisabled)
				.Build();
		}

		private InfoButtonViewModel CreatAppInfoAnalyticsOptOutButton()
		{
			string title = AppResources.UserGuideAnalyticsTitle;
			// Same toggle pattern as the motion sensor switch: true calls Enable and false calls
			// Disable on the user tracking service.
			Action<object> action = delegate(object obj)
			{
				if (obj != null)
				{
					bool flag = (bool)obj;
					if (flag)
					{
						_userTrackingService.Enable();
					}
					else
					{
						_userTrackingService.Disable();
					}
				}
			};
			ICommand command = new FormsCommandFactoryService().Create(action);
			return new InfoButtonViewModelBuilder().WithTitle(title).WithImageSource(Constants.OptOutAnalyticsImageSource).WithInfoButtonType(InfoButtonType.Switch)
				.WithCommand(command)
				.IsSwitchOn(!_userTrackingService.IsDisabled)
				.Build();
		}

		private void InitAppInfoDataLoggingOptOutButton()
		{
			bool show = ShowBluetoothDependentUi();
			// When the button is hidden, an invisible placeholder is still assigned, so
			// UserGuideDataLoggingOptOutButton is never left null by this method.
			if (!show)
			{
				var emptyOptOutButton = new InfoButtonViewModelBuilder().WithVisibility(false).Build();
				UserGuideDataLoggingOptOutButton = emptyOptOutButton;
				return;
			}
			IDataLoggingService dataLoggingService = _locator.Resolve<IDataLoggingService>();
			string title = AppResources.UserGuideDataLoggingTitle;
			Action<object> action = delegate(object obj)
			{
				if (obj != null)
				{
					bool flag = (bool)obj;
					if (flag)
					{
						// Toggles the injected _dataLoggingService, not the instance resolved from
						// the locator above.
						_dataLoggingService.Enable();
					}
					else
					{
						_dataLoggingService.Disable();
					}
				}
			};
			ICommand command = new FormsCommandFactoryService().Create(action);
			// show is always true at this point, so the button is visible. The switch starts on
			// unless the data logging service reports IsDisabled.
			InfoButtonViewModel infoButtonViewModel = new InfoButtonViewModelBuilder().WithTitle(title).WithImageSource("ic_data.png").WithCommand(command)
				.WithInfoButtonType(InfoButtonType.Switch)
				.IsSwitchOn(!_dataLoggingService.IsDisabled)
				.WithVisibility(show)
				.Build();
			UserGuideDataLoggingOptOutButton = infoButtonViewModel;
		}

		private string GetAppInfoTitle()
		{
			return AppResources.UserGuideAppInfoTitle;
		}

		private InfoButtonViewModel CreateImprintInfoButton()
		{
			string imprintTitle = AppResources.UserGuideImprintTitle;
			ICommand navigateToImprintCommand = CreateNavigateToImprintCommand();
			return new InfoButtonViewModelBuilder().WithTitle(imprintTitle).WithImageSource(Constants.ImprintInfoButtonImageSource).WithCommand(navigateToImprintCommand)
				.WithInfoButtonType(InfoButtonType.Navigating)
				.Build();
		}

		private ICommand CreateNavigateToImprintCommand()
		{
			Action action = delegate
			{
				// Builds the imprint page from this screen's own services, fresh on each tap.
				ImprintSectionPageViewModel viewModel = new ImprintSectionPageViewModelBuilder().WithCustomerService(_customerService).WithLocalizationService(_localizationService).WithNavigationService(_navigationService)
					.WithCommandFactoryService(_commandFactoryService)
					.WithBrandService(_brandService)
					.Build();
				_navigationService.Navigate(viewModel);
			};
			return _commandFactoryService.Create(action);
		}

		private InfoButtonViewModel CreateAppVersionInfoButton()
		{
			string title = AppResources.UserGuideAppVersiontitle;
			// The right-hand label shows AppInfo's ToString() text as the version.
			AppInfo appInfo = _appInfoService.Info;
			string appVersion = appInfo.ToString();
			return new InfoButtonViewModelBuilder().WithTitle(title).WithImageSource(Constants.AppVersionInfoButtonImageSource).WithInfoButtonType(InfoButtonType.RightText)
				.WithRightLabelText(appVersion)
				.Build();
		}

		private void PushLessonPage(LessonCategory lessonCategory)
		{
			GenericContentViewModel pageVM = BaseViewModel.CreateViewModel<GenericContentViewModel>();
			// Video tracking is deactivated for every lesson page opened from here.
			var navigationArgs = new GenericContentNavigationArgsBuilder()
				.WithLessonCategory(lessonCategory)
				.WithDeactivateVideoTracking(true)
				.Build();
			_navigationService.Navigate(pageVM, navigationArgs);
		}

		/// <summary>
		/// Called by navigation on arrival. Each visit submits the entered-user-guide action, and
		/// OnceForAction leaves deduplication to the tracking service.
		/// </summary>
		public void NavigatedTo(BaseNavigationArgs arg)
		{
			TrackUserEnteredUserGuide();
		}

		private void TrackUserEnteredUserGuide()
		{
			TrackableAction trackableAction = new TrackableActionBuilder().WithId(TrackableEnteredUserGuide.EnteredUserGuideId).WithTrackOnce(TrackOnceType.OnceForAction)
				.Build();
			_userTrackingService.Track(trackableAction);
		}

		/// <summary>
		/// Nothing to do when leaving the screen.
		/// </summary>
		public void NavigateFrom(BaseNavigationArgs arg)
		{
		}

		private void InitAppInfoNeleSwitch()
		{
			// Starts true and is cleared only on the hidden branch.
			bool visibility = true;
			ConfigFile configFile = _configFileManager.GetConfigFile();
			// Any one condition hides the switch: not Android, acoustic mode, no config file, Nele
			// unavailable in the config, or Bluetooth-dependent UI not shown. Short-circuiting
			// means NeleAvailable is read only when configFile is non-null.
			if (_platformInfoService.ExecutingPlatform != EnumPlatform.Android || _deviceAccess.IsAcousticMode || (object)configFile == null || !configFile.NeleAvailable || !ShowBluetoothDependentUi())
			{
				var infoButtonViewModel = new InfoButtonViewModelBuilder()
					.WithVisibility(false)
					.Build();
				UserGuideNeleSwitchButton = infoButtonViewModel;
				visibility = false;
			}
			else
			{
				string title = AppResources.UserGuideNeleSwitchTitle;
				Action<object> action = delegate(object obj)
				{
					if (obj != null)
					{
						bool isNeleOn = (bool)obj;
						// Sends 1 for on and 0 for off as a single byte to the device.
						_deviceAccess.SendNeleCommand((byte)(isNeleOn ? 1u : 0u));
					}
				};
				ICommand command = new FormsCommandFactoryService().Create(action);
				// Restores the last stored state; a missing value defaults the switch to off.
				bool? neleState = _localValueStoreService.ReadBoolValue(Constants.LocalValueKey.DeviceNeleState);
				if (!neleState.HasValue)
				{
					neleState = false;
				}
				// visibility is still true on this branch, so the switch is shown.
				InfoButtonViewModel infoButtonViewModel2 = new InfoButtonViewModelBuilder().WithTitle(title).WithInfoButtonType(InfoButtonType.Switch)
					.WithCommand(command)
					.WithVisibility(visibility)
					.IsSwitchOn(neleState.Value)
					.Build();
				UserGuideNeleSwitchButton = infoButtonViewModel2;
			}
		}
	}
}
