/*
 * Drives the device discovery and pairing screen: Scan fetches discovered devices from the pairing
 * manager and turns them into DiscoveredDeviceViewModel rows, and Pair opens a BLE pairing-process
 * modal and runs a pairing attempt. Each pairing result goes through UpdateBlePairingProcessUI,
 * which reports the connection state through IBleConnectionCallback, updates the modal's state,
 * and either tracks a successful pairing or switches to the firmware-updated screen. The modal's
 * retry event unpairs and tries again until _retryCount reaches three, then falls back to the
 * pairing process screen that AcousticPairCommand also opens. Listeners learn the outcome only
 * through OnFinish and OnPairingSkip, and the modal is closed only when such a listener exists.
 */
using Autofac;
using Telravio.Core.MVVM;
using Telravio.Core.MVVM.Services;
using GalneNix.Models.UserTacking;
using Telravio.Core.Navigation;
using BluetoothLE.Core.BusinessLayer.Communication;
using BluetoothLE.Core.BusinessLayer.PairingManager;
using Foundation.Core.BusinessLayer.Configuration;
using GalneNix.Resources;
using GalneNix.Services;
using GalneNix.Models;
using BluetoothLE.Core.BusinessLayer.Utilities;
using GalneNix.Builder;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;

namespace GalneNix.ViewModels
{
    public class DiscoveredHiViewModel : ViewWithTitleViewModel, INavigateable
    {
        #region Event
        
        public event EventHandler OnFinish;

        public event EventHandler OnPairingSkip;
        #endregion

        #region Fields
       
        private ObservableCollection<DiscoveredDeviceViewModel> discoveredHiList;
        /// <summary>
        /// Counts pairing attempts made through StartBlePairing, the first included; it is reset
        /// only when the retry handler reaches three, so otherwise it carries over between calls to
        /// Pair.
        /// </summary>
        private int _retryCount = 0;

        private DiscoveredDeviceViewModel _selectedItem;
        private bool isScanningOnGoing;
        private bool isPairingOnGoing;
        private bool isHiNotFound;

        private readonly ICommandFactoryService _commandFactoryService;
        private INavigationService<PropertyChangedHandlerBase> _navigationService;
        private BLEPairingProcessViewModel _blePairingProcessViewModel;
        private IAlertMessageService _alertMessageService;
        private IBleAdapter _bleAdapter;
        private IBleConnectionCallback _connectionCallback;
    
        private readonly IUserTrackingAndFilteringService _userTrackingService;
        private readonly ICustomerService _customerService;
       
        #endregion

        #region Properties

        public ObservableCollection<DiscoveredDeviceViewModel> DiscoveredHiList
        {
            get
            {
                return discoveredHiList;
            }
            set
            {
                discoveredHiList = value;
                NotifyPropertyChange("DiscoveredHiList");
            }
        }

        public DiscoveredDeviceViewModel SelectedItem
        {
            get { return _selectedItem; }
            set
            {
                // Clears the old entry's flag before marking the new one, so at most one row is
                // selected at a time; assigning null clears the selection.
                if (_selectedItem != null)
                {
                    _selectedItem.IsSelected = false;
                }

                _selectedItem = value;

                if (_selectedItem != null)
                {
                    _selectedItem.IsSelected = true;
                }
                
                NotifyPropertyChange("IsSelected");
            }
        }

        public bool IsScanningOnGoing
        {
            get { return isScanningOnGoing; }
            set
            {
                isScanningOnGoing = value;
                NotifyPropertyChange("IsScanningOnGoing");
            }
        }

        public bool IsPairingOnGoing
        {
            get { return isPairingOnGoing; }
            set
            {
                isPairingOnGoing = value;
                NotifyPropertyChange("IsPairingOnGoing");
            }
        }

        /// <summary>
        /// Because the setter ANDs with isScanningOnGoing, the order of writes matters:
        /// IsScanningOnGoing must be set to false before the final write, as Scan does.
        /// </summary>
        public bool IsHiNotFound
        {
            get
            {
                return isHiNotFound;
            }
            set
            {
                // Hi not found message should not be displayed, if scanning is on going!
                isHiNotFound = value && !isScanningOnGoing;
                NotifyPropertyChange("IsHiNotFound");
            }
        }

        public ICommand ScanCommand { get; set; }
        public ICommand PairCommand { get; set; }
        public ICommand AcousticPairCommand { get; set; }
        #endregion

