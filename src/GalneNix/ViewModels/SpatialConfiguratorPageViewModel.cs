/*
 * Drives the spatial configurator page around one value, the current SpatialConfigurationStatus.
 * Setting SpatialConfiguratorStatus maps the status to a zoom and a direction, saves both in the
 * local value store, sends them to the device through SpatialConfiguratorViewModel, updates slider
 * visibility and marks the change for tracking. SpatialConfiguratorStatusIgnoringChangeCallback
 * saves and displays the mapped values without sending anything. Slider moves reach the sending
 * path after a debounce, while remote fitting data, BLE fallback events and construction use the
 * silent path. On leaving the page, a tracking action is sent if the sending path ran since the
 * page was entered.
 */
using System;
using Xamarin.Forms;
using Telravio.Core;
using Telravio.Core.Logging;
using Telravio.Core.Navigation;
using BluetoothLE.Core.BusinessLayer.DataStructures.ActiveProgramInfo;
using Foundation.Core.BusinessLayer.Configuration;
using Foundation.Core.BusinessLayer.DBManager;
using GalneNix.ApplicationLayer.BluetoothLE;
using GalneNix.Builder;
using GalneNix.Enums;
using GalneNix.Factories;
using GalneNix.Models.UserTacking;
using GalneNix.Models;
using GalneNix.Services;
using GalneNix.Services.Data;
using Foundation.Core.BusinessLayer.Commands;

namespace GalneNix.ViewModels
{
    public class SpatialConfiguratorPageViewModel : BaseViewModel, INavigateable
    {
        /// <summary>
        /// The Slnf reading that OnActiveProgramInfoUpdated treats as the spatial configurator
        /// being switched off.
        /// </summary>
        const int SlnfSwitchedOffValue = 11;

        SpatialConfiguratorViewModel _spatialConfiguratorViewModel;
        readonly ILocalValueStoreService _localValueStoreService;
        readonly IRemoteFittingDataService _remoteFittingDataService;
        readonly IBleNotificationCallbackHandler _callBackHandler;
        readonly IUserTrackingAndFilteringService _userTrackingAndFilteringService;
        readonly ICustomerService _customerService;
        /// <summary>
        /// Set by every SpatialConfiguratorStatus assignment, cleared in NavigatedTo and read in
        /// TrackSpatialConfiguratorChange.
        /// </summary>
        bool _shouldTrackSpatialChange;

        GalneNix.Enums.SpatialConfigurationStatus _spatialConfiguratorStatus;
        readonly MyHearing.Core.IDeviceAccess _deviceAccess;
        bool _isArcMode;

        public SpatialConfiguratorViewModel SpatialConfiguratorViewModel
        {
            get => _spatialConfiguratorViewModel;
            set => SetValue(ref _spatialConfiguratorViewModel, value);
        }

        public GalneNix.Enums.SpatialConfigurationStatus SpatialConfiguratorStatus
        {
            get => _spatialConfiguratorStatus;
            // The steps after SetValue run even when the status is unchanged, so the values are
            // stored again; the child view model's setters skip sending when zoom and direction
            // equal what they already hold. Storing comes first because its returned zoom and
            // direction feed the send step.
            set
            {
                SetValue(ref _spatialConfiguratorStatus, value);
                var spatialConfigurator = StoreSpatialConfiguratorValues();
                SetSpatialConfiguratorValuesWithSoundCommands(spatialConfigurator);
                UpdateUI();
                // Set after the device commands, so only statuses that went through the sending
                // path count for tracking.
                _shouldTrackSpatialChange = true;
            }
        }

        public bool IsArcMode
        {
            get => _isArcMode;
            set => SetValue(ref _isArcMode, value);
        }

