/*
 * Builds the four buttons on the "more" tab in the constructor with InfoButtonViewModelBuilder,
 * each wired to a command from the command factory. Settings, statistics, user guide and legal
 * each get a command that creates a page view model and passes it to the navigation service. The
 * statistics and user guide buttons are gated. Their Bluetooth, remote-fitting and prefitting
 * state is read once at construction, which chooses between an enabled navigating command and a
 * disabled button carrying an alert command. The services must be assigned before the Init calls
 * run, because every Init method uses them.
 */
using System.Windows.Input;
using Telravio.Core.MVVM;
using Telravio.Core.MVVM.Services;
using Telravio.Core.Navigation;
using GalneNix.Builder;
using GalneNix.Enums;
using GalneNix.Resources;
using GalneNix.Services;
using GalneNix.Views;

namespace GalneNix.ViewModels
{
		public class MoreInfoPageViewModel : BaseBadgeViewModel, INavigateable
		{
				private INavigationService<PropertyChangedHandlerBase> _navigationService;
				private ICommandFactoryService _commandFactoryService;
				/// <summary>
				/// Supplies the BluetoothEnabled and RemoteFittingEnabled flags that decide the
				/// statistics and user guide button states.
				/// </summary>
				private IHearingDeviceService _deviceSelectionService;

				private readonly IAlertMessageService _alertMessageService;
				private readonly IJourneyService _journeyService;

				public ICommand UserGuideCommand { get; private set; }

				private InfoButtonViewModel _settingsInfoButtonViewModel;
				public InfoButtonViewModel SettingsInfoButtonViewModel
				{
						get { return _settingsInfoButtonViewModel; }
						set { SetValue(ref _settingsInfoButtonViewModel, value); }
				}
				
				private InfoButtonViewModel _myStatisticsInfoButtonViewModel;
				public InfoButtonViewModel MyStatisticsInfoButtonViewModel
				{
						get { return _myStatisticsInfoButtonViewModel; }
						set { SetValue(ref _myStatisticsInfoButtonViewModel, value); }
				}

				private InfoButtonViewModel _userGuideInfoButtonViewModel;
				public InfoButtonViewModel UserGuideInfoButtonViewModel
				{
						get { return _userGuideInfoButtonViewModel; }
						set { SetValue(ref _userGuideInfoButtonViewModel, value); }
				}
				
				private InfoButtonViewModel _legalInfoButtonViewModel;
				public InfoButtonViewModel LegalInfoButtonViewModel
				{
						get	{ return _legalInfoButtonViewModel;	}
						set	{ SetValue(ref _legalInfoButtonViewModel, value); }
				}
				
				public MoreInfoPageViewModel(INavigationService<PropertyChangedHandlerBase> navigationService, 
						ICommandFactoryService commandFactoryService, IHearingDeviceService deviceSelectionService, 
						IAlertMessageService alertMessageService, IJourneyService journeyService)
				{
						_navigationService = navigationService;
						_commandFactoryService = commandFactoryService;
						_deviceSelectionService = deviceSelectionService;

						_alertMessageService = alertMessageService;
						_journeyService = journeyService;
						
						Title = AppResources.MoreSectionName;

						// Each Init method reads the services assigned above, so these calls must
						// stay after the assignments; the four buttons do not depend on one
						// another.
						InitSettingsInfoButtonViewModel();
						InitUserGuideInfoButtonViewModel();
						InitMyStatisticsInfoButtonViewModel();
						InitLegalInfoButtonViewModel();
				}

				private void InitLegalInfoButtonViewModel()
				{
						var title = AppResources.LegalInfoMoreTab;
						// The lambda resolves a fresh LegalInfoPageViewModel from App.Locator each
						// time it runs, not once here.
						var command = _commandFactoryService.Create(() =>
						{
								var viewModel = App.Locator.CreateInstance<LegalInfoPageViewModel>();
								_navigationService.Navigate(viewModel);

								return;
						});

						// Unlike the settings button, this one is built without an image source.
						LegalInfoButtonViewModel = new InfoButtonViewModelBuilder(
								).WithTitle(title
								).WithCommand(command
								).WithVisibility(true
								).WithInfoButtonType(InfoButtonType.Navigating)
								.Build();
				}
				