        #region Constructor

        public DiscoveredHiViewModel(ICommandFactoryService commandFactoryService, INavigationService<PropertyChangedHandlerBase> navigationService, IAlertMessageService alertMessageService, IBleAdapter bleAdapter, IUserTrackingAndFilteringService userTrackingService, ICustomerService customerService)
        {          
            _commandFactoryService = commandFactoryService;
            _navigationService = navigationService;
            _alertMessageService = alertMessageService;
            _bleAdapter = bleAdapter;
            _userTrackingService = userTrackingService;
            _customerService = customerService;
            // Scan and Pair receive the command parameter as object; AcousticPair takes none.
            ScanCommand = _commandFactoryService.Create<Object>(Scan);
            PairCommand = _commandFactoryService.Create<Object>(Pair);
            AcousticPairCommand = _commandFactoryService.Create(AcousticPair);
        }

        #endregion

        /// <summary>
        /// Opens the pairing process screen directly, without scanning or BLE pairing; it is the
        /// same screen the retry handler in Pair falls back to.
        /// </summary>
        private async void AcousticPair()
        {
            this.PrepareForPairingProcess();
        }

        /// <summary>
        /// Returns at once while Bluetooth is off or a scan is already running.
        /// </summary>
        public async void Scan(Object isPermissionAvaialble)
        {
            if (_bleAdapter.GetBleState() == false || IsScanningOnGoing)
            {
                return;
            }

            // Set before IsHiNotFound below, so that write stores false (true && !true) and the
            // not-found message stays hidden while scanning.
            IsScanningOnGoing = true;

            // Init empty text first, until has scanned values
            IsHiNotFound = true;

            // The parameter must be null or a boxed bool; null counts as permission granted, and
            // only false closes the modal and raises OnPairingSkip.
            if (isPermissionAvaialble != null && (bool)isPermissionAvaialble == false)
            {
                await _navigationService.BackModal();
                if (OnPairingSkip != null)
                {
                    OnPairingSkip(this, EventArgs.Empty);
                }
                return;
            }

            // The whole scan is awaited before the flag is cleared, and the pairing manager is
            // resolved anew for each scan.
            IList<DiscoveredHi> discoveredDevices = await ResolveAndroidPairingManager().GetDiscoveredDevices();

            var result = new ObservableCollection<DiscoveredDeviceViewModel>();
            var missingHiText = string.Empty;
            // Cleared before IsHiNotFound is written below; otherwise that write would be forced
            // to false even when no device was found.
            IsScanningOnGoing = false;

            if (discoveredDevices.Count != 0)
            {
                foreach (var device in discoveredDevices)
                {
                    // Reset for each device so a missing-side text does not carry over into the
                    // next row.
                    missingHiText = "";
                    // For non-monaural devices the ear side picks a suffix appended to the
                    // DiscoveredHi object itself, e.g. "Device" with Both becomes "Device  L + R
                    // "; NoSide marks the left side missing and Monaural marks the right one
                    // missing. Monaural devices and other sides keep their name and get an empty
                    // MissingHiText.
                    if (!device.IsMonaural)
                    {
                        if (device.EarSide == EnumEarSide.Both)
                        {
                            device.HiName += "  L + R ";
                        }
                        else if(EnumEarSide.NoSide == device.EarSide)
                        {
                            device.HiName += "  (?) + R ";
                            missingHiText = AppResources.LeftHiMissingText;
                        }
                        else if(device.EarSide == EnumEarSide.Monaural)
                        {
                            device.HiName += "  L + (?) ";
                            missingHiText = AppResources.RightHiMissingText;
                        }
                    }
                    var discoveredDeviceViewModel = new DiscoveredDeviceViewModel
                    {
                        Id = device.Id,
                        IsMonaural = device.IsMonaural,
                        HiName = device.HiName,
                        EarSide = device.EarSide,
                        Guids = device.Guids,
                        MissingHiText = missingHiText
                    };

                    result.Add(discoveredDeviceViewModel);
                }
                IsHiNotFound = false;
            }
            else
            {
                IsHiNotFound = true;
            }

            // A new collection replaces the old one, so bindings refresh through the
            // DiscoveredHiList notification rather than per-item changes.
            DiscoveredHiList = result;
        }