        /// <summary>
        /// The slider is shown only outside ARC mode, and only for Front01 to Front11. Auto, Back,
        /// Left, Right and Off hide it, and any other status leaves its visibility as it was. In
        /// ARC mode the slider is always hidden.
        /// </summary>
        void UpdateUI()
        {
            if (!IsArcMode)
            {
                switch (SpatialConfiguratorStatus)
                {
                    case GalneNix.Enums.SpatialConfigurationStatus.Auto:
                        MakeSliderVisible(false);
                        break;
                    case GalneNix.Enums.SpatialConfigurationStatus.Back:
                        MakeSliderVisible(false);
                        break;
                    case GalneNix.Enums.SpatialConfigurationStatus.Left:
                        MakeSliderVisible(false);
                        break;
                    case GalneNix.Enums.SpatialConfigurationStatus.Right:
                        MakeSliderVisible(false);
                        break;
                    case GalneNix.Enums.SpatialConfigurationStatus.Front01:
                    case GalneNix.Enums.SpatialConfigurationStatus.Front02:
                    case GalneNix.Enums.SpatialConfigurationStatus.Front03:
                    case GalneNix.Enums.SpatialConfigurationStatus.Front04:
                    case GalneNix.Enums.SpatialConfigurationStatus.Front05:
                    case GalneNix.Enums.SpatialConfigurationStatus.Front06:
                    case GalneNix.Enums.SpatialConfigurationStatus.Front07:
                    case GalneNix.Enums.SpatialConfigurationStatus.Front08:
                    case GalneNix.Enums.SpatialConfigurationStatus.Front09:
                    case GalneNix.Enums.SpatialConfigurationStatus.Front10:
                    case GalneNix.Enums.SpatialConfigurationStatus.Front11:
                        MakeSliderVisible(true);
                        break;
                    case GalneNix.Enums.SpatialConfigurationStatus.Off:
                        MakeSliderVisible(false);
                        break;
                    default:
                        break;
                }
            }
            else
            {
                MakeSliderVisible(false);
            }
        }

        void MakeSliderVisible(bool visibility)
        {
            // Requires ConfiguratorSliderViewModel to be built, because a null slider throws
            // NullReferenceException here; the constructor calls UpdateUI only after
            // InitConfiguratorSliderViewModel.
            ConfiguratorSliderViewModel.IsVisible = visibility;
        }

        /// <summary>
        /// Shares the backing field with SpatialConfiguratorStatus, but it does not send commands,
        /// update slider visibility or set the tracking flag. It still writes the mapped zoom and
        /// direction to the local value store.
        /// </summary>
        public GalneNix.Enums.SpatialConfigurationStatus SpatialConfiguratorStatusIgnoringChangeCallback
        {
            get => _spatialConfiguratorStatus;
            set
            {
                SetValue(ref _spatialConfiguratorStatus, value);
                var spatialConfigurator = StoreSpatialConfiguratorValues();
                SetSpatialConfiguratorValuesWithoutSoundCommands(spatialConfigurator);
            }
        }

        SliderViewModel _configuratorSliderViewModel;
        public SliderViewModel ConfiguratorSliderViewModel
        {
            get => _configuratorSliderViewModel;
            set => SetValue(ref _configuratorSliderViewModel, value);
        }

        /// <summary>
        /// The slider spans 0 to 10 in steps of 1, matching the eleven Front statuses mapped in
        /// OnConfiguratorSliderValueChanged. Its start value is the stored zoom, or the default
        /// when the key is absent.
        /// </summary>
        void InitConfiguratorSliderViewModel()
        {
            ConfiguratorSliderViewModel = new SliderViewModelBuilder()
                .WithTitle(Resources.AppResources.DevicePageSpatialConfiguratorSpan)
                .WithMinValue(0)
                .WithMaxValue(10)
                .WithStepSize(1)
                .WithDecreaseImageSource("spatial_minus.png")
                .WithIncreaseImageSource("spatial_plus.png")
                .WithOnValueChanged(OnConfiguratorSliderValueChanged)
                .Build();
            
            var zoomIfKeyExist = _localValueStoreService.ReadIntValue(Constants.LocalValueKey.DeviceSpatialConfiguratorZoom);
            ConfiguratorSliderViewModel.Value = zoomIfKeyExist ?? Constants.SpatialConfiguratorZoomDefaultValue;
        }