				private void InitSettingsInfoButtonViewModel()
				{
						// The title reuses the Bluetooth-settings resource string, not a dedicated
						// settings title.
						var title = AppResources.SystemWarningBluetoothSettings;
						var command = _commandFactoryService.Create(() =>
						{
								var viewModel = CreateViewModel<SettingsPageViewModel>();
								_navigationService.Navigate(viewModel);

								return;
						});

						SettingsInfoButtonViewModel = new InfoButtonViewModelBuilder(
								).WithTitle(title
								).WithImageSource(Constants.AdvancedViewInfoButtonImageSource
								).WithCommand(command
								).WithVisibility(true
								).WithInfoButtonType(InfoButtonType.Navigating)
								.Build();
				}

				private void InitMyStatisticsInfoButtonViewModel()
				{
						
						string title = AppResources.UserGuideMyStatisticsTitle;

						var command = _commandFactoryService.Create(() =>
						{
								var viewModel = CreateViewModel<HearingStatisticsViewModel>();
								_navigationService.Navigate(viewModel);

								return;
						});

						// This fallback command shows an info alert about Bluetooth instead of
						// navigating.
						var bleNotEnabledCommand = _commandFactoryService.Create(()=>
						{
								string header = AppResources.AppInfoBluetoothMoreTitle;
								string body = AppResources.AppinfoMoreBluetoothCaption;
								string buttonText = AppResources.PreFittingEndButton;
								_alertMessageService.ShowCustomInfoAlertWithImage(header, body, buttonText);

								return;
						});

						var builder = new InfoButtonViewModelBuilder();
						
						// The builder sets no command, and the branch below overwrites both
						// IsEnabled and Command, so IsEnabled(true) here holds only until then.
						MyStatisticsInfoButtonViewModel = builder.WithTitle(title)
								.WithVisibility(true).IsEnabled(true).Build();
									
						// BluetoothEnabled is read once here and nothing in this class subscribes
						// to it, so the chosen state and command stay fixed for this instance.
						if(_deviceSelectionService.BluetoothEnabled)
						{
								MyStatisticsInfoButtonViewModel.IsEnabled = true;
								MyStatisticsInfoButtonViewModel.Command = command;
						} else {
								MyStatisticsInfoButtonViewModel.IsEnabled = false;
								MyStatisticsInfoButtonViewModel.Command = bleNotEnabledCommand;
						}
				}

				private void InitUserGuideInfoButtonViewModel()
				{
						var command = _commandFactoryService.Create(() =>
						{
								var viewModel = CreateViewModel<UserGuideViewModel>();
								_navigationService.Navigate(viewModel);

								return;
						});

						var prefittingHasNotStartedCommand = _commandFactoryService.Create(()=>
						{
								string header = AppResources.AppInfoUserGuideMoreTitle;
								string body = AppResources.AppInfoUserGuideMoreCaption;
								string buttonText = AppResources.PreFittingEndButton;
								_alertMessageService.ShowCustomInfoAlertWithImage(header, body, buttonText);

								return;
						});

						var builder = new InfoButtonViewModelBuilder();

						// This button gets no title from the builder, only visibility and enabled
						// state.
						UserGuideInfoButtonViewModel = builder.WithVisibility(true).IsEnabled(true).Build();

						// Result waits synchronously for the async check so the constructor can
						// branch on it; the value is whether prefitting mode is active.
						var dataCollectionCompleted = _journeyService.IsPrefittingModeActiveAsync().Result;
            var remoteFittingEnabled = _deviceSelectionService.RemoteFittingEnabled;

						// The non-short-circuit & evaluates both flags. For example, prefitting
						// inactive with remote fitting on gives an enabled button that navigates;
						// prefitting active, or remote fitting off, gives a disabled button with
						// the alert command.
						if(!dataCollectionCompleted & remoteFittingEnabled)
						{
								UserGuideInfoButtonViewModel.IsEnabled = true;
								UserGuideInfoButtonViewModel.Command = command;
						} else {
								UserGuideInfoButtonViewModel.IsEnabled = false;
								UserGuideInfoButtonViewModel.Command = prefittingHasNotStartedCommand;
						}

						
				}
				

				/// <summary>
				/// The navigation hooks are empty, so button states set at construction are not
				/// re-evaluated when the page is shown again.
				/// </summary>
				public void NavigatedTo(BaseNavigationArgs arg)
				{ }

				public void NavigateFrom(BaseNavigationArgs arg)
				{ }
		}
}
