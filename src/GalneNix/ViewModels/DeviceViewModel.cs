/*
 * Connects a device page to a hearing device. It drives the volume, tinnitus, sound balance and TV
 * box volume sliders, a program/preset picker, a reset button and two info buttons. The
 * constructor subscribes to fitting, BLE, settings, lifecycle and journey events. The controls
 * themselves are built only when NavigatedTo finds a pending UI update, so every handler
 * null-checks the control view models. Values reported by the device are written into the sliders
 * while _lockManualRemoteFittingValueChangesAfterProgramPresetSwitch is set, which keeps them from
 * being sent back to the device. User slider moves are debounced and then sent. Program selections
 * are queued and go either down a classic path or down a 4-band equalizer path that ends in a
 * confirmation step.
 */
namespace GalneNix.ViewModels
{
    using System;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Text.RegularExpressions;
    using System.Threading.Tasks;
    using Autofac;
    using Telravio.Core;
    using Telravio.Core.Builder;
    using Telravio.Core.Logging;
    using Telravio.Core.Models;
    using Telravio.Core.MVVM;
    using Telravio.Core.MVVM.Services;
    using Telravio.Core.Navigation;
    using Telravio.Core.Notifications;
    using Telravio.Core.Notifications.ViewModels;
    using Telravio.Core.Patterns;
    using Telravio.Core.Services;
    using BluetoothLE.Core.BusinessLayer.DataStructures;
    using BluetoothLE.Core.BusinessLayer.DataStructures.ActiveProgramInfo;
    using BluetoothLE.Core.BusinessLayer.Communication;
    using BluetoothLE.Core.BusinessLayer.Manager;
    using Builder;
    using Foundation.Core.BusinessLayer.Commands;
    using Foundation.Core.BusinessLayer.DBManager;
    using Foundation.Core.BusinessLayer.Configuration;
    using Foundation.Core.BusinessLayer.DataStructures;
    using GalneNix.ApplicationLayer.BluetoothLE;
    using Enums;
    using Models;
    using Models.EventArgs;
    using MyHearing.Core;
    using Resources;
    using Services;
    using Services.Data;
    using ViewModels;
    using Views;

    /// <summary>
    /// The device view model.
    /// </summary>
    public class DeviceViewModel : BaseBadgeViewModel, INotificationSupport, INavigateable
    {
        /// <summary>
        /// The remote fitting data service.
        /// </summary>
        private readonly IRemoteFittingDataService _remoteFittingDataService;

        /// <summary>
        /// The journey data service.
        /// </summary>
        private readonly IJourneyLocalDataService _journeyLocalDataService;

        /// <summary>
        /// Refreshes journey data online after settings change. Its JourneyDataChanged event
        /// updates the badge and marks the controls for a rebuild.
        /// </summary>
        private readonly IJourneyDataService _journeyDataService;

        private readonly ILifeCycleService _lifeCycleService;

        /// <summary>
        /// Declared with the same interface as _hearingDeviceService but injected as a separate
        /// argument. Here it answers Bluetooth, 4-band equalizer mode and persistent-configuration
        /// questions.
        /// </summary>
        private readonly IHearingDeviceService _deviceSelectionService;

        private readonly IInAppNotificationService _inAppNotificationService;

        private readonly IDeviceAccess _deviceAccess;

        private readonly IBleNotificationCallbackHandler _callBackHandler;

        private readonly IConfigFileManager _configFileManager;

        private readonly IActiveProgramInfoManager _activeProgramInfoManager;

        private readonly IFoundationConfigurationManager _configurationManager;

        private readonly ITvBoxManager _tvBoxManager;

        private readonly IBleConnectionCallbackHandler _bleConnectionCallbackHandler;

        private readonly IProgramManager _programManager;

        /// <summary>
        /// Supplies the maximum and the default volume level for the volume slider when Bluetooth
        /// is enabled.
        /// </summary>
        private readonly FirmwareVolumeTuning _firmwareVolumeTuning;

        private ComboItemSelectionViewModel _programPresetSelectionViewModel;

        private SliderViewModel _volumeSliderViewModel;

        private readonly ILocalValueStoreService _localValueStoreService;

        private SliderViewModel _soundBalanceSliderViewModel;

        private SliderViewModel _tinnitusSliderViewModel;

        private SliderViewModel _tvBoxVolumeSliderViewModel;

        private ButtonViewModel _resetToDefaultsButtonViewModel;

        private InfoButtonViewModel _spatialConfiguratorInfoButtonViewModel;

        private readonly INavigationService<PropertyChangedHandlerBase> _navigationService;

        /// <summary>
        /// Starts as UpdatePending so the first NavigatedTo builds every control.
        /// JourneyDataChangeEvent sets it back to pending, and HandlePendingUiUpdateRequest clears
        /// it before rebuilding.
        /// </summary>
        private UiUpdateRequestStatus _uiUpdateRequestStatus = UiUpdateRequestStatus.UpdatePending;

        /// <summary>
        /// Pending debounce object for the volume slider. Null means no change is waiting. The send
        /// action sets it back to null, so the next slider move starts a new debounce.
        /// </summary>
        private TimeableValueChange _timeableVolumeValue;

        /// <summary>
        /// Pending debounce object for the tinnitus slider, following the same null/non-null rule
        /// as _timeableVolumeValue.
        /// </summary>
        private TimeableValueChange _timeableTinnitusValue;

        /// <summary>
        /// Pending debounce object for the TV box volume slider, following the same null/non-null
        /// rule as _timeableVolumeValue.
        /// </summary>
        private TimeableValueChange _timeableObleVolumeValue;

        /// <summary>
        /// Pending debounce object for the sound balance slider, following the same null/non-null
        /// rule as _timeableVolumeValue.
        /// </summary>
        private TimeableValueChange _timeableBalanceValue;

        private InfoButtonViewModel _tvBoxOnOffInfoButtonViewModel;

        /// <summary>
        /// Dispatch table for OnSettingsChanged. A change type that is not a key here is ignored
        /// without any UI work.
        /// </summary>
        private readonly System.Collections.Generic.Dictionary<SettingChangeType, Action<SettingChangedArgs>>
            _handleSettingChanged;

        /// <summary>
        /// Set to true while code writes device- or fitting-reported values into the sliders. Every
        /// slider value-changed handler returns early while it is true, so those writes are not
        /// sent back to the device as user changes.
        /// </summary>
        private bool _lockManualRemoteFittingValueChangesAfterProgramPresetSwitch;

        /// <summary>
        /// True by default. Code that sets ProgramPresetSelectionViewModel.SelectedItem
        /// programmatically sets it to false first, so the selection handler skips sending a
        /// program command. The handlers set it back to true afterwards.
        /// </summary>
        private bool _programChangeComingFromUi = true;

        /// <summary>
        /// Name of the first setting in the most recently loaded list, recorded by
        /// SelectedSettingAsync. SetSpatialConfiguratorVisibility compares setting names against it
        /// when no config file exists.
        /// </summary>
        private string _initialProgramName;

        /// <summary>
        /// The tracking flags are set once a debounced change has actually been sent, or once a
        /// program selection has been handled. NavigatedTo clears them and NavigateFrom reports
        /// them.
        /// </summary>
        private bool _shouldTrackVolumeChange;

        private bool _shouldTrackProgramChange;

        private bool _shouldTrackBalanceChange;

        /// <summary>
        /// Program number last taken from active program info. It selects the program used to
        /// convert sound balance between the device scale and the slider scale, in both directions.
        /// </summary>
        private int _currentProgramNumber;
       
        private readonly ICommandFactoryService _commandFactoryService;

        private readonly IHearingDeviceService _hearingDeviceService;

        private readonly IUserTrackingAndFilteringService _userTrackingService;

        private readonly ISettingsService _settingsService;

        private readonly IUiThreadProviderService _uiThreadProviderService;

        private readonly ICommandExecutionService _commandExecutionService;

        private readonly CommandUtils _commandUtils;

        /// <summary>
        /// Resolved from the container each time a balance value is sent while no programs are
        /// known.
        /// </summary>
        private SoundBalanceUtils _balanceUtils;

        public ComboItemSelectionViewModel ProgramPresetSelectionViewModel
        {
            get => _programPresetSelectionViewModel;
            set => SetValue(ref _programPresetSelectionViewModel, value, nameof(ProgramPresetSelectionViewModel));
        }

        public SliderViewModel VolumeSliderViewModel
        {
            get => _volumeSliderViewModel;
            set => SetValue(ref _volumeSliderViewModel, value, nameof(VolumeSliderViewModel));
        }

        public SliderViewModel SoundBalanceSliderViewModel
        {
            get => _soundBalanceSliderViewModel;
            set => SetValue(ref _soundBalanceSliderViewModel, value, nameof(SoundBalanceSliderViewModel));
        }

        public SliderViewModel TinnitusSliderViewModel
        {
            get => _tinnitusSliderViewModel;
            set => SetValue(ref _tinnitusSliderViewModel, value, nameof(TinnitusSliderViewModel));
        }

        public SliderViewModel TvBoxVolumeSliderViewModel
        {
            get => _tvBoxVolumeSliderViewModel;
            set => SetValue(ref _tvBoxVolumeSliderViewModel, value, nameof(TvBoxVolumeSliderViewModel));
        }

        public ButtonViewModel ResetToDefaultsButtonViewModel
        {
            get => _resetToDefaultsButtonViewModel;
            set => SetValue(ref _resetToDefaultsButtonViewModel, value, nameof(ResetToDefaultsButtonViewModel));
        }

        public InfoButtonViewModel SpatialConfiguratorInfoButtonViewModel
        {
            get => _spatialConfiguratorInfoButtonViewModel;
            set => SetValue(
                ref _spatialConfiguratorInfoButtonViewModel,
                value,
                nameof(SpatialConfiguratorInfoButtonViewModel));
        }

        public InfoButtonViewModel TvBoxOnOffInfoButtonViewModel
        {
            get => _tvBoxOnOffInfoButtonViewModel;
            set => SetValue(
                ref _tvBoxOnOffInfoButtonViewModel,
                value,
                nameof(TvBoxOnOffInfoButtonViewModel));
        }

        /// <summary>
        /// Counts four-band tracking events. A count of 1 is reported as "first" and anything
        /// higher as "repeat". It is reset to 0 after a "Yes" and on NavigateFrom.
        /// </summary>
        public int CountTrackLog { get; set; }