        /// <summary>
        /// The pending debounced slider change; null when no change is waiting.
        /// </summary>
        TimeableValueChange _timeableBalanceValue;
        /// <summary>
        /// The first slider change starts a TimeableValueChange, and changes arriving while it
        /// waits only replace its value, so the latest value is applied after the wait configured
        /// for sliders. The value is rounded and mapped 0 to Front01 through 10 to Front11. For
        /// example, 3.6 rounds to 4 and gives Front05. Math.Round rounds halves to even, so 2.5
        /// gives 2 and Front03.
        /// </summary>
        void OnConfiguratorSliderValueChanged(double configSliderValue)
        {
            if (_timeableBalanceValue == null)
            {
                Action<double> onTimePassed = (valueToSet) =>
                {
                    // A rounded value outside 0 to 10 matches no case and leaves the status
                    // unchanged.
                    switch ((int)Math.Round(valueToSet))
                    {
                        case 0:
                            SpatialConfiguratorStatus = GalneNix.Enums.SpatialConfigurationStatus.Front01;
                            break;
                        case 1:
                            SpatialConfiguratorStatus = GalneNix.Enums.SpatialConfigurationStatus.Front02;
                            break;
                        case 2:
                            SpatialConfiguratorStatus = GalneNix.Enums.SpatialConfigurationStatus.Front03;
                            break;
                        case 3:
                            SpatialConfiguratorStatus = GalneNix.Enums.SpatialConfigurationStatus.Front04;
                            break;
                        case 4:
                            SpatialConfiguratorStatus = GalneNix.Enums.SpatialConfigurationStatus.Front05;
                            break;
                        case 5:
                            SpatialConfiguratorStatus = GalneNix.Enums.SpatialConfigurationStatus.Front06;
                            break;
                        case 6:
                            SpatialConfiguratorStatus = GalneNix.Enums.SpatialConfigurationStatus.Front07;
                            break;
                        case 7:
                            SpatialConfiguratorStatus = GalneNix.Enums.SpatialConfigurationStatus.Front08;
                            break;
                        case 8:
                            SpatialConfiguratorStatus = GalneNix.Enums.SpatialConfigurationStatus.Front09;
                            break;
                        case 9:
                            SpatialConfiguratorStatus = GalneNix.Enums.SpatialConfigurationStatus.Front10;
                            break;
                        case 10:
                            SpatialConfiguratorStatus = GalneNix.Enums.SpatialConfigurationStatus.Front11;
                            break;
                    }
                    // Clearing the field lets the next slider change start a fresh timer instead
                    // of updating a finished one.
                    _timeableBalanceValue = null;
                };

                var timeableBalanceValueChangeArgs = new TimeableValueChangeArgsBuilder()
                    .WithLastValue(configSliderValue)
                    .WithMillisecondsToWait(TimeableValueChange.IntervalInMillisecondsToProcessValueAfterLastChangeForSliders)
                    .WithOnSetValue(onTimePassed)
                    .Build();
                _timeableBalanceValue = new TimeableValueChange(timeableBalanceValueChangeArgs);
            }
            else
            {
                _timeableBalanceValue.UpdateValue(configSliderValue);
            }
        }

        /// <summary>
        /// Maps the backing field to a zoom and a direction, then saves the zoom as an int and the
        /// direction as a string. These are the two keys that the init methods and both BLE
        /// handlers read back.
        /// </summary>
        DeviceSpatialConfigurator StoreSpatialConfiguratorValues()
        {
            var deviceSpatialConfigurator = DeviceSpatialConfiguratorFactory.MapSpatialConfiguratorStatus(_spatialConfiguratorStatus);

            var zoom = deviceSpatialConfigurator.Zoom;
            _localValueStoreService.StoreIntValue(Constants.LocalValueKey.DeviceSpatialConfiguratorZoom, zoom.Value);

            var direction = deviceSpatialConfigurator.Direction;
            _localValueStoreService.StoreStringValue(Constants.LocalValueKey.DeviceSpatialConfiguratorDirection, (string)direction);

            return deviceSpatialConfigurator;   
        }

        void SetSpatialConfiguratorValuesWithoutSoundCommands(DeviceSpatialConfigurator spatialConfigurator)
        {
            SpatialConfiguratorViewModel.ZoomWithoutSound = spatialConfigurator.Zoom;
            SpatialConfiguratorViewModel.DirectionWithoutSound = (string)spatialConfigurator.Direction;
        }

        /// <summary>
        /// Assigning Zoom and Direction on the child view model sends the device commands. The
        /// slider follows only when it exists and the zoom is not negative; -1 is the child's
        /// no-value marker.
        /// </summary>
        void SetSpatialConfiguratorValuesWithSoundCommands(DeviceSpatialConfigurator spatialConfigurator)
        {
            SpatialConfiguratorViewModel.Zoom = spatialConfigurator.Zoom;
            SpatialConfiguratorViewModel.Direction = spatialConfigurator.Direction;

            if (ConfiguratorSliderViewModel != null &&
                SpatialConfiguratorViewModel.Zoom >= 0)
            {
                ConfiguratorSliderViewModel.Value = SpatialConfiguratorViewModel.Zoom;
            }
        }