        /// <summary>
        /// Returns at once while Bluetooth is off or an earlier Pair call is still in its first
        /// attempt; selectedId must be a boxed int that is an Id from the list.
        /// </summary>
        public async void Pair(Object selectedId)
        {
            if (_bleAdapter.GetBleState() == false || IsPairingOnGoing)
            {
                return;
            }

            // idx is the position of the matching entry in the list (-1 if no Id matches); this
            // position, not the Id, is passed to the process view and the pairing manager, and the
            // retry handler captures it.
            int idx = discoveredHiList.IndexOf(discoveredHiList.FirstOrDefault(x => x.Id == (int)selectedId));
            IsPairingOnGoing = true;

            // The retry handler captures this one manager instance, so its unpair and repeated
            // pair calls go to the same object.
            var androidPairingManager = ResolveAndroidPairingManager();

            // A new process view model is created on each Pair call, so the handlers below are
            // attached to a fresh instance each time.
            this._blePairingProcessViewModel = BaseViewModel.CreateViewModel<BLEPairingProcessViewModel>();
            this._blePairingProcessViewModel.LeftButtonTitle = AppResources.TextOnBoardingSkip;
            // The skip button closes the modal only if something listens to OnPairingSkip.
            this._blePairingProcessViewModel.LeftButtonCommand = new Xamarin.Forms.Command(() =>
            {
                if (OnPairingSkip != null)
                {
                    this._navigationService.BackModal();
                    this.OnPairingSkip(this, EventArgs.Empty);
                }
            });

            this._blePairingProcessViewModel.OnFinish += (sender, e) =>
            {
                if (OnFinish != null)
                {
                    this._navigationService.BackModal();
                    OnFinish(sender, EventArgs.Empty);
                }
            };

            // Worked trace: the first attempt makes _retryCount 1; retries at 1 and 2 try again
            // and raise it to 2 and 3; the retry at 3 resets it to 0, closes the modal with
            // OnFinish and opens the pairing process screen. Unpair is awaited first in every
            // case.
            this._blePairingProcessViewModel.OnRetry += async (sender, e) =>
            {
                await androidPairingManager.Unpair();
                if (_retryCount >= 3) {

                    _retryCount = 0;
                    if (OnFinish != null) {
                        this._navigationService.BackModal ();
                        OnFinish (sender, EventArgs.Empty);
                    }
                    PrepareForPairingProcess ();
                } else {
                    this._blePairingProcessViewModel.Pair (idx);
                    var pairingStatus = await StartBlePairing (idx, androidPairingManager);
                    this.UpdateBlePairingProcessUI (pairingStatus);
                }
            };

            // The modal opens before the process view and the manager start pairing, so the
            // process screen is visible during the attempt.
            this._navigationService.NavigateModal(this._blePairingProcessViewModel);
            
            _blePairingProcessViewModel.Pair(idx);
            
            var pairingResult = await StartBlePairing(idx, androidPairingManager);
            // Only the first attempt clears IsPairingOnGoing; retries run from the event handler
            // and leave it unchanged.
            IsPairingOnGoing = false;
            this.UpdateBlePairingProcessUI(pairingResult);
        }

        /// <summary>
        /// Raises the count after every attempt, successful or not, once the manager's Pair
        /// returns; if that call throws, the count is not raised.
        /// </summary>
        private async Task<EnumBlePairingStatus> StartBlePairing(object selectedId, IAndroidPairingManager androidPairingManager)
        {
            var blePairingStatus = await androidPairingManager.Pair((int)selectedId);  
            _retryCount = _retryCount + 1;

            return blePairingStatus;
        }

