/*
 * Drives a pairing screen through the OnGoing, Failed and Succeeded states. Every assignment to
 * CurrentPairingProcessState runs UpdateUI, which sets the captions, image and button that the
 * view binds to. Pair first sets OnGoing. Off Android it then awaits a pairing manager resolved
 * from the Autofac container, reports Connected or Disconnected to the connection callback and
 * stores the outcome. Firmware validation failure is raised as an event instead. NextCommand reads
 * the stored state, so its action depends on how the last Pair attempt ended. Owners subscribe to
 * the events before calling Pair.
 */
using System;
using Telravio.Core.MVVM;
using Telravio.Core.MVVM.Services;
using BluetoothLE.Core.BusinessLayer.Communication;
using GalneNix.Services;
using Telravio.Core.Navigation;
using System.Windows.Input;
using BluetoothLE.Core.BusinessLayer.PairingManager;
using Foundation.Core.BusinessLayer.Configuration;
using Autofac;
using GalneNix.Models.UserTacking;
using GalneNix.Builder;
using GalneNix.Resources;

namespace GalneNix.ViewModels
{
    public class BLEPairingProcessViewModel : BaseViewModel
    {
		/// <summary>
		/// File names of the images that UpdateUI assigns to ImageSource, one for each of the three
		/// states.
		/// </summary>
		private const string _pairingOnGoingImageSource = "Pairing_InProgress.png";
		private const string _pairingFailedImageSource = "Pairing_Failed.png";
		private const string _pairingSuccededImageSource = "Pairing_Success.png";
		private readonly ICommandFactoryService _commandFactoryService;
		private readonly IUserTrackingAndFilteringService _userTrackingService;
		private readonly ICustomerService _customerService;
		/// <summary>
		/// This class writes the field only through CurrentPairingProcessState, so every state
		/// change also refreshes the bound UI.
		/// </summary>
		private BLEPairingProcessState _currentPairingProcessState;
		/// <summary>
		/// Gets Connected after a successful non-Android pairing and Disconnected after other
		/// failures; it gets no call when firmware validation fails.
		/// </summary>
		private IBleConnectionCallback _connectionCallback;
		private INavigationService<PropertyChangedHandlerBase> _navigationService;
		private string _caption1;
		private string _caption2;
		private string _imageSource;
		private string _nextButtonText;
		private string _leftButtonTitle;
		/// <summary>
		/// The left button title and command are not set here; the opener sets them, for example
		/// BluetoothInstructionsViewModel sets them to a skip action on Android.
		/// </summary>
		private ICommand _leftButtonCommand;
		/// <summary>
		/// Starts true, so the button shows before any state is set; OnGoing hides it.
		/// </summary>
		private bool _isButtonVisible = true;

		public event EventHandler OnFinish;
		public event EventHandler OnRetry;
		/// <summary>
		/// Raised instead of entering Failed, so the screen stays in OnGoing with the button hidden
		/// until a handler navigates away.
		/// </summary>
		public event EventHandler OnFirmwareValidationFailed;

		public string LeftButtonTitle
		{
			get { return _leftButtonTitle; }
			set { SetValue(ref _leftButtonTitle, value); }
		}

		public ICommand LeftButtonCommand
		{
			get { return _leftButtonCommand; }
			set { SetValue(ref _leftButtonCommand, value); }
		}

		public string Caption1
		{
			get { return _caption1; }
			set { SetValue(ref _caption1, value); }
		}

		public string Caption2
		{
			get { return _caption2; }
			set { SetValue(ref _caption2, value); }
		}

		public string ImageSource
		{
			get { return _imageSource; }
			set { SetValue(ref _imageSource, value); }
		}

		public bool IsButtonVisible
		{
			get { return _isButtonVisible; }
			set { SetValue(ref _isButtonVisible, value); }
		}

		public string NextButtonText
		{
			get { return _nextButtonText; }
			set { SetValue(ref _nextButtonText, value); }
		}

		public ICommand NextCommand { get; private set; }

		public BLEPairingProcessState CurrentPairingProcessState
		{
			get { return _currentPairingProcessState; }
			set
			{
				// UpdateUI runs after the field is stored because it reads the property back, and
				// it runs on every assignment, so setting the same state again reapplies the same
				// texts.
				SetValue(ref _currentPairingProcessState, value);
				UpdateUI();
			}
		}

		public BLEPairingProcessViewModel(
			INavigationService<PropertyChangedHandlerBase> navigationService,
			ICommandFactoryService commandFactoryService,
			IBleConnectionCallback connectionCallback,
			IUserTrackingAndFilteringService userTrackingService,
            ICustomerService customerService)
		{
			_commandFactoryService = commandFactoryService;

			_navigationService = navigationService;
			_connectionCallback = connectionCallback;
			_userTrackingService = userTrackingService;
            _customerService = customerService;

			// In OnGoing the command does nothing; UpdateUI also hides the button then.
			NextCommand = _commandFactoryService.Create(() =>
			{
				if (CurrentPairingProcessState == BLEPairingProcessState.Succeeded)
				{
					// BackModal is not awaited, so OnFinish handlers can run before the modal has
					// finished closing.
					_navigationService.BackModal();
					if (OnFinish != null)
					{
						OnFinish(this, EventArgs.Empty);
					}
				}
				else if (CurrentPairingProcessState == BLEPairingProcessState.Failed)
				{
					// Off Android a retry pairs again in place with id 0. On Android, OnRetry
					// handlers (the discovered-devices page) decide what a retry means.
					if (Foundation.Core.BusinessLayer.Configuration.AppData.ApplicationPlatform != Foundation.Core.BusinessLayer.Configuration.EnumPlatform.Android)
					{
						// Pair sets OnGoing again, which hides the button until the new attempt
						// ends.
						Pair(0);
					}
					else
					{
						if (OnRetry != null)
						{
							OnRetry(this, EventArgs.Empty);
						}
					}
				}
			});
		}