        readonly IFoundationConfigurationManager _configManager;
        readonly IBleConnectionCallbackHandler _bleConnectionCallback;

        /// <summary>
        /// InitSpatialConfigurator runs before the slider exists, which works because the silent
        /// status setter never touches the slider. The event subscriptions follow once the child
        /// view model is in place. UpdateUI comes last because it needs both the slider and
        /// IsArcMode.
        /// </summary>
        public SpatialConfiguratorPageViewModel(ILocalValueStoreService localValueStoreService, 
                                                MyHearing.Core.IDeviceAccess deviceAccess,
                                                IRemoteFittingDataService remoteFittingDataService, 
                                                IBleNotificationCallbackHandler callbackHandler,
                                                IBleConnectionCallbackHandler bleConnectionCallback,
                                                IFoundationConfigurationManager configManager,
                                                IUserTrackingAndFilteringService userTrackingAndFilteringService,
                                                ICustomerService customerService)
        {
            _deviceAccess = deviceAccess;
            _localValueStoreService = localValueStoreService;
            _remoteFittingDataService = remoteFittingDataService;
            _callBackHandler = callbackHandler;
            _bleConnectionCallback = bleConnectionCallback;
            _configManager = configManager;
            _userTrackingAndFilteringService = userTrackingAndFilteringService;
            _customerService = customerService;

            InitSpatialConfigurator();
            InitConfiguratorSliderViewModel();

            _remoteFittingDataService.FittingDataChanged += OnRemoteFittingDataChanged;
            InitActiveProgramInfoCallBackHandler();
            InitConnectionCallBackHandler();

            IsArcMode = _configManager.AppMode == EnumAppMode.ARCDevice;
            UpdateUI();
        }

        public void OnRemoteFittingDataChanged(object sender, FittingData data)
        {
            // Updates only when the child view model exists and the data asks for a settings
            // update. The remote zoom and direction are converted back to a status and applied
            // through the silent setter, so nothing is resent to the device and no tracking is
            // marked.
            if (_spatialConfiguratorViewModel != null & data.ShouldUpdateSettings)
            {
                var settings = data.Settings;
                var spatialConfigurator = settings.SpatialConfigurator;
                SpatialConfiguratorStatusIgnoringChangeCallback = DeviceSpatialConfiguratorFactory.MapSpatialConfiguratorStatus(
                    spatialConfigurator.Zoom, (string)spatialConfigurator.Direction);
            }
        }

        /// <summary>
        /// Restores the last saved state. The zoom falls back to the default when it is missing,
        /// while the direction is used as read, with no default.
        /// </summary>
        void InitSpatialConfigurator()
        {
            var zoomIfKeyExist = _localValueStoreService.ReadIntValue(Constants.LocalValueKey.DeviceSpatialConfiguratorZoom);
            var zoomDirection = _localValueStoreService.ReadStringValue(Constants.LocalValueKey.DeviceSpatialConfiguratorDirection);

            int zoom = zoomIfKeyExist ?? Constants.SpatialConfiguratorZoomDefaultValue;

            SpatialConfiguratorViewModel = new SpatialConfiguratorViewModelBuilder()
                .WithZoom(zoom)
                .WithDirection(zoomDirection)
                .WithDeviceAccess(_deviceAccess)
                .Build();

            var deviceZoom = new DeviceZoomBuilder().WithValue(zoom).Build();
            // Going through the silent setter shows the restored values without sending them, and
            // it writes them back to the store.
            SpatialConfiguratorStatusIgnoringChangeCallback = DeviceSpatialConfiguratorFactory.MapSpatialConfiguratorStatus(deviceZoom, zoomDirection);
        }

        /// <summary>
        /// Removing the handler before adding it keeps a single subscription even if this runs more
        /// than once for the same handler object. A missing handler is logged and skipped.
        /// </summary>
        void InitActiveProgramInfoCallBackHandler()
        {
            if (_callBackHandler == null)
            {
                Log.Error("BLE ActiveProgramInfo not set");
                return;
            }
            _callBackHandler.ActiveProgramInfoUpdate -= OnActiveProgramInfoUpdated;
            _callBackHandler.ActiveProgramInfoUpdate += OnActiveProgramInfoUpdated;
        }

