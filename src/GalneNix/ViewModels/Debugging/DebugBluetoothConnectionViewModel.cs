/*
 * Drives a Bluetooth debug page that scans for Hi devices through an Android pairing manager,
 * lists them and pairs the selected one. For each ear side it can also show firmware details,
 * reboot, or connect and disconnect. Scan results stay in _discoveredHis and become the bindable
 * AvailableBluetoothHis. A selection is mapped back to its DiscoveredHi, whose Guids are matched
 * by Id string against the manager's connectable devices. ExecuteActionOnEarSide finds the device
 * on a given ear side and runs an action on it; selection, reboot and connection switching all go
 * through it. A poll timer keeps the connect/disconnect labels in step with the resolved left and
 * right devices, and outcomes are reported through StatusMessage.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Telravio.Core.MVVM;
using Telravio.Core.MVVM.Services;
using Telravio.Core.Navigation;
using Telravio.Core.Patterns;
using Telravio.Core.Patterns.Builder;
using BluetoothLE.Core.BusinessLayer.Communication;
using BluetoothLE.Core.BusinessLayer.PairingManager;
using BluetoothLE.Core.BusinessLayer.Utilities;
using Foundation.Core.BusinessLayer.Configuration;
using GalneNix.Models.Bluetooth;
using GalneNix.Services.Bluetooth;
using Plugin.BLE.Abstractions;
using Plugin.BLE.Abstractions.Contracts;
using Xamarin.Forms;

namespace GalneNix.ViewModels.Debugging
{
    public class DebugBluetoothConnectionViewModel : ViewWithTitleViewModel
    {
        /// <summary>
        /// Each button has a resting text and a busy or alternate text, and the commands swap
        /// between the pair so the label shows progress or the next possible action.
        /// </summary>
        private static readonly string _scanButtonDefaultText = "Perform Scan";
        private static readonly string _scanButtonScanningText = "Please wait, or perform parallel scan";

        private static readonly string _pairButtonDefaultText = "Pair selected device";
        private static readonly string _pairButtonPairingText = "Please wait, or start parallel pairing";

        private static readonly string SwitchBluetoothOnText = "Turn Bluetooth On";
        private static readonly string SwitchBluetoothOffText = "Turn Bluetooth Off";
        
        private static readonly string ConnectHiText = "Connect";
        private static readonly string DisconnectHiText = "Disconnect";

        private readonly IBlePairingManager _blePairingManager;
        private readonly ICommandFactoryService _commandFactoryService;
        private readonly INavigationService<PropertyChangedHandlerBase> _navigationService;
        private readonly IBluetoothDeviceInformationService _bluetoothDeviceInformationService;
        private readonly IBluetoothHiService _bluetoothHiService;
        private readonly IBluetoothProgrammingService _programmingService;
        private readonly IBleAdapter _bleAdapter;

        private IAndroidBleAdapter _androidBleAdapter;
        private string _scanButtonText = _scanButtonDefaultText;
        private string _pairButtonText = _pairButtonDefaultText;
        /// <summary>
        /// Holds the Android pairing manager used for scanning, pairing and listing connectable
        /// devices. It is only filled in by InitAndroidDependencies on Android, and most commands
        /// read its Object directly.
        /// </summary>
        private Maybe<IAndroidPairingManager> _androidPairingManagerMaybe;
        /// <summary>
        /// Raw scan result, kept so a selection, which carries only an Id string and a name, can be
        /// mapped back to its DiscoveredHi with Guids and monaural flag.
        /// </summary>
        private IEnumerable<DiscoveredHi> _discoveredHis;
        private string _statusMessage;
        private IEnumerable<AvailableBluetoothHi> _availableBluetoothHis;
        private AvailableBluetoothHi _selectedBluetoothHi;
        private string _switchBluetoothOnOffText;
        /// <summary>
        /// Left and right devices of the current selection. SetLeftAndRightDevices writes them
        /// asynchronously and CheckConnectionStatus reads them on each poll; they stay null until
        /// an ear side has been resolved.
        /// </summary>
        private IDevice _leftIDevice;
        private IDevice _rightIDevice;
        /// <summary>
        /// Placeholder until the selection's devices are known; afterwards the poll and the
        /// connect/disconnect action overwrite it with Connect or Disconnect.
        /// </summary>
        private string _connectDisconnectLeftHiText = "Please Select";
        private string _connectDisconnectRightHiText = "Please Select";
        private Foundation.Core.BusinessLayer.Utilities.ITimer _connectionPollTimer;

        public ICommand ScanForDevicesCommand { get; set; }

        public string StatusMessage
        {
            get { return _statusMessage; }
            set { SetValue(ref _statusMessage, value); }
        }

        public IEnumerable<AvailableBluetoothHi> AvailableBluetoothHis
        {
            get { return _availableBluetoothHis; }
            set { SetValue(ref _availableBluetoothHis, value); }
        }

        public AvailableBluetoothHi SelectedBluetoothHi
        {
            get { return _selectedBluetoothHi; }
            set
            {
                // Devices are resolved only when the value actually changes and is not the
                // default. Clearing the selection therefore leaves the previous left and right
                // devices in place, and the poll keeps reporting them.
                if (SetValue(ref _selectedBluetoothHi, value) && !NoBluetoothHiSelected())
                {
                    OnSelectedAvailableHi();
                }
            }
        }

        public string ScanButtonText
        {
            get { return _scanButtonText; }
            set { SetValue(ref _scanButtonText, value); }
        }

        public string PairButtonText
        {
            get { return _pairButtonText; }
            set { SetValue(ref _pairButtonText, value); }
        }

        public ICommand PairCommand { get; set; }

        public ICommand ShowDetailsCommand { get; set; }

        public ICommand RebootLeftDeviceCommand { get; set; }
        
        public ICommand RebootRightDeviceCommand { get; set; }

        public string SwitchBluetoothOnOffText
        {
            get { return _switchBluetoothOnOffText; }
            set { SetValue(ref _switchBluetoothOnOffText, value); }
        }

        public ICommand SwitchBluetoothOnOffCommand { get; set; }

        public ICommand SwitchConnectionLeftHi { get; set; }
        
        public ICommand SwitchConnectionRightHi { get; set; }

        public string ConnectDisconnectLeftHiText
        {
            get { return _connectDisconnectLeftHiText; }
            set { SetValue(ref _connectDisconnectLeftHiText, value); }
        }

        public string ConnectDisconnectRightHiText
        {
            get { return _connectDisconnectRightHiText; }
            set { SetValue(ref _connectDisconnectRightHiText, value); }
        }

        public DebugBluetoothConnectionViewModel(IBlePairingManager blePairingManager, ICommandFactoryService commandFactoryService, INavigationService<PropertyChangedHandlerBase> navigationService, IBluetoothDeviceInformationService bluetoothDeviceInformationService, IBluetoothHiService bluetoothHiService, IBluetoothProgrammingService programmingService, IBleAdapter bleAdapter, Foundation.Core.BusinessLayer.Utilities.ITimer connectionPollTimer)
        {
            _blePairingManager = blePairingManager;
            _commandFactoryService = commandFactoryService;
            _navigationService = navigationService;
            _bluetoothDeviceInformationService = bluetoothDeviceInformationService;
            _bluetoothHiService = bluetoothHiService;
            _programmingService = programmingService;
            _bleAdapter = bleAdapter;
            _connectionPollTimer = connectionPollTimer;

            // The timer is started before anything is selected; until a selection resolves
            // devices, each tick finds both device fields null and changes no label.
            _connectionPollTimer.StartTimer(1000, CheckConnectionStatus);
            Title = "Debug Bluetooth: Connections";
            InitAndroidDependencies();
            ScanForDevicesCommand = _commandFactoryService.Create(OnScanDevices);
            PairCommand = _commandFactoryService.Create(OnPairDevice);
            ShowDetailsCommand = _commandFactoryService.Create(OnShowDetailsForDevice);
            RebootLeftDeviceCommand = _commandFactoryService.Create(OnRebootLeftDevice);
            RebootRightDeviceCommand = _commandFactoryService.Create(OnRebootRightDevice);
            // The label names the opposite of the current adapter state: when GetBleState reads
            // true, it offers Turn Bluetooth Off.
            SwitchBluetoothOnOffText = _bleAdapter.GetBleState() ? SwitchBluetoothOffText : SwitchBluetoothOnText;
            SwitchBluetoothOnOffCommand = _commandFactoryService.Create(OnSwitchBluetoothOnOff);
            SwitchConnectionLeftHi = _commandFactoryService.Create(OnSwitchLeftHiConnection);
            SwitchConnectionRightHi = _commandFactoryService.Create(OnSwitchRightHiConnection);
        }

        /// <summary>
        /// On other platforms both fields keep their defaults. The services come from
        /// DebugBluetoothViewModel's locator, and the Maybe is built as valid around whatever
        /// Resolve returns.
        /// </summary>
        private void InitAndroidDependencies()
        {
            if (Xamarin.Forms.Device.OS != TargetPlatform.Android)
            {
                return;
            }
            _androidPairingManagerMaybe = new MaybeBuilder<IAndroidPairingManager>().WithIsValid(true).WithWrappedObject(GetLocator().Resolve<IAndroidPairingManager>()).Build();
            _androidBleAdapter = GetLocator().Resolve<IAndroidBleAdapter>();
        }

        private void OnSelectedAvailableHi()
        {
            SetLeftAndRightDevices();
        }

        /// <summary>
        /// ExecuteActionOnEarSide is async void and is not awaited, so this returns before either
        /// field is set. Each assignment happens once the matching device's ear side has been read,
        /// and a side with no matching device keeps its previous value.
        /// </summary>
        private void SetLeftAndRightDevices()
        {
            ExecuteActionOnEarSide(EnumEarSide.LEFT, (hi) => {
                _leftIDevice = hi;
            });
            ExecuteActionOnEarSide(EnumEarSide.RIGHT, (hi) => {
                _rightIDevice = hi;
            });
        }

        private async void OnScanDevices()
        {
            // Returns without any message when the pairing manager Maybe converts to false.
            if (!(bool)_androidPairingManagerMaybe)
            {
                return;
            }
            var androidPairingManager = _androidPairingManagerMaybe.Object;
            ScanButtonText = _scanButtonScanningText;
            var discoveredHis = await androidPairingManager.GetDiscoveredDevices();
            // The raw result replaces the previous one before the null check, and later Id lookups
            // use whatever is stored here.
            _discoveredHis = discoveredHis;
            ScanButtonText = _scanButtonDefaultText;
            if (discoveredHis == null)
            {
                StatusMessage = "Call to AndroidPairingManager returned null for DiscoveredDevices";
                return;
            }
            // The count is taken from the raw result. The shown list can be shorter, because the
            // HashSet keeps only one of any AvailableBluetoothHi values that are equal by that
            // type's equality.
            StatusMessage = $"Found {discoveredHis.Count} devices";
            var hashSet = new HashSet<AvailableBluetoothHi>();
            foreach (var discoveredHi in discoveredHis)
            {
                // Only the Id as a string and the name are copied; Guids and the monaural flag
                // stay in _discoveredHis.
                hashSet.Add(new AvailableBluetoothHi(discoveredHi.Id.ToString(), discoveredHi.HiName));
            }
            AvailableBluetoothHis = hashSet;
        }

        /// <summary>
        /// Reports and returns when nothing is selected. Otherwise the pair call and the
        /// re-resolution of devices run inside try, so any exception they throw becomes the status
        /// text.
        /// </summary>
        private async void OnPairDevice()
        {
            if (NoBluetoothHiSelected())
            {
                StatusMessage = "Cannot pair, nothing was selected yet";
                return;
            }
            var manager = _androidPairingManagerMaybe.Object;
            // The manager pairs by position, so the index is found by counting the elements
            // FirstOrDefault visits. The counter is raised before each comparison, so a match at
            // the third element leaves it at 2.
            var indexOfSelectedBluetoothHi = -1;
            AvailableBluetoothHis.FirstOrDefault((hi) => {
                indexOfSelectedBluetoothHi++;
                return hi.Id.ToString() == SelectedBluetoothHi.Id;
            });
            StatusMessage = "Pairing";
            try
            {
                PairButtonText = _pairButtonPairingText;
                var result = await manager.Pair(indexOfSelectedBluetoothHi);
                // After pairing, the left and right devices are resolved again, so the poll reads
                // the devices known after pairing.
                SetLeftAndRightDevices();
                StatusMessage = $"Pairing done with status: {result}";
            }
            catch (Exception e)
            {
                StatusMessage = e.Message;
            }
            finally
            {
                PairButtonText = _pairButtonDefaultText;
            }
        }

        /// <summary>
        /// Compares with default(AvailableBluetoothHi), which is null for a class or the
        /// all-default value for a struct, so an unset selection counts as none.
        /// </summary>
        private bool NoBluetoothHiSelected()
        {
            return object.Equals(SelectedBluetoothHi, default(AvailableBluetoothHi));
        }

        /// <summary>
        /// Firmware versions are fetched one Guid after another in order. The details page opens
        /// only after every Guid of the selected DiscoveredHi has produced its details.
        /// </summary>
        private async void OnShowDetailsForDevice()
        {
            if (NoBluetoothHiSelected())
            {
                StatusMessage = "Cannot Show Details, nothing was selected yet";
                return;
            }
            var selectedBluetoothHi = GetDiscoveredHiForSelectedBluetoothHi();
            var bluetoothHiDetails = new HashSet<BluetoothHiDetails>();
            foreach (var idOfHi in selectedBluetoothHi.Guids)
            {
                // If no available device matches the Guid, this yields null and no details are shown.
                var selectedIDevice = GetAvailableIDevices().FirstOrDefault((hi) => { return hi.Id.ToString() == idOfHi; });
                if (selectedIDevice == null)
                {
                    StatusMessage = "Cannot Show Details, device is not available yet";
                    return;
                }
                var hiDetails = await GetBluetoothHiDetails(selectedIDevice);
                bluetoothHiDetails.Add(hiDetails);
            }
            // The name comes from the selection, while the monaural flag comes from the discovered
            // entry.
            var hiSelectionDetails = new BluetoothHiSelectionDetails(SelectedBluetoothHi.Name, bluetoothHiDetails, selectedBluetoothHi.IsMonaural);
            NavigateToDetailsViewModel(hiSelectionDetails);
        }

        /// <summary>
        /// Asks the pairing manager for devices on both sides; callers match these by Id string
        /// against a DiscoveredHi's Guids.
        /// </summary>
        private IEnumerable<IDevice> GetAvailableIDevices()
        {
            return _androidPairingManagerMaybe.Object.GetDevicesToBeConnected(EnumEarSide.BOTH);
        }

        /// <summary>
        /// Matches by Id string against the current selection, and yields null when no stored scan
        /// entry has that Id.
        /// </summary>
        private DiscoveredHi GetDiscoveredHiForSelectedBluetoothHi()
        {
            return _discoveredHis.FirstOrDefault((hi) => { return hi.Id.ToString() == SelectedBluetoothHi.Id; });
        }

        private async Task<BluetoothHiDetails> GetBluetoothHiDetails(IDevice selectedIDevice)
        {
            var firmwareVersion = await _bluetoothDeviceInformationService.GetFirmwareVersion(selectedIDevice);
            return new BluetoothHiDetails(firmwareVersion, selectedIDevice.Id.ToString());
        }

        /// <summary>
        /// Opens the details page modally with a toolbar whose Back action closes the modal. The
        /// selection details travel as the payload that DebugBluetoothHiDetailsViewModel reads in
        /// NavigatedTo.
        /// </summary>
        private void NavigateToDetailsViewModel(BluetoothHiSelectionDetails hiSelectionDetails)
        {
            var toolbarArgs = new Telravio.Core.Builder.ToolbarArgsBuilder()
                     .WithTitle("Back")
                     .WithAction(() => {
                         _navigationService.BackModal();
                     }).Build();
            var baseNavigationArgs = new Telravio.Core.Builder.BaseNavigationArgsBuilder()
                                         .WithPayload(hiSelectionDetails)
                                         .WithToolbar(toolbarArgs)
                                         .WithNavigationFeature(NavigationFeature.Toolbar)
                                         .BuildBase();
            var myCustomViewModel = BaseViewModel.CreateViewModel<DebugBluetoothHiDetailsViewModel>();
            _navigationService.NavigateModal(myCustomViewModel, baseNavigationArgs);
        }

        private void OnRebootLeftDevice()
        {
            if (NoBluetoothHiSelected())
            {
                StatusMessage = "Cannot reboot, nothing was selected yet";
                return;
            }
            RebootDevice(EnumEarSide.LEFT);
        }

        private void OnRebootRightDevice()
        {
            if (NoBluetoothHiSelected())
            {
                StatusMessage = "Cannot reboot, nothing was selected yet";
                return;
            }
            RebootDevice(EnumEarSide.RIGHT);
        }

        /// <summary>
        /// The reboot runs inside the per-side action, so nothing happens when no device of the
        /// selection reports that ear side. The status is written once TryRebootHi completes, after
        /// this method has already returned.
        /// </summary>
        private void RebootDevice(EnumEarSide earSideToBeRebooted)
        {
            Action<IDevice> rebootHiAction = async (hi) =>
            {
                var result = await _programmingService.TryRebootHi(hi);
                if (result.Success)
                {
                    StatusMessage = "Told Hi to reboot";
                }
                else
                {
                    StatusMessage = $"Could not restart Hi: {result.Message}";
                }
            };
            
            ExecuteActionOnEarSide(earSideToBeRebooted, rebootHiAction);
        }

        /// <summary>
        /// Walks the selection's Guids in order, finds each one among the available devices and
        /// reads its ear side. The first device whose side equals earSide gets the action, and the
        /// walk ends. Being async void, this returns to its caller at the first await, and the
        /// action, itself possibly async, runs later.
        /// </summary>
        private async void ExecuteActionOnEarSide(EnumEarSide earSide, Action<IDevice> toExecute)
        {
            var selectedBluetoothHi = GetDiscoveredHiForSelectedBluetoothHi();
            if (NoBluetoothHiSelected())
            {
                return;
            }
            var idsAvailableForSelection = selectedBluetoothHi.Guids;
            var availableIDevices = GetAvailableIDevices();
            foreach (var hi in idsAvailableForSelection)
            {
                var hiAsIDevice = availableIDevices.FirstOrDefault((iDevice) => { return iDevice.Id.ToString() == hi; });
                var result = await _bluetoothHiService.GetEarSideFor(hiAsIDevice);
                // When the ear side cannot be determined, the message is shown and the next
                // device is tried.
                if (!result.Success)
                {
                    StatusMessage = result.Message;
                    continue;
                }
                if (result.EarSide == earSide)
                {
                    toExecute?.Invoke(hiAsIDevice);
                    return;
                }
            }
        }

        /// <summary>
        /// Outside Android only a message is set. On Android, the label is chosen from the state
        /// GetBleState reports at the moment of the tap and then shows the opposite action.
        /// </summary>
        private void OnSwitchBluetoothOnOff()
        {
            if (Xamarin.Forms.Device.OS != TargetPlatform.Android)
            {
                StatusMessage = "Bluetooth on/off only on Android";
                return;
            }
            if (_bleAdapter.GetBleState())
            {
                SwitchBluetoothOnOffText = SwitchBluetoothOnText;
                StatusMessage = "Switched Bluetooth Adapter Off";
            }
            else
            {
                SwitchBluetoothOnOffText = SwitchBluetoothOffText;
                StatusMessage = "Switched Bluetooth Adapter On";
            }
        }

        private void OnSwitchLeftHiConnection()
        {
            if (NoBluetoothHiSelected())
            {
                StatusMessage = "Nothing selected";
                return;
            }
            SwitchHiConnectionFor(EnumEarSide.LEFT);
        }

        private void OnSwitchRightHiConnection()
        {
            if (NoBluetoothHiSelected())
            {
                StatusMessage = "Nothing selected";
                return;
            }
            SwitchHiConnectionFor(EnumEarSide.RIGHT);
        }
        
        /// <summary>
        /// Connect or disconnect is chosen from the device's State when the action runs. Only a
        /// call that completes without throwing changes the label; an exception goes to
        /// StatusMessage, and the label is left for the next poll.
        /// </summary>
        private void SwitchHiConnectionFor(EnumEarSide earSide)
        {
            Action<IDevice> switchConnectionActionFunc = async (hi) =>
            {
                if (hi.State == DeviceState.Connected)
                {
                    try
                    {
                        await _bleAdapter.Disconnect(hi);
                        if (earSide == EnumEarSide.LEFT)
                        {
                            ConnectDisconnectLeftHiText = ConnectHiText;                            
                        }
                        else
                        {
                            ConnectDisconnectRightHiText = ConnectHiText;
                        }
                    }
                    catch (Exception e)
                    {
                        StatusMessage = $"Disconnect not possible: {e.Message}";
                    }
                }
                else
                {
                    try
                    {
                        await _bleAdapter.Connect(hi, false);
                        if (earSide == EnumEarSide.LEFT)
                        {
                            ConnectDisconnectLeftHiText = DisconnectHiText;
                        }
                        else
                        {
                            ConnectDisconnectRightHiText = DisconnectHiText;
                        }
                    }
                    catch (Exception e)
                    {
                        StatusMessage = $"Connect not possible {e.Message}";
                    }
                }
            };
            ExecuteActionOnEarSide(earSide, switchConnectionActionFunc);
        }

        /// <summary>
        /// Each side's label follows its resolved device: Connected shows Disconnect and any other
        /// state shows Connect. A side with no device keeps its current label.
        /// </summary>
        private void CheckConnectionStatus()
        {
            if (_leftIDevice != null)
            {
                var isLeftConnected = _leftIDevice.State == DeviceState.Connected;
                ConnectDisconnectLeftHiText = isLeftConnected ? DisconnectHiText : ConnectHiText;
            }
            if (_rightIDevice != null)
            {
                var isRightConnected = _rightIDevice.State == DeviceState.Connected;
                ConnectDisconnectRightHiText = isRightConnected ? DisconnectHiText : ConnectHiText;
            }
            // Restarting with 1000 at the end of each check, the same value passed to StartTimer,
            // makes the check repeat.
            _connectionPollTimer.RestartTimer(1000);
        }

        /// <summary>
        /// Shares the service locator of DebugBluetoothViewModel.
        /// </summary>
        private static ILocator GetLocator()
        {
            return DebugBluetoothViewModel.GetLocator();
        }
    }
}
