/*
 * Backs the screen shown after a FirmwareUpdated pairing result: it unpairs as soon as it is
 * built, then drives a two-step bottom button. The first tap opens the system Bluetooth settings,
 * relabels the button and sets _userNavigatedToSettings. Later taps retry pairing, on Android by
 * replacing this modal with a new DiscoveredHiViewModel and on iOS by pairing in place while the
 * activity indicator runs. ConfigureViewModel must be called before any tap, since the tap
 * handlers use both the button and the indicator.
 */
using Autofac;
using Telravio.Core.MVVM;
using Telravio.Core.Navigation;
using BluetoothLE.Core.BusinessLayer.Communication;
using BluetoothLE.Core.BusinessLayer.PairingManager;
using BluetoothLE.Core.BusinessLayer.Manager;
using Foundation.Core.BusinessLayer.Configuration;
using GalneNix.Resources;
using GalneNix.Services;
using Xamarin.Forms;
using Foundation.Core.BusinessLayer.DBManager;
using Telravio.Core.Builder;
using System.Windows.Input;

namespace GalneNix.ViewModels
{
	public class FirmwareUpdatedPageViewModel : BaseViewModel
	{
		private readonly IBlePairingManager _blePairingManager;
		private readonly FlightModeManager _flightModeManager;
		private readonly IFoundationConfigurationManager _foundationConfigurationManager;
		private readonly INavigationService<PropertyChangedHandlerBase> _navigationService;
		private readonly IOSSettingsService _settingsService;
		private bool _userNavigatedToSettings;

		private ActivityIndicator ActivityIndicator { get; set; }

		private Button BottomButton { get; set; }

		public ICommand BottomButtonCommand { get; protected set; }

		public FirmwareUpdatedPageViewModel(INavigationService<PropertyChangedHandlerBase> navigationService,
											IOSSettingsService settingsService,
											IBlePairingManager blePairingManager,
											IFoundationConfigurationManager foundationConfigurationManager,
											FlightModeManager flightModeManager)
		{
			_navigationService = navigationService;
			_settingsService = settingsService;
			_blePairingManager = blePairingManager;
			_foundationConfigurationManager = foundationConfigurationManager;
			_flightModeManager = flightModeManager;

			BottomButtonCommand = new Command(BottomButtonTapped);

			// Unpair is called from the constructor, so resolving this view model is enough to
			// start unpairing.
			_blePairingManager.Unpair();
		}

        public void ConfigureViewModel(Button bottomButton, ActivityIndicator activityIndicator)
        {
            BottomButton = bottomButton;
            ActivityIndicator = activityIndicator;
        }

		private void BottomButtonTapped()
		{
			// On any platform other than Android or iOS, a tap after the settings step does
			// nothing.
			if (_userNavigatedToSettings)
			{
				if (AppData.ApplicationPlatform == EnumPlatform.Android)
				{
					ScanHIForAndroid();
				}
				else if (AppData.ApplicationPlatform == EnumPlatform.iOS)
				{
					PairHIForiOS();
				}
			}
			else
			{
				_settingsService.OpenBluetoothSettings();
				UpdateUserNavigationToSettings();
			}
		}

		private void UpdateUserNavigationToSettings()
		{
			BottomButton.Text = AppResources.BluetoothConnectionButtonTextPairingFailed;
			_userNavigatedToSettings = true;
		}

		private async void PairHIForiOS()
		{
			ShouldRunActivityIndicator(true);
			EnumBlePairingStatus pairingStatus;
			// When the RF state is off, deactivating flight mode supplies the pairing status;
			// otherwise a direct pair does.
			if (!_foundationConfigurationManager.ActualHiRfState)
			{
				pairingStatus = await this._flightModeManager.DeactivateFlightMode();
			}
			else
			{
				pairingStatus = await _blePairingManager.Pair();
			}

			ShouldRunActivityIndicator(false);

			// Only a Paired result closes the screen; any other status leaves it open for another
			// tap.
			if (pairingStatus == EnumBlePairingStatus.Paired)
			{
				await _navigationService.BackModal();
			}
		}

		private void ScanHIForAndroid()
		{
			// Closes this page first, then opens the discovery screen with a cleared navigation
			// stack; that screen's finish and skip only close its own modal.
			this._navigationService.BackModal();
			var discoveredHiViewModel = BaseViewModel.CreateViewModel<DiscoveredHiViewModel>();
			discoveredHiViewModel.OnFinish += (sender, e) =>
			{
				this._navigationService.BackModal();
			};
			discoveredHiViewModel.OnPairingSkip += (sender, e) =>
			{
				this._navigationService.BackModal();
			};
			var navigationArg = new BaseNavigationArgsBuilder()
				.WithNavigationMode(NavigationMode.ClearStack)
				.WithNavigationFeature(NavigationFeature.GalneNix)
				.BuildBase();
			this._navigationService.NavigateModal(discoveredHiViewModel, navigationArg);
		}

		private void ShouldRunActivityIndicator(bool shouldRun)
		{
			this.ActivityIndicator.IsRunning = shouldRun;
			this.ActivityIndicator.IsVisible = shouldRun;
		}
	}
}