        /// <summary>
        /// Initializes a new instance of the DeviceViewModel class.
        /// </summary>
        /// <param name="localValueStoreService">
        /// The local value store service.
        /// </param>
        /// <param name="navigationService">
        /// The navigation service.
        /// </param>
        /// <param name="commandFactoryService">
        /// The command factory service.
        /// </param>
        /// <param name="remoteFittingDataService"></param>
        /// <param name="journeyLocalDataService"></param>
        /// <param name="hearingDeviceService"></param>
        /// <param name="userTrackingService"></param>
        /// <param name="settingsService"></param>
        /// <param name="uiThreadProviderService"></param>
        /// <param name="journeyDataService"></param>
        /// <param name="lifeCycleService"></param>
        /// <param name="deviceSelectionService"></param>
        /// <param name="inAppNotificationService"></param>
        /// <param name="commandExecutionService"></param>
        /// <param name="deviceAccess"></param>
        /// <param name="configFileManager"></param>
        /// <param name="callBackHandler"></param>
        /// <param name="activeProgramInfoManager"></param>
        /// <param name="configurationManager"></param>
        /// <param name="tvBoxManager"></param>
        /// <param name="bleConnectionCallbackHandler"></param>
        /// <param name="programManager"></param>
        /// <param name="commandUtils"></param>
        /// <param name="firmwareVolumeTuning"></param>
        public DeviceViewModel(
            ILocalValueStoreService localValueStoreService,
            INavigationService<PropertyChangedHandlerBase> navigationService,
            ICommandFactoryService commandFactoryService,
            IRemoteFittingDataService remoteFittingDataService,
            IJourneyLocalDataService journeyLocalDataService,
            IHearingDeviceService hearingDeviceService,
            IUserTrackingAndFilteringService userTrackingService,
            ISettingsService settingsService,
            IUiThreadProviderService uiThreadProviderService,
            IJourneyDataService journeyDataService,
            ILifeCycleService lifeCycleService,
            IHearingDeviceService deviceSelectionService,
            IInAppNotificationService inAppNotificationService,
            ICommandExecutionService commandExecutionService,
            IDeviceAccess deviceAccess,
            IConfigFileManager configFileManager,
            IBleNotificationCallbackHandler callBackHandler,
            IActiveProgramInfoManager activeProgramInfoManager,
            IFoundationConfigurationManager configurationManager,
            ITvBoxManager tvBoxManager,
            IBleConnectionCallbackHandler bleConnectionCallbackHandler,
            IProgramManager programManager,
            CommandUtils commandUtils,
            FirmwareVolumeTuning firmwareVolumeTuning)
        {
            // The locator creates notification builders for the video-call notifications.
            _locator = App.Locator;

            _commandExecutionService = commandExecutionService;
            _uiThreadProviderService = uiThreadProviderService;
            _settingsService = settingsService;
            _userTrackingService = userTrackingService;
            _hearingDeviceService = hearingDeviceService;
            _commandFactoryService = commandFactoryService;
            _navigationService = navigationService;
            _localValueStoreService = localValueStoreService;
            _remoteFittingDataService = remoteFittingDataService;
            _journeyLocalDataService = journeyLocalDataService;
            _journeyDataService = journeyDataService;
            _lifeCycleService = lifeCycleService;
            _deviceSelectionService = deviceSelectionService;
            _inAppNotificationService = inAppNotificationService;
            _deviceAccess = deviceAccess;
            _configFileManager = configFileManager;
            _callBackHandler = callBackHandler;
            _activeProgramInfoManager = activeProgramInfoManager;
            _configurationManager = configurationManager;
            _tvBoxManager = tvBoxManager;
            _bleConnectionCallbackHandler = bleConnectionCallbackHandler;
            _programManager = programManager;
            _commandUtils = commandUtils;
            _firmwareVolumeTuning = firmwareVolumeTuning;
            // Event subscriptions are made before any control exists. The controls are built later
            // by InitUi on the first NavigatedTo, so handlers that fire before then see null
            // slider and button view models.
            InitRemoteFittingService();

            InitActiveProgramInfoCallBackHandler();

            InitBondedDeviceInfoCallBackHandler();

            InitFallBackInfoCallBackHandler();

            Title = AppResources.CaptionDevice;

            // Only Add, Update and Reset changes are handled, and each one is routed to its own
            // method.
            _handleSettingChanged =
                new System.Collections.Generic.Dictionary<SettingChangeType, Action<SettingChangedArgs>>
                {
                    {
                        SettingChangeType.Add,
                        OnSettingAdded
                    },
                    {
                        SettingChangeType.Update,
                        OnSettingUpdated
                    },
                    {
                        SettingChangeType.Reset,
                        OnSettingResetted
                    }
                };

            // Removing the handler before adding it keeps at most one subscription of this handler
            // on this instance.
            _settingsService.ShowInAppNotification -= OnShowInAppNotification;
            _settingsService.ShowInAppNotification += OnShowInAppNotification;

            _settingsService.ApplyStoredSetting -= OnApplyStoredSetting;
            _settingsService.ApplyStoredSetting += OnApplyStoredSetting;

            // Resume and Initialized lifecycle events trigger a check for new settings and a
            // journey refresh.
            RegisterForLifeCycleService();

            // Journey changes update the badge and force the controls to be rebuilt on the next
            // navigation to the page.
            RegisterForJourneyDataChange();
        }

        private void RegisterForJourneyDataChange()
        {
            _journeyDataService.JourneyDataChanged -= JourneyDataChangeEvent;
            _journeyDataService.JourneyDataChanged += JourneyDataChangeEvent;
        }

        /// <summary>
        /// Sets the badge from the journey's unread interactions on the UI thread and marks the UI
        /// update as pending, so the next NavigatedTo runs InitUi again. The device name text is
        /// recomputed separately on the main thread.
        /// </summary>
        private void JourneyDataChangeEvent(object sender, Journey journey)
        {
            _uiThreadProviderService.ExecuteOnUiThread(() =>
            {
                BadgeCount = journey.UnreadSettingInteractions;
                _uiUpdateRequestStatus = UiUpdateRequestStatus.UpdatePending;
            });
            Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
            {
                DeviceText = UpdateDeviceNameText();
            });
            
        }

        private void RegisterForLifeCycleService()
        {
            _lifeCycleService.OnLifeCycleEvent -= LifeCycleEventRaised;
            _lifeCycleService.OnLifeCycleEvent += LifeCycleEventRaised;
        }

        /// <summary>
        /// Builds every control on the main thread. The order matters. The tinnitus slider must
        /// exist before InitProgramPresetSelection reaches InitSettingsList, which sets the
        /// slider's visibility. InitProgramPresetSelection and InitSoundBalanceSlider are async
        /// void, so their work after the first await can finish after the later Init calls have
        /// returned.
        /// </summary>
        private void InitUi()
        {
            Xamarin.Forms.Device.BeginInvokeOnMainThread(
                () =>
                    {
                        InitTvBoxOnOffButton();
                        InitSpatialConfiguratorViewModel();
                        InitTinnitusSlider(false);
                        InitProgramPresetSelection();
                        InitResetToDefaultButton();
                        InitVolumeSlider();
                        InitSoundBalanceSlider();
                        InitTvBoxVolumeSlider();
                    });
        }

        /// <summary>
        /// Without a fitting service the page never receives fitting data changes; the missing
        /// dependency is only logged.
        /// </summary>
        private void InitRemoteFittingService()
        {
            if (_remoteFittingDataService == null)
            {
                Log.Error("Dependency not set");
                return;
            }

            _remoteFittingDataService.FittingDataChanged -= OnRemoteFittingDataChanged;
            _remoteFittingDataService.FittingDataChanged += OnRemoteFittingDataChanged;
        }

        /// <summary>
        /// Subscribes to active program reports from the BLE callback handler. If the handler is
        /// missing, it only logs.
        /// </summary>
        private void InitActiveProgramInfoCallBackHandler()
        {
            if (_callBackHandler == null)
            {
                Log.Error("BLE ActiveProgramInfo not set");
                return;
            }
            _callBackHandler.ActiveProgramInfoUpdate -= OnActiveProgramInfoUpdated;
            _callBackHandler.ActiveProgramInfoUpdate += OnActiveProgramInfoUpdated;
        }

        /// <summary>
        /// Subscribes to bonded-device info from the same BLE callback handler, with the same
        /// log-and-skip rule when it is missing.
        /// </summary>
        private void InitBondedDeviceInfoCallBackHandler()
        {
            if (_callBackHandler == null)
            {
                Log.Error("Bonded Device Info error");
                return;
            }
            _callBackHandler.BondedDeviceInfoUpdated -= OnBondedDeviceInfoUpdated;
            _callBackHandler.BondedDeviceInfoUpdated += OnBondedDeviceInfoUpdated;
        }

        /// <summary>
        /// Subscribes to fallback (acoustic mode) changes. A missing connection handler is logged
        /// as a message, not as an error.
        /// </summary>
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
        /// Updates the controls with the latest active program info of the hearing instrument.
        /// </summary>
        private async void UpdateTheControlsForBtEnabledDevices()
        {
            // Replays the cached latest active program info through OnActiveProgramInfoUpdated as
            // if the device had just reported it. When nothing is cached for the paired side,
            // nothing changes.
            var activeProgramInfo = await GetLatestActiveProgramInfo();

            if (activeProgramInfo != null)
            {           
                OnActiveProgramInfoUpdated(this, activeProgramInfo);
            }
        }

        /// <summary>
        /// Reads the badge count from the locally cached journey. If the service or its journey is
        /// null, the badge keeps its current value.
        /// </summary>
        private void UpdateBadge()
        {
            if (_journeyLocalDataService == null)
            {
                return;
            }

            var journey = _journeyLocalDataService.DataItem;
            if (journey == null)
            {
                return;
            }

            BadgeCount = journey.UnreadSettingInteractions;
        }

        #region RemoteFitting

        /// <summary>
        /// Fitting data equal to its type's default is rejected with a log entry. In Bluetooth app
        /// mode this handler does nothing more. In any other mode it first selects the setting
        /// named by the data's link, then writes the volume, tinnitus and balance values silently.
        /// </summary>
        public async void OnRemoteFittingDataChanged(object sender, FittingData data)
        {
            if (Equals(data, default(FittingData)))
            {
                Log.Error("Got invalid fitting data");
                return;
            }

            if (_configurationManager.AppMode != EnumAppMode.Bluetooth)
            {
                await SetCurrentlySelectedSetting(new ApiLink(data.Link));
                UpdateSilentlyRemoteFittingValues(data.Settings);
                return;
            }
        }

        /// <summary>
        /// Only a switch into acoustic mode changes anything: it hides the TV box switch and the TV
        /// box volume slider. A switch out of acoustic mode leaves them as they are.
        /// </summary>
        private void OnFallBackInfoUpdated(object sender, bool isAcousticMode)
        {
            if (!isAcousticMode || TvBoxOnOffInfoButtonViewModel == null)
            {
                return;
            }

            TvBoxOnOffInfoButtonViewModel.IsVisible = false;
            TvBoxVolumeSliderViewModel.IsVisible = false;
        }

