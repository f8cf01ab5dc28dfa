/*
 * Holds the current fitting data for a device program or preset, mirrors parts of it into the
 * local value store and announces changes through FittingDataChanged. Every path that sets
 * RemoteFittingData first writes the local values, then raises the event when a link is present.
 * The reset methods write defaults or stored settings to the store and raise the event with the
 * link they are given. GetCurrentSettingData reads the same stored keys back into a
 * DeviceSettings, filling gaps with defaults.
 */
using System;
using Telravio.Core.Logging;
using GalneNix.Builder;
using GalneNix.Factories;
using GalneNix.Models;
using GalneNix.Models.Backend;
using GalneNix.Services.Data;
using Xamarin.Forms;

namespace GalneNix.Services
{
    public class RemoteFittingDataService : IRemoteFittingDataService
    {
        private readonly ILocalValueStoreService _localValueStoreService;
        private readonly IDevicePresetFactory<Preset, SettingInteraction> _devicePresetFactory;
        private readonly IDeviceProgramFactory<Program> _deviceProgramFactory;
        private FittingData _remoteObject;
        private readonly IHearingDeviceService _deviceSelectionService;

        public event EventHandler<FittingData> FittingDataChanged;
        public FittingData RemoteFittingData
        {
            get { return _remoteObject; }
            // The setter needs a non-null value: it reads ShouldUpdateSettings from it, writes
            // local values, and raises the event only if Link is not empty, passing no replacement
            // settings.
            set
            {
                _remoteObject = value;

                bool shouldUpdateSettings = _remoteObject.ShouldUpdateSettings;
                UpdateLocalData(shouldUpdateSettings);

                ApiLink? settingLink = !string.IsNullOrEmpty(_remoteObject.Link)
                    ? new ApiLink(_remoteObject.Link)
                    : (ApiLink?)null;
                OnFittingDataChanged(settingLink, null, shouldUpdateSettings);
            }
        }

        public RemoteFittingDataService(ILocalValueStoreService localValueStoreService, 
            IDeviceProgramFactory<Program> deviceDeviceProgramFactory,
            IDevicePresetFactory<Preset, SettingInteraction> deviceDevicePresetFactory,
            IHearingDeviceService deviceSelectionService)
        {
            _deviceSelectionService = deviceSelectionService;
            _localValueStoreService = localValueStoreService;
            _devicePresetFactory = deviceDevicePresetFactory;
            _deviceProgramFactory = deviceDeviceProgramFactory;
        }

        public void SetRemoteFittingData(DeviceProgram deviceProgram)
        {
            RemoteFittingData = GetFittingDataFromDeviceProgram(deviceProgram);
        }
		
		public void SetRemoteFittingData(DevicePreset devicePreset)
        {
            RemoteFittingData = GetFittingDataFromDevicePreset(devicePreset);
        }

        /// <summary>
        /// Dispatches on the runtime type: Program and Preset are converted through their
        /// factories, and any other BaseModel is ignored. As async void it may return to the caller
        /// before the conversion finishes, so RemoteFittingData can change later.
        /// </summary>
        public async void SetRemoteFittingData(BaseModel fittingObject)
        {
            if (fittingObject is Program)
            {
                var deviceProgram = await _deviceProgramFactory.GetFromAsync(fittingObject as Program);
                SetRemoteFittingData(deviceProgram);
            }
            else if (fittingObject is Preset)
            {
                var devicePreset = await _devicePresetFactory.GetFromAsync(fittingObject as Preset);
                SetRemoteFittingData(devicePreset);
            }
        }

        public void ResetValuesToDefaults(ApiLink settingLinkToResetTo)
        {
            // Without persistent configuration, the device defaults are written to the store and
            // also sent with the event. With it, the current settings are written back and the
            // event carries no new settings. In both cases ShouldUpdateSettings is set to true.
            if (!_deviceSelectionService.PersistentConfiguration)
            {
                var settings = DefaultDeviceSettings;
                UpdateLocals(settings);
                OnFittingDataChanged(settingLinkToResetTo, settings, true);
                return;
            }
            
            UpdateLocals(RemoteFittingData.Settings);
            OnFittingDataChanged(settingLinkToResetTo, null, true);
        }
        
        public void UpdateLocalsForReset()
        {
            // With persistent configuration the stored values come from DefaultSettings, which for
            // programs holds the EmployeeSettings; otherwise the built-in device defaults are
            // written. Unlike ResetValuesToDefaults, this raises no event.
            if (_deviceSelectionService.PersistentConfiguration)
            {
                UpdateLocals(RemoteFittingData.DefaultSettings);
                return;
            }
            
            var settings = DefaultDeviceSettings;
            UpdateLocals(settings);
        }
        
        public DeviceSettings DefaultDeviceSettings
        {
            // Builds a new instance on every read: middle volume and tinnitus, default balance, a
            // default spatial configurator, two false flags and four equalizer bands at their
            // default value.
            get {
                return new DeviceSettings(
                    new DeviceVolume(DeviceVolume.VolumeMiddleValue),
                    new DeviceBalance(DeviceBalance.BalanceDefaultValue), 
                    new DeviceSpatialConfiguratorBuilder().Build(), 
                    new DeviceTinnitus(DeviceTinnitus.TinnitusSliderMiddleValue),
                    false,
                    false,
                    new DeviceBandEqualizer(DeviceBandEqualizer.BandEqualizerDefaultValue),
                    new DeviceBandEqualizer(DeviceBandEqualizer.BandEqualizerDefaultValue),
                    new DeviceBandEqualizer(DeviceBandEqualizer.BandEqualizerDefaultValue),
                    new DeviceBandEqualizer(DeviceBandEqualizer.BandEqualizerDefaultValue)
                );
            }
        }