		/// <summary>
		/// The method is async void, so callers cannot await it or catch its exceptions. The
		/// selectedId argument is not read here. On Android it only shows the ongoing state: the
		/// discovered-devices page pairs through the Android pairing manager and sets the result.
		/// </summary>
		public async void Pair(int selectedId)
		{
			// Set before the platform check, so Android also shows the ongoing screen while
			// another page does the pairing.
			CurrentPairingProcessState = BLEPairingProcessState.OnGoing;

			if (Foundation.Core.BusinessLayer.Configuration.AppData.ApplicationPlatform != Foundation.Core.BusinessLayer.Configuration.EnumPlatform.Android)
			{
				EnumBlePairingStatus result = await this.ResolvePairingManager().Pair();

				if (result == EnumBlePairingStatus.Succeeded)
				{
					// The callback hears Connected before the success screen appears.
					_connectionCallback.ConnectionChanged(EnumBleConnectionState.Connected);
					CurrentPairingProcessState = BLEPairingProcessState.Succeeded;

					// Not awaited: the customer lookup and tracking run on their own and do not
					// delay the success screen.
					this.TrackSuccessfulPairing();
				}
				else if (result == EnumBlePairingStatus.ValidationOfFirmwareVersionFailed)
				{
					HandleFirmwareValidationFail();
				}
				else
				{
					// Any status other than Succeeded or ValidationOfFirmwareVersionFailed counts
					// as a failure here.
					_connectionCallback.ConnectionChanged(EnumBleConnectionState.Disconnected);
					CurrentPairingProcessState = BLEPairingProcessState.Failed;
				}
			}
		}

		private void HandleFirmwareValidationFail()
		{
			if (OnFirmwareValidationFailed != null)
			{
				OnFirmwareValidationFailed(this, EventArgs.Empty);
			}
		}

		private async void TrackSuccessfulPairing()
		{
			var customer = await _customerService.GetCustomerAsync();

			// Without a customer, no tracking event is sent.
			if (customer == null)
			{
				return;
			}

			// An Id of 42 becomes "42"; a null Id becomes an empty string, and the event is still
			// tracked.
			var customerId = customer.Id.HasValue ? customer.Id.Value.ToString() : string.Empty;

            // The context data marks the pairing mode as manual and carries the customer id.
            var contextData = new TrackableActionContextDataBuilder()
				.WithDataSet(TrackableDevicePairing.DevicePairedModeDataSetId, TrackableDevicePairing.DevicePairedModeManualId)
				.WithDataSet(TrackablePrefittingEnded.CustomerIdDataSetId, customerId)
.Build();

			var trackableAction = new TrackableActionBuilder()
				.WithId(TrackableDevicePairing.DevicePairedId)
				.WithContextData(contextData)
				.Build();

			_userTrackingService.Track(trackableAction);
		}

        private IBlePairingManager ResolvePairingManager()
        {
            // A new child lifetime scope is begun for each resolve and ended when the method
            // returns.
            using (var scope = AutofacContainer.IoCContainer.BeginLifetimeScope())
            {
                var pairingManager = scope.Resolve<IBlePairingManager>();
                return pairingManager;
            }
        }

        private void UpdateUI()
		{
			// Any other state leaves every property as it was; NextButtonText is not changed for
			// OnGoing because the button is hidden then.
			if (CurrentPairingProcessState == BLEPairingProcessState.OnGoing)
			{
				Caption1 = AppResources.BluetoothConnectionInstructionPairingOnGoing1;
				Caption2 = AppResources.BluetoothConnectionInstructionPairingOnGoing2;
				ImageSource = _pairingOnGoingImageSource;
				IsButtonVisible = false;
			}
			else if (CurrentPairingProcessState == BLEPairingProcessState.Failed)
			{
				Caption1 = AppResources.BluetoothConnectionInstructionPairingFailed1;
				Caption2 = AppResources.BluetoothConnectionInstructionPairingFailed2;
				ImageSource = _pairingFailedImageSource;
				IsButtonVisible = true;
				NextButtonText = AppResources.BluetoothConnectionButtonTextPairingFailed;
			}
			else if (CurrentPairingProcessState == BLEPairingProcessState.Succeeded)
			{
				Caption1 = AppResources.BluetoothConnectionInstructionPairingSucceded1;
				Caption2 = AppResources.BluetoothConnectionInstructionPairingSucceded2;
				ImageSource = _pairingSuccededImageSource;
				IsButtonVisible = true;
				NextButtonText = AppResources.BluetoothConnectionButtonTextPairingSucceded;
			}
		}

		public void NavigatedTo(BaseNavigationArgs arg)
		{
		}

		public void NavigateFrom(BaseNavigationArgs arg)
		{
		}
	}
}