        /// <summary>
        /// Runs only on iOS, once bonded-device info has arrived and the TV box button exists.
        /// Visibility and switch state are copied from the TV box manager, and streaming is then
        /// started or stopped to match the switch.
        /// </summary>
        private async void OnBondedDeviceInfoUpdated(object sender, bool isBondedDeviceInfoReceived)
        {
            if (TvBoxOnOffInfoButtonViewModel != null && isBondedDeviceInfoReceived
                && Xamarin.Forms.Device.OS == Xamarin.Forms.TargetPlatform.iOS)
            {
                TvBoxOnOffInfoButtonViewModel.IsVisible = _tvBoxManager.IsTvBoxAvailable();
                TvBoxOnOffInfoButtonViewModel.IsSwitchOn = _tvBoxManager.IsStreamingActive();
                UpdateTvBoxVolumeSliderVisibility(TvBoxOnOffInfoButtonViewModel.IsSwitchOn);

                if (TvBoxOnOffInfoButtonViewModel.IsSwitchOn)
                {
                    _tvBoxManager.StartStreaming();
                }
                else
                {
                    _tvBoxManager.StopStreaming();
                }
            }
        }

        /// <summary>
        /// Applies a device report to the controls. Slider writes happen under the lock flag so
        /// they are not echoed back to the device. After that, the picker is moved to the reported
        /// program index, the device's four gain bands are copied into that setting's data, and
        /// spatial configurator and tinnitus visibility are refreshed. Exceptions in the program
        /// part are logged, not rethrown.
        /// </summary>
        public async void OnActiveProgramInfoUpdated(object sender, ActiveProgramInfo activeProgramInfo)
        {
            if (activeProgramInfo == null)
            {
                return;
            }

            _lockManualRemoteFittingValueChangesAfterProgramPresetSwitch = true;

            if (VolumeSliderViewModel != null)
            {
                VolumeSliderViewModel.Value = activeProgramInfo.UserControl.CurrentVcPosition;
            }

            if (TinnitusSliderViewModel != null)
            {
                TinnitusSliderViewModel.Value = activeProgramInfo.UserControl.TinnitusVc;
            }

            // The TV box controls are hidden only when the manager reports no TV box and the
            // device says it is streaming from ASLSineaudio.
            if (TvBoxOnOffInfoButtonViewModel != null && !_tvBoxManager.IsTvBoxAvailable())
            {
                if (activeProgramInfo.AudioStreamingSource != null &&
                        activeProgramInfo.AudioStreamingSource.AudioStreamingSourceValue ==
                        EnumAudioStreamingSource.ASLSineaudio)
                {
                    TvBoxOnOffInfoButtonViewModel.IsSwitchOn = false;
                    TvBoxOnOffInfoButtonViewModel.IsVisible = false;
                    UpdateTvBoxVolumeSliderVisibility(false);
                }
            }

            if (SoundBalanceSliderViewModel != null)
            {
                // Raw device balance is used unless programs are known. When they are, it is
                // converted to the slider scale with the current program's sound control shape. If
                // that program is not found, the raw value is kept.
                var soundBalance = activeProgramInfo.UserControl.SoundBalance;
                if (_programManager.GetPrograms().Count > 0)
                {
                    _currentProgramNumber = activeProgramInfo.UserControl.CurrentProgram;
                    soundBalance = GetSoundBalanceSliderValueOfCurrentProgram(soundBalance) ?? soundBalance;
                }
                SoundBalanceSliderViewModel.Value = soundBalance;
            }

            // The lock is released before the picker is touched. The program selection below goes
            // through its own flag, _programChangeComingFromUi.
            _lockManualRemoteFittingValueChangesAfterProgramPresetSwitch = false;

            try
            {
                int currentProgramNumber = activeProgramInfo.UserControl.CurrentProgram;

                // The program number is used as an index into the picker items. For example, with
                // 3 items, program 2 selects the third item, while program 3 leaves the selection
                // unchanged.
                if (ProgramPresetSelectionViewModel != null && ProgramPresetSelectionViewModel.Items.Count > currentProgramNumber)
                {
                    Setting newSetting = ProgramPresetSelectionViewModel.Items.ElementAt(currentProgramNumber);
                    if (!Equals(ProgramPresetSelectionViewModel.SelectedItem, newSetting))
                    {
                        // Marks the coming selection as device-driven, so the selection callback
                        // registered in InitSettingsList does not send a program command back.
                        _programChangeComingFromUi = false;
                        ProgramPresetSelectionViewModel.SelectedItem = newSetting;
                    }

                    // Update the equalizer values of the current setting
                    var settingSettingsData = newSetting.Data;
                    // Overwrites the equalizer values stored on the selected Setting object itself
                    // with the gains the device reports for bands 1 to 4.
                    settingSettingsData.Equalizer1 = new DeviceBandEqualizer(activeProgramInfo.TeleAudiology.GainBand1);
                    settingSettingsData.Equalizer2 = new DeviceBandEqualizer(activeProgramInfo.TeleAudiology.GainBand2);
                    settingSettingsData.Equalizer3 = new DeviceBandEqualizer(activeProgramInfo.TeleAudiology.GainBand3);
                    settingSettingsData.Equalizer4 = new DeviceBandEqualizer(activeProgramInfo.TeleAudiology.GainBand4);

                    UpdateSpatialConfiguratorVisibility(newSetting);

                    // Tinnitus visibility is overridden only for wireless programs. It then
                    // follows the program's tinnitus masker capability.
                    Foundation.Core.BusinessLayer.DataStructures.Program program = AppContainer.Container.Resolve<IProgramManager>().GetProgram(activeProgramInfo.UserControl.CurrentProgram);
                    if (program != null && program.ProgramType == ProgramType.wireless)
                    {
                        newSetting.TinnitusEnabled = program.TinitusMaskerVcAvailable;
                        SetTinnitusSliderVisible(program.TinitusMaskerVcAvailable);
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Message("Exception : " + ex);
            }
        }

        /// <summary>
        /// The spatial configurator is visible only when the selected program has the localized
        /// Universal name, has program number 0, and the config file reports IntelliLook as
        /// available. A null setting or a missing config file hides it. Any exception is logged and
        /// the visibility is left unchanged.
        /// </summary>
        private void UpdateSpatialConfiguratorVisibility(ISetting selectedProgram)
        {
            try
            {
                var visibility = false;
                ConfigFile file = _configFileManager.GetConfigFile();

                if (selectedProgram != null)
                {
                    var universalName = AppResources.UNIVERSAL;
                    if (universalName == selectedProgram.Name && selectedProgram.ProgramNumber == 0)
                    {
                        if (file != null)
                        {
                            visibility = file.IntelliLookAvailable;
                        }
                        else
                        {
                            visibility = false;
                        }
                    }
                    else
                    {
                        visibility = false;
                    }
                }

                if (SpatialConfiguratorInfoButtonViewModel != null)
                {
                    SpatialConfiguratorInfoButtonViewModel.IsVisible = visibility;
                }
            }
            catch (Exception ex)
            {
                Log.Message("Exception : " + ex);
            }
        }

        /// <summary>
        /// Looks up the setting behind a fitting link. If the link resolves to nothing, the
        /// controls are left as they are. Tinnitus and spatial visibility are refreshed even when
        /// the setting is already selected. Only a different setting is pushed into the picker, as
        /// a non-UI change, followed by an online journey refresh.
        /// </summary>
        private async Task SetCurrentlySelectedSetting(ApiLink settingLink)
        {
            if (ProgramPresetSelectionViewModel == null)
            {
                return;
            }

            Setting currentSelectedItem = ProgramPresetSelectionViewModel.SelectedItem;

            Maybe<ISetting> possibleSetting = await _settingsService.FindAsync((string) settingLink);
            if (!possibleSetting)
            {
                return;
            }

            var foundSetting = possibleSetting.Object;

            SetTinnitusSliderVisible(foundSetting.TinnitusEnabled);
            await SetSpatialConfiguratorVisibility(foundSetting);

            if (Equals(currentSelectedItem, foundSetting))
            {
                return;
            }

            _programChangeComingFromUi = false;
            ProgramPresetSelectionViewModel.SelectedItem = foundSetting as Setting;

            await _journeyDataService.GetJourneyDataOnlineAsync();
        }

        /// <summary>
        /// Writes fitting-reported values into the sliders without sending them back. Volume and
        /// tinnitus rely on the lock flag. The balance slider additionally has
        /// DoNotCallOnValueChanged set around its write, so its change callback is not invoked at
        /// all.
        /// </summary>
        private void UpdateSilentlyRemoteFittingValues(DeviceSettings settings)
        {
            _lockManualRemoteFittingValueChangesAfterProgramPresetSwitch = true;

            if (VolumeSliderViewModel != null)
            {
                VolumeSliderViewModel.Value = (int) settings.Volume;
            }

            if (TinnitusSliderViewModel != null)
            {
                TinnitusSliderViewModel.Value = (int) settings.Tinnitus;
            }

            if (_soundBalanceSliderViewModel != null)
            {
                _soundBalanceSliderViewModel.DoNotCallOnValueChanged = true;
                _soundBalanceSliderViewModel.Value = settings.Balance.Value;
                _soundBalanceSliderViewModel.DoNotCallOnValueChanged = false;
            }

            _lockManualRemoteFittingValueChangesAfterProgramPresetSwitch = false;
        }

        #region SpatialConfiguratorButton

        /// <summary>
        /// The init TvBox Button View Model.
        /// </summary>
        private void InitTvBoxOnOffButton()
        {
            // The switch command receives the new switch state as a boxed bool, and a null
            // parameter is ignored. Streaming starts only when the switch is on and a TV box is
            // available; otherwise it is stopped. The button's switch state and the TV box volume
            // slider's visibility then follow the requested state.
            var infobuttonText = AppResources.DevicePageTvBoxSwitch;
            Action<object> onPressedAction = obj =>
            {
                if (obj == null)
                {
                    return;
                }

                var switchOn = (bool) obj;

                if (switchOn && _tvBoxManager.IsTvBoxAvailable())
                {
                    _tvBoxManager.StartStreaming();
                }
                else
                {
                    _tvBoxManager.StopStreaming();
                }

                if (TvBoxOnOffInfoButtonViewModel != null)
                {
                    TvBoxOnOffInfoButtonViewModel.IsSwitchOn = switchOn;
                }

                UpdateTvBoxVolumeSliderVisibility(switchOn);                
            };

            var visibility = !_deviceAccess.IsAcousticMode && _tvBoxManager.IsTvBoxAvailable();
            var visibleCommand = new Services.FormsCommandFactoryService().Create(onPressedAction);

            TvBoxOnOffInfoButtonViewModel = new InfoButtonViewModelBuilder().WithTitle(infobuttonText)
                .WithImageSource("tv_small.png").WithInfoButtonType(InfoButtonType.Switch).WithCommand(visibleCommand)
                .WithVisibility(false) // initially always hidden as tv box support is not known at this point in time
                .IsSwitchOn(_tvBoxManager.IsStreamingActive())
                .Build();
        }

        /// <summary>
        /// The init spatial configurator view model.
        /// </summary>
        private void InitSpatialConfiguratorViewModel()
        {
            // Without a command factory the button is never created, and later visibility updates
            // skip it because they null-check it.
            if (_commandFactoryService == null)
            {
                return;
            }

            var text = AppResources.DevicePageSpatialConfiguratorTitle;
            var navigateCommand = _commandFactoryService.Create(NavigateToSpatialConfiguratorPage);

            SpatialConfiguratorInfoButtonViewModel = new InfoButtonViewModelBuilder().WithTitle(text)
                .WithCommand(navigateCommand).WithImageSource("table_spatial.png").WithVisibility(false)
                .WithInfoButtonType(InfoButtonType.Navigating).Build();
        }

        private bool IsSpatialConfiguratorVisibleDueToIntelliZoom()
        {
            return _hearingDeviceService.IntelliZoomEnabled;
        }

        /// <summary>
        /// The navigate to spatial configurator page.
        /// </summary>
        private void NavigateToSpatialConfiguratorPage()
        {
            // Creates the spatial configurator page view model and navigates to it with push
            // navigation.
            var viewModel = CreateViewModel<SpatialConfiguratorPageViewModel>();
            _navigationService.Navigate(viewModel);
        }

        /// <summary>
        /// The init tinnitus slider.
        /// </summary>
        /// <param name="isVisible">
        /// The is visible.
        /// </param>
        private void InitTinnitusSlider(bool isVisible)
        {
            // The tinnitus slider runs from 0 to 15. Its start value is the stored tinnitus value,
            // or the middle value if none is stored. The isVisible argument is combined with
            // remote fitting availability.
            var value = GetTinnitusValue();
            var title = AppResources.DevicePageTinnitusSliderTitle;

            TinnitusSliderViewModel = new SliderViewModelBuilder().WithMinValue(0)
                .WithMaxValue(15)
                .WithStepSize(Constants.TinnitusSliderStepSize)
                .WithValue(value)
                .WithOnValueChanged(OnTinnitusValueChanged)
                .WithDecreaseImageSource(Constants.DecreaseVolumeImageSource)
                .WithIncreaseImageSource(Constants.IncreaseVolumeImageSource).WithTitle(title)
                .WithCommandFactory(_commandFactoryService).Build();

            UpdateTinnitusSliderVisiblity(isVisible);
        }

        /// <summary>
        /// Debounces tinnitus changes. The first move after an idle period creates a
        /// TimeableValueChange, and later moves only update its value. When its action runs, the
        /// value is rounded, stored, sent as a tinnitus command, and the field is cleared. For
        /// example, moves to 3.4, 4.6 and 5.2 with a single pending object lead to one send of 5.
        /// </summary>
        private void OnTinnitusValueChanged(double newValue)
        {
            if (_lockManualRemoteFittingValueChangesAfterProgramPresetSwitch)
            {
                return;
            }

            if (_timeableTinnitusValue == null)
            {
                Action<double> valueAction = valueToSet =>
                {
                    var value = GetRoundedIntegerForDouble(valueToSet);

                    _localValueStoreService.StoreIntValue(Constants.LocalValueKey.DeviceTinnitusValue, value);
                    _deviceAccess.SendTinnitusVolumeCommand(value);
                    _timeableTinnitusValue = null;
                };

                var args = new TimeableValueChangeArgsBuilder()
                    .WithLastValue(newValue)
                    .WithMillisecondsToWait(TimeableValueChange.IntervalInMillisecondsToProcessValueAfterLastChangeForSliders)
                    .WithOnSetValue(valueAction)
                    .Build();
                _timeableTinnitusValue = new TimeableValueChange(args);
            }
            else
            {
                _timeableTinnitusValue.UpdateValue(newValue);
            }
        }

        /// <summary>
        /// Debounces the TV box volume slider in the same way as tinnitus. The rounded value is
        /// stored under its own key and sent with mute switched off.
        /// </summary>
        private void OnObleVolumeValueChanged(double newValue)
        {
            if (_lockManualRemoteFittingValueChangesAfterProgramPresetSwitch)
            {
                return;
            }

            if (_timeableObleVolumeValue == null)
            {
                Action<double> valueAction = valueToSet =>
                {
                    var value = GetRoundedIntegerForDouble(valueToSet);

                    _localValueStoreService.StoreIntValue(Constants.LocalValueKey.DeviceObleVolumeValue, value);
                    _deviceAccess.SendObleVolumeCommand(value, EnumObleMuteState.MuteOff);
                    _timeableObleVolumeValue = null;
                };

                var args = new TimeableValueChangeArgsBuilder()
                    .WithLastValue(newValue)
                    .WithMillisecondsToWait(TimeableValueChange.IntervalInMillisecondsToProcessValueAfterLastChangeForSliders)
                    .WithOnSetValue(valueAction)
                    .Build();
                _timeableObleVolumeValue = new TimeableValueChange(args);
            }
            else
            {
                _timeableObleVolumeValue.UpdateValue(newValue);
            }
        }

        /// <summary>
        /// Fetches the value saved for the settings item item with key of <see cref="Constants.LocalValueKey.DeviceTinnitusValue"/>
        /// </summary>
        /// <returns>Returns <c>DeviceTinnitus.TinnitusSliderMiddleValue</c> when no value set.</returns>
        public int GetTinnitusValue()
            =>
                GetIntValueFromLocalStorage(
                    Constants.LocalValueKey.DeviceTinnitusValue,
                    DeviceTinnitus.TinnitusSliderMiddleValue);

        /// <summary>
        /// The maximum volume level is 16 unless Bluetooth is enabled, in which case the firmware
        /// tuning decides. The slider is shown only when remote fitting is enabled.
        /// </summary>
        private void InitVolumeSlider()
        {
            if (_hearingDeviceService == null)
            {
                return;
            }

            var value = GetVolumeValue();

            var title = AppResources.DevicePageVolumeSliderTitle;

            var visibility = IsRemoteFittingEnabled();

            int maxVolLevel = 16;
            if (_deviceSelectionService.BluetoothEnabled)
            {
                maxVolLevel = _firmwareVolumeTuning.GetMaxVolumeLevel();
            }
            VolumeSliderViewModel = new SliderViewModelBuilder().WithDecreaseImageSource(Constants.DecreaseVolumeImageSource)
                .WithIncreaseImageSource(Constants.IncreaseVolumeImageSource)
                .WithMinValue(0)
                .WithMaxValue(maxVolLevel)                
                .WithStepSize(Constants.VolumeSliderStepSize)
                .WithValue(value)
                .WithOnValueChanged(OnVolumeValueChanged)
                .WithTitle(title)
                .WithVisibility(visibility)
                .WithCommandFactory(_commandFactoryService)
                .Build();
        }

        /// <summary>
        /// A stored volume always wins. Without one, the default is the mute-scale middle value, or
        /// the firmware's default level when Bluetooth is enabled.
        /// </summary>
        private int GetVolumeValue()
        {
            int defaultValue = DeviceVolume.VolumeWithMuteMiddleValue;
            if (_deviceSelectionService.BluetoothEnabled)
            {
                defaultValue = _firmwareVolumeTuning.GetMedialVolumeLevel();
                
            }
            
            return GetIntValueFromLocalStorage( Constants.LocalValueKey.DeviceVolumeValue, defaultValue);
        }

        /// <summary>
        /// Inits the sound balance slider.
        /// </summary>
        private async void InitSoundBalanceSlider()
        {
            var decreaseExplanationText = AppResources.SoundBalanceSofter;
            var increaseExplanationText = AppResources.SoundBalanceSharper;
            var title = AppResources.AdvancedViewSliderTitle;

            var visibility = IsRemoteFittingEnabled() && _hearingDeviceService.SoundBalanceEnabled;
            var value = await GetBalanceValue();

            SoundBalanceSliderViewModel = new SliderViewModelBuilder().WithMinValue(Constants.BalanceMinValue)
                .WithMaxValue(
                Constants.BalanceMaxValue).WithStepSize(Constants.BalanceSliderStepSize).WithVisibility(visibility)
                .WithDecreaseImageSource(Constants.DecreaseSoundBalanceImageSource)
                .WithIncreaseImageSource(Constants.IncreaseSoundBalanceImageSource).WithValue(value)
                .WithOnValueChanged(OnBalanceChanged).WithDecreaseExplanationText(decreaseExplanationText)
                .WithIncreaseExplanationText(increaseExplanationText).WithTitle(title)
                .WithCommandFactory(_commandFactoryService).Build();
        }

        /// <summary>
        /// The device's sound balance on the slider scale of the current program; null for a program the app does not know.
        /// </summary>
        private int? GetSoundBalanceSliderValueOfCurrentProgram(int soundBalance)
        {
            // Converts a raw device balance to the slider scale using the sound control shape of
            // program _currentProgramNumber. Returns null when the program manager does not know
            // that program.
            var currentProgram = _programManager.GetProgram(_currentProgramNumber);
            return currentProgram == null ? (int?)null : _commandUtils.GetSoundBalanceSliderValue(soundBalance, currentProgram.SoundControlShape);
        }

        /// <summary>
        /// Chooses the starting balance in this order: the device's latest report converted to the
        /// slider scale (only when programs are known), then the stored value, then
        /// DeviceBalance.BalanceDefaultValue. As a side effect, it updates _currentProgramNumber
        /// from the report.
        /// </summary>
        private async Task<int> GetBalanceValue()
        {
            var balanceValue = _localValueStoreService.ReadIntValue(
                   Constants.LocalValueKey.DeviceBalanceValue);

            if (_programManager.GetPrograms().Count > 0)
            {
               var activeProgramInfo = await GetLatestActiveProgramInfo();

                if (activeProgramInfo != null)
                {
                    var soundBalance = activeProgramInfo.UserControl.SoundBalance;
                    _currentProgramNumber = activeProgramInfo.UserControl.CurrentProgram;
                    balanceValue = GetSoundBalanceSliderValueOfCurrentProgram(soundBalance) ?? balanceValue;
                }
            }

            if (balanceValue == null)
            {
                balanceValue = DeviceBalance.BalanceDefaultValue;
            }

            return balanceValue.Value;
        }

        /// <summary>
        /// The TV box volume slider starts hidden and always starts at the same fixed value. It
        /// becomes visible through UpdateTvBoxVolumeSliderVisibility when streaming is switched on.
        /// </summary>
        private void InitTvBoxVolumeSlider()
        {
            if (_hearingDeviceService == null)
            {
                return;
            }

            int value = 9; //middle value
            var title = AppResources.DevicePageTvBoxVolumeSliderTitle;
           
            TvBoxVolumeSliderViewModel = new SliderViewModelBuilder().WithDecreaseImageSource(Constants.DecreaseVolumeImageSource)
                .WithIncreaseImageSource(Constants.IncreaseVolumeImageSource)
                .WithMinValue(Constants.TvBoxVolumeMinValue)
                .WithMaxValue(Constants.TvBoxVolumeMaxValue) 
                .WithStepSize(Constants.VolumeSliderStepSize)
                .WithValue(value)
                .WithOnValueChanged(OnObleVolumeValueChanged)
                .WithTitle(title)
                .WithVisibility(false)
                .WithCommandFactory(_commandFactoryService)
                .Build();            

        }
        /// <summary>
        /// The getter below ignores this field and recomputes the text every time. The setter only
        /// stores it and raises the change notification.
        /// </summary>
        private string _deviceText;

        public string DeviceText
        {
            get
            {
                return UpdateDeviceNameText();
            }
            set
            {
                SetValue(ref _deviceText, value, nameof(DeviceText));
            }
        }

        /// <summary>
        /// Builds the text as the manufacturer and the model on two lines, for example "A\nB". A
        /// null device gives just the line break. The result is an empty string whenever remote
        /// fitting is disabled.
        /// </summary>
        private string UpdateDeviceNameText()
        {
            bool visibility = IsRemoteFittingEnabled();
            var hearingDevice = _hearingDeviceService.CurrentDeviceInfo;
            var generatedText = hearingDevice != null ? hearingDevice.Manufacturer : string.Empty;
            var modelText = hearingDevice != null ? hearingDevice.Model : string.Empty;
            var finalText = string.Format("{0}\n{1}",generatedText, modelText);
            if (!visibility)
            {
                return string.Empty;
            }

            return finalText;
        }

        /// <summary>
        /// The get int value from local storage.
        /// </summary>
        /// <param name="key">
        /// The key.
        /// </param>
        /// <param name="defaultValue">
        /// The default value.
        /// </param>
        /// <returns>
        /// The value.
        /// </returns>
        private int GetIntValueFromLocalStorage(string key, int defaultValue)
        {
            // Without a value store, this returns the volume middle value whatever key or default
            // was asked for. With a store, a missing key returns defaultValue.
            if (_localValueStoreService == null)
            {
                Log.Error("Dependency not set");
                return DeviceVolume.VolumeWithMuteMiddleValue;
            }

            var value = _localValueStoreService.ReadIntValue(key);

            if (value == null)
            {
                return defaultValue;
            }

            return value.Value;
        }

        /// <summary>
        /// The on volume value changed.
        /// </summary>
        /// <param name="newVolume">
        /// The new volume.
        /// </param>
        private void OnVolumeValueChanged(double newVolume)
        {
            // Debounces volume changes in the same way as tinnitus. The rounded value is stored,
            // sent to the device as a byte, and marks a volume change for tracking.
            if (_lockManualRemoteFittingValueChangesAfterProgramPresetSwitch)
            {
                return;
            }

            if (_timeableVolumeValue == null)
            {
                Action<double> valueAction = valueToSet =>
                {
                    var value = GetRoundedIntegerForDouble(valueToSet);

                    _localValueStoreService.StoreIntValue(Constants.LocalValueKey.DeviceVolumeValue, value);
                    _deviceAccess.SendVolumeCommand((byte)value);
                    _timeableVolumeValue = null;
                    _shouldTrackVolumeChange = true;
                };

                var args = new TimeableValueChangeArgsBuilder()
                    .WithLastValue(newVolume)
                    .WithMillisecondsToWait(TimeableValueChange.IntervalInMillisecondsToProcessValueAfterLastChangeForSliders)
                    .WithOnSetValue(valueAction)
                    .Build();
                _timeableVolumeValue = new TimeableValueChange(args);
            }
            else
            {
                _timeableVolumeValue.UpdateValue(newVolume);
            }
        }

        /// <summary>
        /// Debounces balance changes. The slider value is converted to the device value, using the
        /// current program when programs are known or the acoustic conversion when they are not.
        /// The send is queued under the acoustic command key. A failure while storing the value is
        /// logged and does not stop the tracking flag from being set.
        /// </summary>
        private void OnBalanceChanged(double balance)
        {
            if (_lockManualRemoteFittingValueChangesAfterProgramPresetSwitch)
            {
                return;
            }

            if (_timeableBalanceValue == null)
            {
                Action<double> valueAction = valueToSet =>
                {
                    // Math.Round with default midpoint handling rounds halves to the even
                    // neighbour, so 2.5 gives 2 and 3.5 gives 4.
                    int value = (int)Math.Round(valueToSet);
                    var soundBalanceInByte = 0;
                    if (_programManager.GetPrograms().Count > 0)
                    {
                        soundBalanceInByte = _commandUtils.GetSoundBalanceValue(value,
                    _programManager.GetProgram(_currentProgramNumber));
                    }
                    else
                    {
                        _balanceUtils = AppContainer.Container.Resolve<SoundBalanceUtils>();
                        soundBalanceInByte = _balanceUtils.GetSoundBalanceAcousticValue(value);
                    }
                    // The soundBalanceInByte value is captured now; the send itself runs later,
                    // whenever the execution service dequeues this command.
                    IEnqueableCommand enqueableCommand = new EnqueableCommandBuilder()
                        .WithKey(ServiceThreadId.AccusticCommand.ToString())
                        .WithBody(
                            () =>
                            {
                                _deviceAccess.SendSoundBalanceCommand(soundBalanceInByte);
                            }).Build();

                    _commandExecutionService.EnqueueAsync(enqueableCommand);
                    

                    try
                    {
                        _localValueStoreService.StoreIntValue(Constants.LocalValueKey.DeviceBalanceValue, value);

                    }
                    catch (Exception ex)
                    {
                        Log.Exception(ex);
                    }

                    _timeableBalanceValue = null;
                    _shouldTrackBalanceChange = true;
                };

                var args = new TimeableValueChangeArgsBuilder()
                    .WithLastValue(balance)
                    .WithMillisecondsToWait(TimeableValueChange.IntervalInMillisecondsToProcessValueAfterLastChangeForSliders)
                    .WithOnSetValue(valueAction)
                    .Build();
                _timeableBalanceValue = new TimeableValueChange(args);
            }
            else
            {
                _timeableBalanceValue.UpdateValue(balance);
            }
        }

        /// <summary>
        /// Uses the same banker's rounding as the balance handler, so 5.5 becomes 6 and 4.5 becomes
        /// 4.
        /// </summary>
        private static int GetRoundedIntegerForDouble(double valueToSet) => (int)Math.Round(valueToSet);

        #endregion

        #region TrackingConsent

        /// <summary>
        /// Called on every NavigatedTo, so only changes made during the current visit are reported
        /// when the page is left.
        /// </summary>
        private void InitConditionalValuesForTracking()
        {
            _shouldTrackVolumeChange = false;
            _shouldTrackProgramChange = false;
            _shouldTrackBalanceChange = false;
        }

        /// <summary>
        /// Creates the builder only when the first data set is added, so a null result means
        /// nothing is left to track.
        /// </summary>
        private TrackableActionContextDataBuilder AddTrackingDataSet(
            TrackableActionContextDataBuilder contextDataBuilder,
            string key,
            string value)
        {
            if (contextDataBuilder == null)
            {
                contextDataBuilder = new TrackableActionContextDataBuilder();
            }

            contextDataBuilder.WithDataSet(key, value);

            return contextDataBuilder;
        }

        /// <summary>
        /// Sends one combined event holding the current volume, the current program name, or both.
        /// When neither flag is set, no event is sent.
        /// </summary>
        private void TrackVolumeProgramChange()
        {
            TrackableActionContextDataBuilder contextDataBuilder = null;

            if (_shouldTrackVolumeChange)
            {
                var currentVolumeValue = GetRoundedIntegerForDouble(VolumeSliderViewModel.Value);
                contextDataBuilder = AddTrackingDataSet(contextDataBuilder, "ste.app.currentvolume", currentVolumeValue.ToString());
            }

            if (_shouldTrackProgramChange)
            {
                var currentProgramPresetValue = ProgramPresetSelectionViewModel.SelectedItem.NameWithSuffixes;
                contextDataBuilder = AddTrackingDataSet(contextDataBuilder, "ste.app.currentprogram", currentProgramPresetValue);
            }

            if (contextDataBuilder == null)
            {
                return;
            }

            var contextData = contextDataBuilder.Build();
            var action = new TrackableActionBuilder().WithId("ste.app.volumeprogramchange").WithContextData(contextData).Build();

            _userTrackingService.Track(action);
        }

        /// <summary>
        /// Reports the sound balance slider's current value only if a balance change was actually
        /// sent during this visit.
        /// </summary>
        private void TrackSoundBalanceValue()
        {
            if (!_shouldTrackBalanceChange)
            {
                return;
            }

            var contextData = new TrackableActionContextDataBuilder()
                .WithDataSet(Models.UserTacking.TrackableSoundBalanceChange.ValueContextId, SoundBalanceSliderViewModel.Value.ToString()).Build();

            var action =
                new TrackableActionBuilder().WithId(Models.UserTacking.TrackableSoundBalanceChange.TrackId).WithContextData(contextData)
                    .Build();

            _userTrackingService.Track(action);
        }

        #endregion

        #region ProgramPresetSelection

        /// <summary>
        /// The init program preset selection.
        /// </summary>
        private async void InitProgramPresetSelection()
        {
            if (_hearingDeviceService == null || _remoteFittingDataService == null)
            {
                Log.Error("Dependency not set");
                return;
            }

            var settings = await _settingsService.GetSettingsAsync();
            var selectedSetting = await SelectedSettingAsync(settings);
            InitSettingsList(settings, selectedSetting);

            await InitRemoteFittingData(selectedSetting);
            await SetSpatialConfiguratorVisibility(selectedSetting);

            _settingsService.SettingsChanged -= OnSettingsChanged;
            _settingsService.SettingsChanged += OnSettingsChanged;
        }

        /// <summary>
        /// Replaces the whole picker view model, including its items and selection callback. The
        /// picker is visible only when both remote fitting and program switching are enabled.
        /// </summary>
        private void InitSettingsList(SettingsData settings, Setting selectedSetting)
        {
            var visibility = IsRemoteFittingEnabled() && IsProgramSwitchEnabled();

            ProgramPresetSelectionViewModel = new ComboItemSelectionViewModelBuilder().WithItems(settings.Settings).
                WithSelectedItem(selectedSetting).WithOnSelectedItemChanged(OnSelectedProgramChanged).
                WithVisibility(visibility).Build();

            if (selectedSetting != null)
            {
                UpdateTinnitusSliderVisiblity(selectedSetting.TinnitusEnabled);
            }
        }

        /// <summary>
        /// The non-short-circuit &amp; gives the same result as &amp;&amp; here, because both
        /// operands are plain bools.
        /// </summary>
        private void UpdateTinnitusSliderVisiblity(bool isVisible)
        {
            if (_hearingDeviceService == null)
            {
                Log.Error("Dependency not set");
                return;
            }

            var visibility = IsRemoteFittingEnabled() & isVisible;
            TinnitusSliderViewModel.IsVisible = visibility;
        }

        /// <summary>
        /// Visibility is applied as given; it is not combined with remote fitting, unlike the
        /// tinnitus slider.
        /// </summary>
        private void UpdateTvBoxVolumeSliderVisibility(bool isVisible)
        {
            if (_hearingDeviceService == null)
            {
                Log.Error("Dependency not set");
                return;
            }

            TvBoxVolumeSliderViewModel.IsVisible = isVisible;
        }

        /// <summary>
        /// Persistent settings are sent to the fitting service as their program, and other settings
        /// as their preset. A null selection sends nothing.
        /// </summary>
        private async Task InitRemoteFittingData(Setting selectedSetting)
        {   
            if (selectedSetting == null)
            {
                return;
            }

            if (selectedSetting.IsPersistent)
            {
                var program = await _settingsService.GetProgramForSettingAsync(selectedSetting);
                _remoteFittingDataService.SetRemoteFittingData(program);
            }
            else
            {
                var preset = await _settingsService.GetPresetForSetting(selectedSetting);
                _remoteFittingDataService.SetRemoteFittingData(preset);
            }
        }

        /// <summary>
        /// Looks up the handler for the change type on this thread, then runs it on the UI thread.
        /// </summary>
        private void OnSettingsChanged(object sender, SettingChangedArgs settingChangedArgs)
        {
            SettingChangeType settingChangeType = settingChangedArgs.Type;
            if (!_handleSettingChanged.ContainsKey(settingChangeType))
            {
                return;
            }
            _uiThreadProviderService.ExecuteOnUiThread(() => _handleSettingChanged[settingChangeType].Invoke(settingChangedArgs));
        }

        private void OnShowInAppNotification(object sender, InAppNotificationArgs notificationArgs)
        {
            ShowInAppNotificationForSetting(notificationArgs);
        }

        /// <summary>
        /// Applies the setting saved in StoredSetting when the settings service raises
        /// ApplyStoredSetting. The returned task is not awaited.
        /// </summary>
        private void OnApplyStoredSetting(object sender, EventArgs args)
        {
            var setting = _settingsService.StoredSetting;
            ApplySettingAsync(setting);
        }

        private void LifeCycleEventRaised(object sender, LifeCycleEvent lifeCycleEvent)
        {
            if (lifeCycleEvent == LifeCycleEvent.Resume
                || lifeCycleEvent == LifeCycleEvent.Initialized)
            {
                CheckForNewSettings();
            }
        }

        /// <summary>
        /// Both requests are started without being awaited, so their results arrive later through
        /// the settings and journey events.
        /// </summary>
        private void CheckForNewSettings()
        {
            _settingsService.FindNewSettingsAsync();
            _journeyDataService.GetJourneyDataOnlineAsync();
        }

        /// <summary>
        /// A setting that can no longer be found through its link is ignored; otherwise it is
        /// appended to the picker.
        /// </summary>
        private async void OnSettingAdded(SettingChangedArgs settingChangedArgs)
        {
            Maybe<ISetting> addedSetting = await GetSettingMaybeAfterSettingChanged(settingChangedArgs);
            if (!addedSetting)
            {
                return;
            }

            var foundSetting = addedSetting.Object;
            AddSettingToSelection(foundSetting);
        }

        /// <summary>
        /// A reset reloads every setting and rebuilds the picker from scratch, rather than editing
        /// the existing items.
        /// </summary>
        private async void OnSettingResetted(SettingChangedArgs obj)
        {
            SettingsData settings = await _settingsService.GetSettingsAsync();
            var selectedSetting = await SelectedSettingAsync(settings);
            InitSettingsList(settings, selectedSetting);
        }

        private async Task<Maybe<ISetting>> GetSettingMaybeAfterSettingChanged(
            SettingChangedArgs settingChangedArgs)
        {
            return await _settingsService.FindAsync(settingChangedArgs.SettingLink);
        }

        /// <summary>
        /// Nothing happens before the picker exists. A setting that the item list already contains
        /// is logged as a warning and not added a second time.
        /// </summary>
        private void AddSettingToSelection(ISetting addedSetting)
        {
            if (ProgramPresetSelectionViewModel == null)
            {
                return;
            }

            ObservableCollection<Setting> items = ProgramPresetSelectionViewModel.Items;
            if (items != null && items.Contains(addedSetting))
            {
                Log.Warning("Tried to add setting which is already in list");
                return;
            }

            items.Add(addedSetting as Setting);
        }

        /// <summary>
        /// Passes the freshly loaded setting to the picker's own update logic. Settings that can no
        /// longer be found are ignored.
        /// </summary>
        private async void OnSettingUpdated(SettingChangedArgs settingChangedArgs)
        {
            Maybe<ISetting> updatedSetting = await GetSettingMaybeAfterSettingChanged(settingChangedArgs);
            if (!updatedSetting)
            {
                return;
            }

            ProgramPresetSelectionViewModel.ProcessSettingUpdate(updatedSetting.Object);
        }

        /// <summary>
        /// Loads the settings from the hearing instrument. The selection is the first setting,
        /// unless the device reports a program index inside the list. For example, with 4 settings
        /// and program 2, the third setting is chosen. The picker is rebuilt and the latest device
        /// report is then replayed into the controls.
        /// </summary>
        private async void GetSettingsListFromHi()
        {
            var settingsData = await _settingsService.GetSettingsFromHi();

            if (settingsData.Settings.Count() > 0)
            {
                var selectedSetting = settingsData.Settings.FirstOrDefault();
                var activeProgramInfo = await GetLatestActiveProgramInfo();

                if (activeProgramInfo != null && settingsData.Settings.Count() > activeProgramInfo.UserControl.CurrentProgram)
                {
                    selectedSetting = settingsData.Settings.ElementAt(activeProgramInfo.UserControl.CurrentProgram);
                }
                InitSettingsList(settingsData, selectedSetting);

                UpdateTheControlsForBtEnabledDevices();
            }
        }

        /// <summary>
        /// Falls back to the first setting when the service has no stored selection.
        /// _initialProgramName always records the first setting's name, even when a different
        /// selected setting is returned. Null or empty data returns null and leaves the name
        /// unchanged.
        /// </summary>
        public async Task<Setting> SelectedSettingAsync(SettingsData settingsData)
        {
            Setting selectedSetting = null;

            if (settingsData == null)
            {
                return null;
            }

            var settings = settingsData.Settings;
            if (settings == null || !settings.Any())
            {
                return null;
            }

            selectedSetting = settings.FirstOrDefault();
            _initialProgramName = selectedSetting.Name;

            Maybe<Setting> selectedSettingMaybe = await _settingsService.GetSelectedSettingAsync();
            if (selectedSettingMaybe)
            {
                return selectedSettingMaybe.Object;
            }

            return selectedSetting;
        }

        /// <summary>
        /// Selection work goes through the command execution service instead of running in the
        /// picker's callback.
        /// </summary>
        public void OnSelectedProgramChanged(ISetting setting)
        {
            IEnqueableCommand enqueableCommand = new EnqueableCommandBuilder().WithBody(() => HandleOnSelectedProgramChanged(setting)).Build();
            _commandExecutionService.EnqueueAsync(enqueableCommand);
        }

        /// <summary>
        /// The 4-band path is taken only in 4-band mode for a setting that has not yet been
        /// accepted and has a valid setting interaction link. Every other case takes the classic
        /// path. Both paths mark the program change for tracking.
        /// </summary>
        private void HandleOnSelectedProgramChanged(ISetting setting)
        {
            if (setting == null)
            {
                Log.Error("Selected setting seems to be null");
                return;
            }
            var is4BandEqualizerMode = _deviceSelectionService.Is4BandEqualizerMode();
            var shouldExecute4BandEqualizerUpdate = !setting.Accepted && setting.SettingInteractionLink.IsValid;

            if (is4BandEqualizerMode && shouldExecute4BandEqualizerUpdate)
            {
                HandleOnSelectedProgramChangedIn4BandMode(setting);
            }
            else
            {
                HandleOnSelectedProgramChangedForClassicMode(setting);
            }

            _shouldTrackProgramChange = true;
        }

        /// <summary>
        /// On iOS, a program named TV with a TV box available switches TV streaming on in the UI.
        /// In every other case the controls mirror the TV box manager. In the background task, only
        /// a UI-originated change sends the program (BLE mode) or selects the setting. The flag is
        /// then reset, and the setting is always accepted before the journey refresh.
        /// </summary>
        private void HandleOnSelectedProgramChangedForClassicMode(ISetting setting)
        {
            if (setting.Name == "TV" && _tvBoxManager.IsTvBoxAvailable()
                && Xamarin.Forms.Device.OS == Xamarin.Forms.TargetPlatform.iOS)
            {
                TvBoxOnOffInfoButtonViewModel.IsVisible = true;
                TvBoxOnOffInfoButtonViewModel.IsSwitchOn = true;
                UpdateTvBoxVolumeSliderVisibility(TvBoxOnOffInfoButtonViewModel.IsSwitchOn);
            }
            else
            {
                TvBoxOnOffInfoButtonViewModel.IsVisible = _tvBoxManager.IsTvBoxAvailable();
                TvBoxOnOffInfoButtonViewModel.IsSwitchOn = _tvBoxManager.IsStreamingActive();
                UpdateTvBoxVolumeSliderVisibility(TvBoxOnOffInfoButtonViewModel.IsSwitchOn);
            }
            Task.Run(async () =>
            {
                if (_programChangeComingFromUi)
                {
                    if (IsBleMode())
                    {
                        _deviceAccess.SendProgramCommand(setting.ProgramNumber);
                    }
                    else
                    {
                        await _settingsService.SelectSettingAsync(setting);
                    }
                }
                // The flag is reset inside the background task, so it only returns to true after
                // the task starts running.
                _programChangeComingFromUi = true;
                await _settingsService.AcceptSettingAsync(setting);
                await _journeyDataService.GetJourneyDataOnlineAsync();
            });
        }
        
        private void HandleOnSelectedProgramChangedIn4BandMode(ISetting setting)
        {
                // In 4-band mode a selection that did not come from the UI is dropped entirely,
                // without accept or journey refresh. The flag is reset to true before returning,
                // so the next change counts as a UI change again.
                if (!_programChangeComingFromUi)
                {
                _programChangeComingFromUi = true;
                return;
                }
                // This sets _programChangeComingFromUi to false before its first await, and then
                // either finishes the selection itself in BLE mode or shows the equalizer
                // confirmation.
                HandleExecute4BandEqualizerUpdate(setting);

                if (!IsBleMode())
                {
                    // Outside BLE mode the setting is also selected through the settings service
                    // here; the call is not awaited.
                    _settingsService.SelectSettingAsync(setting);
                }
                _programChangeComingFromUi = true;
        }
        #endregion

        /// <summary>
        /// Sets visibility directly, without the remote fitting check used by
        /// UpdateTinnitusSliderVisiblity.
        /// </summary>
        private void SetTinnitusSliderVisible(bool isEnabled)
        {
            if (TinnitusSliderViewModel == null)
            {
                return;
            }

            TinnitusSliderViewModel.IsVisible = isEnabled;
        }

        /// <summary>
        /// When a config file exists, the IntelliLook rule decides. Otherwise the button is visible
        /// only if the setting's name equals _initialProgramName or matches the pattern built from
        /// it. Presets use their base program's name when the base program can be found.
        /// IntelliZoom and remote fitting must also be enabled.
        /// </summary>
        private async Task SetSpatialConfiguratorVisibility(ISetting setting)
        {
            if (_configFileManager.GetConfigFile() != null)
            {
                UpdateSpatialConfiguratorVisibility(setting);
            }
            else
            {
                if (SpatialConfiguratorInfoButtonViewModel == null || Equals(setting, null))
                {
                    return;
                }

                string nameToCheck = setting.NameWithSuffixes;
                if (!setting.IsPersistent)
                {
                    Maybe<ApiLink> baseProgramLinkMaybe = setting.BaseProgramLink;
                    if (baseProgramLinkMaybe.IsValid)
                    {
                        ApiLink baseProgramLink = baseProgramLinkMaybe.Object;
                        Maybe<ISetting> baseSettingMaybe =
                            await _settingsService.FindAsync((string) baseProgramLink);
                        if (baseSettingMaybe)
                        {
                            ISetting baseProgram = baseSettingMaybe.Object;
                            nameToCheck = baseProgram.NameWithSuffixes;
                        }
                    }
                }

                // No initial program name means no pattern is built, and then only an exact name
                // match could count, which cannot succeed against a null name.
                var regex = _initialProgramName != null
                    ? new Regex(Constants.RegexForSpatialConfigurationProgramWithNumberSuffix(_initialProgramName))
                    : null;
                bool initialMatchesActual = Equals(nameToCheck, _initialProgramName);

                var actualMatchesInitialWithProgramNumberSuffix = regex != null && nameToCheck != null
                    && regex.IsMatch(nameToCheck);

                var visibility = initialMatchesActual
                                 || actualMatchesInitialWithProgramNumberSuffix;

                bool intellizoomMode =  IsSpatialConfiguratorVisibleDueToIntelliZoom();

                SpatialConfiguratorInfoButtonViewModel.IsVisible = visibility && intellizoomMode && IsRemoteFittingEnabled();
            }
        }

        #region ResetToDefaultButton

        /// <summary>
        /// The init reset to default button.
        /// </summary>
        private void InitResetToDefaultButton()
        {
            if (_hearingDeviceService == null)
            {
                return;
            }

            var text = AppResources.DevicePageResetToDefaultsText;
            var visibility = IsRemoteFittingEnabled() && IsProgramSwitchEnabled();

            ResetToDefaultsButtonViewModel = new ButtonViewModelBuilder().WithText(text)
                .WithCommand(new Xamarin.Forms.Command(ResetToDefaults)).WithVisibility(visibility).Build();
        }

        /// <summary>
        /// Always resets to the first item in the picker. An unaccepted setting with a valid
        /// interaction link is reset and accepted; in 4-band mode the equalizer flow then follows,
        /// otherwise a journey refresh. Any other setting is only reset, without awaiting the call.
        /// </summary>
        private async void ResetToDefaults()
        {
            if (ProgramPresetSelectionViewModel == null)
            {
                return;
            }

            var settings = ProgramPresetSelectionViewModel.Items;
            if (settings == null || !settings.Any())
            {
                return;
            }

            var settingToResetTo = settings[0];
            var is4BandEqualizerMode = _deviceSelectionService.Is4BandEqualizerMode();
            var shouldExecute4BandEqualizerUpdate = !settingToResetTo.Accepted && settingToResetTo.SettingInteractionLink.IsValid;

            if (is4BandEqualizerMode && shouldExecute4BandEqualizerUpdate)
            {
                await _settingsService.ResetToSettingsDefaults(settingToResetTo);
                await _settingsService.AcceptSettingAsync(settingToResetTo);
                HandleExecute4BandEqualizerUpdate(settingToResetTo);
            }
            else if (shouldExecute4BandEqualizerUpdate)
            {
                await _settingsService.ResetToSettingsDefaults(settingToResetTo);
                await _settingsService.AcceptSettingAsync(settingToResetTo);
                _journeyDataService.GetJourneyDataOnlineAsync();
            }
            else
            {
                _settingsService.ResetToSettingsDefaults(settingToResetTo);
            }
        }

        #endregion

        #region Notification

        /// <summary>
        /// The init notification for pending item.
        /// </summary>
        /// <param name="settingArgs">
        /// The setting args.
        /// </param>
        private void ShowInAppNotificationForSetting(InAppNotificationArgs settingArgs)
        {
            Action onDissmiss = () =>
            {
                _inAppNotificationService.ClearPersistentNotification(PersistentNotification.Setting);
                TrackRemoteTunnig("Close");
            };

            Action onApplyPreset = async () =>
            {
                var setting = settingArgs.SettingToShow;

                await ApplySettingAsync(setting);

                _inAppNotificationService.ClearPersistentNotification(PersistentNotification.Setting);
                TrackRemoteTunnig("Apply");
            };

            var persistentConfiguration = IsPersistentConfiguration();
            var notificationTitle = GetNotificationTitleForSetting(settingArgs.SettingNameToShow);
            var notificationContent = persistentConfiguration ? AppResources.TextNotificationProgramContent : AppResources.TextNotificationPresetContent; 

            Action showNotification = () =>  {
                if(IsVideoMode())
            {
                    // The stored setting is read again later: by OnApplyStoredSetting when "try
                    // again" is chosen, and by the confirmation's done action.
                    _settingsService.StoredSetting = settingArgs.SettingToShow;

                    _locator.CreateInstance<NotificationViewModelGenericBuilder>()
                    .WithHeaderImageSource(Constants.RemoteTuningUpdateSource)                
                    .WithHeaderTitle(notificationContent)
                    .WithContentDescription(AppResources.RemoteTuningCallPushInfo)
                    .WithCancelButtonTitle(AppResources.CaptionCancel)
                    .WithCancelAction(onDissmiss)
                    .WithDoButtonTitle(AppResources.TextNotificationAccept)
                    .WithDoAction(onApplyPreset)
                    .WithIsFooterVisible(true)
                    .Enqueue();
                    return;
                }

                var showNotificationArgs = new ShowNotificationArgsBuilder().WithTitle(notificationTitle)
                .WithBodyContent(notificationContent)
                .WithActionText(AppResources.TextNotificationAccept).WithActionToExecute(onApplyPreset)
                .WithDismissAction(onDissmiss).Build();
                _inAppNotificationService.ShowPersistentNotification(showNotificationArgs,
                    PersistentNotification.Setting);
            };

            _uiThreadProviderService.ExecuteOnUiThread(showNotification);
        }

        /// <summary>
        /// Reports the user's choice on a remote tuning notification ("Apply" or "Close") together
        /// with the device's TeleCare version.
        /// </summary>
        private async void TrackRemoteTunnig(string action)
        {
            var version = _hearingDeviceService.TeleCareVersion;

            var trackingDataSet = new TrackableActionContextDataBuilder()
                .WithDataSet(Models.UserTacking.TrackableRemoteTunning.TelecareVersion, version.ToString())
                .WithDataSet(Models.UserTacking.TrackableRemoteTunning.TunningUserAction, action)
                .Build();

            var trackAction =
                    new TrackableActionBuilder().WithId(Models.UserTacking.TrackableRemoteTunning.TrackId).WithContextData(trackingDataSet)
                        .Build();

            _userTrackingService.Track(trackAction);
        }

        /// <summary>
        /// Outside 4-band mode, the setting is selected and accepted through the persistent-case
        /// variants and the journey is refreshed. In 4-band mode the equalizer flow takes over, and
        /// the returned task does not wait for it.
        /// </summary>
        private async Task ApplySettingAsync(ISetting settingToShow)
        {
            if (!_deviceSelectionService.Is4BandEqualizerMode())
            {
                await _settingsService.SelectSettingPersistentCaseProtection(settingToShow);
                await _settingsService.AcceptSettingPersistentCaseProtection(settingToShow);
                await _journeyDataService.GetJourneyDataOnlineAsync();

            }
            else
            {
                HandleApplySettingFor4BandEqualizerModeAsync(settingToShow);
            }
        }

        /// <summary>
        /// The update sets the flag to false before its first await, and this method sets it back
        /// to true straight afterwards.
        /// </summary>
        private void HandleApplySettingFor4BandEqualizerModeAsync(ISetting settingToShow)
        {
            HandleExecute4BandEqualizerUpdate(settingToShow);
            _programChangeComingFromUi = true;
        }

        
        /// <summary>
        /// In BLE mode the setting is selected, accepted and the journey refreshed, with no
        /// confirmation. Otherwise a video call first selects the setting through the
        /// persistent-case variant, and then a confirmation follows; outside a call, that
        /// confirmation is a modal that sends the bands on arrival.
        /// </summary>
        private async void HandleExecute4BandEqualizerUpdate (ISetting settingToShow)
        {
            _programChangeComingFromUi = false;

            if (IsBleMode())
            {
                await _settingsService.SelectSettingAsync(settingToShow);
                await _settingsService.AcceptSettingAsync(settingToShow);
                await _journeyDataService.GetJourneyDataOnlineAsync();
                return;
            }
            else if(IsVideoMode())
            {
                await _settingsService.SelectSettingPersistentCaseProtection(settingToShow);
            }

            ShowConfirmationViewFor4BandEqualizer(settingToShow, true);
        }

        /// <summary>
        /// Prefixes the setting name with the program or preset label, depending on the
        /// configuration, for example "Program: X".
        /// </summary>
        private string GetNotificationTitleForSetting(string settingName)
        {
            var notificationTitle = IsPersistentConfiguration()
               ? AppResources.TextNotificationProgram
               : AppResources.TextNotificationPreset;

            return notificationTitle + ": " + settingName;
        }

        private bool IsPersistentConfiguration()
        {
            return _deviceSelectionService.PersistentConfiguration;
        }

        #endregion

        #region BandEqualizerInterstital

        /// <summary>
        /// During a video call the in-call confirmation is queued and the setting argument is not
        /// used. Otherwise the equalizer interstitial opens modally.
        /// </summary>
        private void ShowConfirmationViewFor4BandEqualizer(ISetting setting, bool sendBandsToHiOnNavigatedTo = false)
        {
            if (IsVideoMode())
            {
                HandleConfirmationViewForInsideVideoCall();
                return;
            }
            
            HandleConfirmationViewForOutsideVideoCall(setting, sendBandsToHiOnNavigatedTo);
        }

        /// <summary>
        /// "Done" accepts the stored setting, refreshes the journey, clears the stored setting and
        /// tracks "Yes". "Try again" tracks "No" and raises ApplyStoredSetting.
        /// OnApplyStoredSetting then re-applies the same stored setting, which in 4-band mode leads
        /// back to this confirmation.
        /// </summary>
        private async void HandleConfirmationViewForInsideVideoCall()
        {
            Action onDone = async () =>
                {
                var setting = _settingsService.StoredSetting;
                await _settingsService.AcceptSettingPersistentCaseProtection(setting);
                await _journeyDataService.GetJourneyDataOnlineAsync();
                _settingsService.ClearStoredSettting();
                UserTrackingForFourBand("Yes");
                    };

            Action onRevert = async () => {
                await Task.Run(()=> UserTrackingForFourBand("No"));
                _settingsService.RaiseApplyStoredSettingEvent();
            };

            App.Locator.CreateInstance<NotificationViewModelGenericBuilder>()
                    .WithHeaderImageSource(Constants.RemoteTuningUpdateSource)                
                    .WithHeaderTitle(AppResources.RemoteTuningCallConfirmationSoundTitle)
                    .WithContentDescription(AppResources.RemoteTuningCallConfirmationSoundInfo)
                    .WithCancelButtonTitle(AppResources.CaptionTryAgain)
                    .WithCancelAction(onRevert)
                    .WithDoButtonTitle(AppResources.RemoteTuningCallCloseButtonTitle)
                    .WithDoAction(onDone)
                    .WithIsFooterVisible(true)
                    .Enqueue();
        }

        /// <summary>
        /// Tracks a four-band confirmation choice with its repeat state, the transmission type (ARC
        /// in acoustic mode, BT otherwise) and the left and right device models. The models come
        /// from the first device selection of the local journey, or of the online journey if the
        /// local one is null. The calling thread blocks while it waits for them. If a journey or
        /// selection is missing, the exception is logged and the model strings that were not yet
        /// assigned stay empty.
        /// </summary>
        private void UserTrackingForFourBand(string action)
        {
            CountTrackLog+=1;
            string repeatationValue = CountTrackLog == 1 ? "first": "repeat";
            var final_transmition_type = _deviceAccess.IsAcousticMode ? "ARC" : "BT";
            var Hi_left_model = "";
            var Hi_right_model = "";
            try 
            {
                var journeyData = Task.Run(()=> {return _journeyLocalDataService.DataItem;});
                    if(journeyData.Result == null ){
                        journeyData = Task.Run(()=> {return _journeyDataService.GetJourneyOnlineAsync();});
                    }
                 var deviceSelection = journeyData.Result.DeviceSelections[0];
                    if(deviceSelection == null){
                        deviceSelection = null;
                    }
                var device_selection = deviceSelection;
                Hi_right_model = device_selection.RightDevice != null ? device_selection.RightDevice.Model : null;
                Hi_left_model = device_selection.LeftDevice != null ? device_selection.LeftDevice.Model : null;
            }catch(Exception ex){
                Log.Message("Journey Data is not avilable, Device is null : "+ ex);
            }
            var contextData = new TrackableActionContextDataBuilder()
            .WithDataSet(Models.UserTacking.TrackableFourBandEqualizer.RemoteAction, action)
            .WithDataSet(Models.UserTacking.TrackableFourBandEqualizer.RemoteState, repeatationValue)
            .WithDataSet(Models.UserTacking.TrackableFourBandEqualizer.RemoteTransmissionType, final_transmition_type)
            .WithDataSet(Models.UserTacking.TrackableFourBandEqualizer.LeftHearingDeviceModel, Hi_left_model)
            .WithDataSet(Models.UserTacking.TrackableFourBandEqualizer.RightHearingDeviceModel, Hi_right_model) 
            .Build();

            var trackerAction = new TrackableActionBuilder()
            .WithId(Models.UserTacking.TrackableFourBandEqualizer.RemoteTuningUsed)
            .WithContextData(contextData)
            .Build();

            _userTrackingService.Track(trackerAction);
            // A "Yes" ends the sequence, so the next choice is counted as "first" again.
            if(action == "Yes"){
                CountTrackLog = 0;
            }

        }

        /// <summary>
        /// Creates the interstitial view model and its arguments, then opens it modally on the UI
        /// thread.
        /// </summary>
        private void HandleConfirmationViewForOutsideVideoCall(ISetting setting, bool sendBandsToHiOnNavigatedTo )
        {
            var viewModel4BandEqualizer = CreateViewModel<BandEqualizerInterstitalViewModel>();
            var navigationArgs = GetNavigationArgsForNavigator(setting, viewModel4BandEqualizer, sendBandsToHiOnNavigatedTo);
            _uiThreadProviderService.ExecuteOnUiThread(() =>
            {
                _navigationService.NavigateModal(viewModel4BandEqualizer,navigationArgs);
            });
            
        }

        /// <summary>
        /// Queues one command under the acoustic key that switches to the setting's program and
        /// then sends all four band gains taken from the setting's data.
        /// </summary>
        private void Execute4BandCommands(ISetting setting)
        {
            DeviceSettings deviceSettings = setting.Data;

            IEnqueableCommand enqueableCommand = new EnqueableCommandBuilder()
              .WithKey(ServiceThreadId.AccusticCommand.ToString())
                .WithBody(
                    () =>
                    {
                        _deviceAccess.SendProgramCommand(setting.ProgramNumber);
                        var dictionary = new System.Collections.Generic.Dictionary<EnumFourBandEqualizer, int>();
                        dictionary.Add(EnumFourBandEqualizer.Band1, deviceSettings.Equalizer1.Value);
                        dictionary.Add(EnumFourBandEqualizer.Band2, deviceSettings.Equalizer2.Value);
                        dictionary.Add(EnumFourBandEqualizer.Band3, deviceSettings.Equalizer3.Value);
                        dictionary.Add(EnumFourBandEqualizer.Band4, deviceSettings.Equalizer4.Value);
                        _deviceAccess.SendFourBandEqualizerCommand(dictionary);
                    }).Build();

            _commandExecutionService.EnqueueAsync(enqueableCommand);
        }

        /// <summary>
        /// The Cancel toolbar action tracks "Cancel" on the interstitial view model and closes the
        /// modal. The builder is cast back to BandEqualizerNavigationArgsBuilder so that
        /// WithSendBandsOnNavigatedTo can be called after WithToolbar.
        /// </summary>
        private BaseNavigationArgs GetNavigationArgsForNavigator(ISetting setting, BandEqualizerInterstitalViewModel viewModel4BandEqualizer, bool sendBandsOnNavigatedTo = false)
        {
            var toolbarArgs = new ToolbarArgsBuilder().WithTitle(AppResources.CaptionCancel)
                .WithAction(async () =>
                {
                    await Task.Run(()=>viewModel4BandEqualizer.UserTrackingForFourBand("Cancel"));
                    await _navigationService.BackModal();
                }).Build();

            return (new BandEqualizerNavigationArgsBuilder().WithSetting(setting).WithNavigationMode(NavigationMode.Modal).WithNavigationFeature(NavigationFeature.ModalFlow).WithToolbar(toolbarArgs) as BandEqualizerNavigationArgsBuilder).WithSendBandsOnNavigatedTo(sendBandsOnNavigatedTo).Build();
        }

        #endregion
        private bool IsRemoteFittingEnabled()
        {
            return _hearingDeviceService.RemoteFittingEnabled;
        }

        private bool IsProgramSwitchEnabled()
        {
            return _hearingDeviceService.ProgramSwitchEnabled;
        }

        /// <summary>
        /// Clears the tracking flags for the new visit and rebuilds the controls if an update is
        /// pending.
        /// </summary>
        public void NavigatedTo(BaseNavigationArgs arg)
        {
            InitConditionalValuesForTracking();
            HandlePendingUiUpdateRequest();
        }

        /// <summary>
        /// The status is cleared before InitUi queues the rebuild, so a second call before the next
        /// journey change does nothing.
        /// </summary>
        private void HandlePendingUiUpdateRequest()
        {
            if (_uiUpdateRequestStatus != UiUpdateRequestStatus.UpdatePending)
            {
                return;
            }

            _uiUpdateRequestStatus = UiUpdateRequestStatus.NoUpdatePending;
            InitUi();
        }

        /// <summary>
        /// Queues a switch to the setting's program under the acoustic command key.
        /// </summary>
        private void SendProgramCommand(ISetting setting)
        {
            DeviceSettings deviceSettings = setting.Data;
            IEnqueableCommand enqueableCommand = new EnqueableCommandBuilder()
                .WithKey(ServiceThreadId.AccusticCommand.ToString())
                .WithBody(
                    () =>
                    {
                        _deviceAccess.SendProgramCommand(setting.ProgramNumber);
                    }).Build();

            _commandExecutionService.EnqueueAsync(enqueableCommand);
        }

        /// <summary>
        /// Returns the cached report for the paired side: the left side when both sides are paired,
        /// and null when nothing is cached for that side. The method contains no await, so the task
        /// is already complete when it is returned.
        /// </summary>
        private async Task<ActiveProgramInfo> GetLatestActiveProgramInfo()
        {
            ActiveProgramInfo activeProgramInfo = null;
            var configDict = _activeProgramInfoManager.GetLatestActiveProgramInfo();
            if (configDict != null)
            {
                var bondedSide = _configurationManager.PairedHiSide;
                if (bondedSide == EnumEarSide.BinauralPairing)
                {
                    //Both side set so we use Left by default
                    configDict.TryGetValue(EnumEarSide.Left, out activeProgramInfo);
                }
                else
                {
                    configDict.TryGetValue(bondedSide, out activeProgramInfo);
                }
            }
            return activeProgramInfo;
        }
        #endregion

        /// <summary>
        /// Runs the pending-update check and both tracking reports on a background task; any
        /// exception there is only logged.
        /// </summary>
        public void NavigateFrom(BaseNavigationArgs arg)
        {
            CountTrackLog = 0;
            Task.Run(() =>
            {
                try
                {
                    HandlePendingUiUpdateRequest();
                    TrackVolumeProgramChange();
                    TrackSoundBalanceValue();
                }
                catch (Exception ex)
                {
                    Log.Exception(ex);
                }
            });
        }

        private CenteredNotificationViewModel _isNotificationVisible;

        public CenteredNotificationViewModel NotificationViewModel
        {
            get => _isNotificationVisible;
            set => SetValue(ref _isNotificationVisible, value, nameof(NotificationViewModel));
        }

        /// <summary>
        /// True only when the view model currently on top of navigation is the video call view
        /// model. When there is none, the result is false.
        /// </summary>
        private bool IsVideoMode()
        {

            Maybe<PropertyChangedHandlerBase> currentViewModel = _navigationService.GetCurrentViewModelMaybe();

            if (!currentViewModel.IsValid)
            {
                return false;
            }

            return currentViewModel.Object is IceLinkVideoCallViewModel;
        }

        /// <summary>
        /// BLE mode needs both: Bluetooth enabled for the device and the app itself running in
        /// Bluetooth mode.
        /// </summary>
        private bool IsBleMode()
        {
            if (_deviceSelectionService.BluetoothEnabled && _configurationManager.AppMode == EnumAppMode.Bluetooth)
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Set once in the constructor from App.Locator.
        /// </summary>
        private readonly ILocator _locator;
    }
}