        private FittingData GetFittingDataFromDevicePreset(DevicePreset preset)
        {
            // Presets always request a settings update and take their program number from the base
            // program; no default settings are set.
            var fittingData = new FittingDataBuilder()
                .WithSettings(preset.Settings)
                .WithShouldUpdate(true)
                .WithName(preset.Name)
                .WithProgramNumber(preset.BaseProgram.Number)
                .WithLink(preset.Link)
                .Build();      
            
            return fittingData;
        }

        private FittingData GetFittingDataFromDeviceProgram(DeviceProgram program)
        {
            var settings = program.Settings;
            // Settings not marked IsCreatedByHcp are reset to defaults before use, while marked
            // ones pass through unchanged, and EmployeeSettings become the default settings.
            if (!settings.IsCreatedByHcp)
            {
                settings.SetToDefaultValues();
            }

            var fittingData = new FittingDataBuilder()
                .WithSettings(settings)
                .WithDefaultSettings(program.EmployeeSettings)
                .WithShouldUpdate(true)
                .WithName(program.Name)
                .WithProgramNumber(program.Number)
                .WithLink(program.Link)
                .Build();

            return fittingData;
        }

        private void UpdateLocalData(bool updateSettings)
        {
            if (updateSettings)
            {
                // Settings go to the store only when the data asks for an update, while name and
                // link are written whenever they are not null.
                var settings = RemoteFittingData.Settings;
                UpdateLocals(settings);
            }

            if (RemoteFittingData.Name != null)
            {
                _localValueStoreService.StoreStringValue(Constants.LocalValueKey.DeviceProgramSelected,
                                                         RemoteFittingData.Name);
            }
            if (RemoteFittingData.Link != null)
            {
                _localValueStoreService.StoreStringValue(Setting.LocalValueStoreKey,
                                                         RemoteFittingData.Link);
            }
        }

        private void UpdateLocals(DeviceSettings settings)
        {
            // Only volume, balance, spatial direction and zoom, and tinnitus are stored; the flags
            // and equalizer bands are not, so GetCurrentSettingData cannot restore them.
            _localValueStoreService.StoreIntValue(Constants.LocalValueKey.DeviceVolumeValue, (int)settings.Volume.Value);
            _localValueStoreService.StoreIntValue(Constants.LocalValueKey.DeviceBalanceValue, (int)settings.Balance.Value);
            _localValueStoreService.StoreStringValue(Constants.LocalValueKey.DeviceSpatialConfiguratorDirection, (string)settings.SpatialConfigurator.Direction);
            _localValueStoreService.StoreIntValue(Constants.LocalValueKey.DeviceSpatialConfiguratorZoom, (int)settings.SpatialConfigurator.Zoom);
            _localValueStoreService.StoreIntValue(Constants.LocalValueKey.DeviceTinnitusValue, (int)settings.Tinnitus.Value);
        }

        public DeviceSettings GetCurrentSettingData()
        {
            var volume = _localValueStoreService.ReadIntValue(Constants.LocalValueKey.DeviceVolumeValue);
            var balance = _localValueStoreService.ReadIntValue(Constants.LocalValueKey.DeviceBalanceValue);
            var zoom = _localValueStoreService.ReadIntValue(Constants.LocalValueKey.DeviceSpatialConfiguratorZoom);
            var direction = _localValueStoreService.ReadStringValue(Constants.LocalValueKey.DeviceSpatialConfiguratorDirection);
            var tinnitus = _localValueStoreService.ReadIntValue(Constants.LocalValueKey.DeviceTinnitusValue);

            // A missing zoom becomes -1 cast to DeviceZoom, and the direction string is cast as
            // read, even when nothing was stored.
            var spatialConfigurator = new DeviceSpatialConfiguratorBuilder().WithZoom((DeviceZoom)(zoom.HasValue ? zoom.Value : -1))
                .WithDirection((DeviceDirection)direction).Build();

            // A missing volume, balance or tinnitus falls back to the same middle or default value
            // used by DefaultDeviceSettings.
            return new DeviceSettingsBuilder()
                .WithVolume(volume.HasValue ? volume.Value : DeviceVolume.VolumeMiddleValue)
                .WithBalance(balance.HasValue ? balance.Value : DeviceBalance.BalanceDefaultValue)
                .WithSpatialConfigurator(spatialConfigurator)
                .WithTinnitus(tinnitus.HasValue ? tinnitus.Value : DeviceTinnitus.TinnitusSliderMiddleValue).Build();
        }

        private void OnFittingDataChanged(
            ApiLink? settingLink, DeviceSettings? deviceSettings, bool? shouldUpdateSettings)
        {
            // Without a link nothing happens: the link, settings and flag are not applied and no
            // event is raised.
            if (settingLink == null)
            {
                return;
            }

            // The given link always replaces Link, while settings and the update flag are applied
            // only when passed, so the setter's call keeps the existing settings.
            FittingData fittingData = RemoteFittingData;
            fittingData.Link = (string)settingLink.Value;
            if (deviceSettings != null)
            {
                fittingData.Settings = deviceSettings.Value;
            }
            if (shouldUpdateSettings != null)
            {
                fittingData.ShouldUpdateSettings = shouldUpdateSettings.Value;
            }

            if (FittingDataChanged == null)
            {
                return;
            }
            FittingDataChanged(this, fittingData);
        }

        
    }
}