        void InitConnectionCallBackHandler()
        {
            if (_bleConnectionCallback == null)
            {
                Log.Error("BLE Connection callback not set");
                return;
            }
            _bleConnectionCallback.OnFallBack -= OnFallBackInfoUpdated;
            _bleConnectionCallback.OnFallBack += OnFallBackInfoUpdated;
        }

        /// <summary>
        /// A Slnf of -1 is ignored. At SlnfSwitchedOffValue, the stored zoom and direction are both
        /// pushed through the sending setters and the slider; any other value re-applies only the
        /// stored direction. The status field itself is left unchanged here.
        /// </summary>
        public void OnActiveProgramInfoUpdated(object sender, ActiveProgramInfo activeProgramInfo)
        {
            if (activeProgramInfo.UserControl.Slnf != -1)
            {
                if (activeProgramInfo.UserControl.Slnf == SlnfSwitchedOffValue)
                {
                    //read values from local value store, because spatial configurator was switched off
                    var zoomIfKeyExist = _localValueStoreService.ReadIntValue(Constants.LocalValueKey.DeviceSpatialConfiguratorZoom);
                    var zoomDirection = _localValueStoreService.ReadStringValue(Constants.LocalValueKey.DeviceSpatialConfiguratorDirection);

                    int zoom = zoomIfKeyExist ?? Constants.SpatialConfiguratorZoomDefaultValue;

                    if (_spatialConfiguratorViewModel != null)
                    {
                        SpatialConfiguratorViewModel.Zoom = zoom;
                        SpatialConfiguratorViewModel.Direction = zoomDirection;
                    }

                    if (ConfiguratorSliderViewModel != null)
                    {
                        ConfiguratorSliderViewModel.Value = zoom;
                    }
                }
                else
                {
                    var zoomDirection = _localValueStoreService.ReadStringValue(Constants.LocalValueKey.DeviceSpatialConfiguratorDirection);
                    if (_spatialConfiguratorViewModel != null)
                    {
                        SpatialConfiguratorViewModel.Direction = zoomDirection;
                    }
                }
            }
        }

        /// <summary>
        /// Records the new ARC flag, refreshes slider visibility, then restores the stored zoom and
        /// direction through the silent setter. The stored zoom is read with .Value, so this throws
        /// InvalidOperationException if the key is missing.
        /// </summary>
        void OnFallBackInfoUpdated(object sender, bool isArcMode)
        {
            IsArcMode = isArcMode;
            UpdateUI();

            //read values from local value store, because spatial configurator was switched off
            var zoomIfKeyExist = _localValueStoreService.ReadIntValue(
                Constants.LocalValueKey.DeviceSpatialConfiguratorZoom);
            var zoomDirection = _localValueStoreService.ReadStringValue(
                Constants.LocalValueKey.DeviceSpatialConfiguratorDirection);

            var deviceZoom = new DeviceZoomBuilder().WithValue(zoomIfKeyExist.Value).Build();
            SpatialConfiguratorStatusIgnoringChangeCallback = 
                DeviceSpatialConfiguratorFactory.MapSpatialConfiguratorStatus(deviceZoom, zoomDirection);
        }

        /// <summary>
        /// Clearing the flag on arrival means only status changes made during this visit are
        /// tracked.
        /// </summary>
        public void NavigatedTo(BaseNavigationArgs arg)
        {
            _shouldTrackSpatialChange = false;
        }

        public void NavigateFrom(BaseNavigationArgs arg)
        {
            TrackSpatialConfiguratorChange();
        }

        /// <summary>
        /// Sends one action with the spatial configurator track id and no context data. The flag is
        /// not cleared here; the next NavigatedTo clears it.
        /// </summary>
        async void TrackSpatialConfiguratorChange()
        {
            if (_shouldTrackSpatialChange)
            {
                var trackableAction = new TrackableActionBuilder()
                    .WithId(TrackableSpatialConfiguratorChange.TrackId)
                    .Build();
                _userTrackingAndFilteringService.Track(trackableAction);
            }
        }
    }
}