        /// <summary>
        /// Maps a pairing result onto the callback and the process screen: Paired reports Connected
        /// and tracks the pairing, FirmwareUpdated switches to the firmware screen, PoweredOffHi
        /// changes nothing, and any other status reports ConnectionFailed and marks the process
        /// Failed.
        /// </summary>
        private void UpdateBlePairingProcessUI(EnumBlePairingStatus pairingStatus)
        {
            if (pairingStatus == EnumBlePairingStatus.Paired)
            {
                // _connectionCallback is set only by ResolveContainerObjects, so it is resolved
                // here just before use, as in the failure branch.
                this.ResolveContainerObjects();
                this._connectionCallback.ConnectionChanged(EnumBleConnectionState.Connected);
                // Success only replaces the OnGoing state, so a state the process screen has
                // already moved away from is not overwritten.
                if (this._blePairingProcessViewModel != null && this._blePairingProcessViewModel.CurrentPairingProcessState == BLEPairingProcessState.OnGoing)
                {
                    this._blePairingProcessViewModel.CurrentPairingProcessState = BLEPairingProcessState.Succeeded;
                }
                this.TrackSuccessfulPairing();
            }
            else if (pairingStatus == EnumBlePairingStatus.FirmwareUpdated)
            {
                // Not awaited; inside, the process modal is closed before the firmware page opens.
                this.ShowFirmwareUpdatedScreenAsync();
            }
            else if (pairingStatus != EnumBlePairingStatus.PoweredOffHi)
            {
                this.ResolveContainerObjects();
                this._connectionCallback.ConnectionChanged(EnumBleConnectionState.ConnectionFailed);
                if (this._blePairingProcessViewModel != null)
                {
                    this._blePairingProcessViewModel.CurrentPairingProcessState = BLEPairingProcessState.Failed;
                }
            }
        }

        private async Task ShowFirmwareUpdatedScreenAsync()
        {
            await this._navigationService.BackModal();
            // Resolved from AppContainer, not from the Autofac scope used elsewhere in this class.
            var firmwareUpdatedPageViewModel = AppContainer.Container.Resolve<FirmwareUpdatedPageViewModel>();
            this._navigationService.NavigateModal(firmwareUpdatedPageViewModel);
        }
        
        /// <summary>
        /// Nothing is tracked when no customer is stored; a customer without an Id is tracked with
        /// an empty customer id.
        /// </summary>
        private async void TrackSuccessfulPairing()
        {
            Customer customer = await this._customerService.GetCustomerAsync();
            if (customer == null)
            {
                return;
            }
            string customerId = customer.Id.HasValue ? customer.Id.Value.ToString() : string.Empty;

            TrackableActionContextData contextData 
                = new TrackableActionContextDataBuilder()
                .WithDataSet(TrackableDevicePairing.DevicePairedModeDataSetId, TrackableDevicePairing.DevicePairedModeManualId)
                .WithDataSet(TrackablePrefittingEnded.CustomerIdDataSetId, customerId)
                .Build();

            TrackableAction fittingDoneAction
                = new TrackableActionBuilder()
                .WithId(TrackableDevicePairing.DevicePairedId)
                .WithContextData(contextData)
                .Build();

            this._userTrackingService.Track(fittingDoneAction);
        }

        /// <summary>
        /// Resolves through a short-lived child scope of AutofacContainer.IoCContainer, which is
        /// disposed before the manager is returned.
        /// </summary>
        private IAndroidPairingManager ResolveAndroidPairingManager()
        {
            IAndroidPairingManager androidPairingManager;
            using (ILifetimeScope scope = AutofacContainer.IoCContainer.BeginLifetimeScope())
            {
                androidPairingManager = scope.Resolve<IAndroidPairingManager>();
            }

            return androidPairingManager;
        }

        /// <summary>
        /// These INavigateable hooks do no work on navigation.
        /// </summary>
        public void NavigatedTo(BaseNavigationArgs arg){}

        public void NavigateFrom(BaseNavigationArgs arg){}

        private void ResolveContainerObjects()
        {
            using (ILifetimeScope scope = AutofacContainer.IoCContainer.BeginLifetimeScope())
            {
                this._connectionCallback = scope.Resolve<IBleConnectionCallback>();
            }
        }

        /// <summary>
        /// Opens the pairing process screen with a skip button; its finish only closes the modal
        /// and raises no event to this class's listeners.
        /// </summary>
        private void PrepareForPairingProcess()
        {
            var pairingProcessViewModel = BaseViewModel.CreateViewModel<PairingProcessViewModel>();
            pairingProcessViewModel.LeftButtonTitle = AppResources.TextOnBoardingSkip;
            // Closes the modal only when an OnPairingSkip listener exists.
            var action = new Action(() =>
            {
                if (OnPairingSkip != null)
                {
                    this._navigationService.BackModal();
                    this.OnPairingSkip(this, EventArgs.Empty);
                }
            });
            var command = this._commandFactoryService.Create(action);
            pairingProcessViewModel.LeftButtonCommand = command;

            pairingProcessViewModel.OnFinish = () =>
            {
                this._navigationService.BackModal();
            };
                
            this._navigationService.NavigateModal(pairingProcessViewModel);
        }
    }
}
