/*
 * Provides presets as DevicePreset objects by combining a local cache with the backend. Reads are
 * offline-first: cached data wins, and the backend is queried only when the app is online and the
 * cache is empty. Each backend result is written back to the cache. Accepting a preset marks its
 * interaction as read on the backend and rewrites the cached list with the changed entry.
 */
using Telravio.Core.Logging;
using Telravio.Core.Patterns;
using Telravio.Core.Patterns.Builder;
using GalneNix.Builder;
using GalneNix.Factories;
using GalneNix.Models;
using GalneNix.Models.Backend;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace GalneNix.Services
{
    /// <summary>
    ///     Combines the online and offline data source for presets.
    /// </summary>
    public class PresetDataService : IPresetDataService
    {
        #region Fields

        private readonly IAppConnectivityService _appConnectivityService;
        private readonly IDevicePresetDataService<Preset> _presetBackendService;
        private readonly IDevicePresetLocalDataService _localPresetDataService;
        private readonly ILocalizationService _localizationService;
        private readonly IHearingDeviceService _deviceSelectionService;
        private readonly ISettingsInteractionDataService _settingsInteractionDataService;
        private readonly IInteractionsBackendService _interactionBackendService;
        private readonly IDevicePresetFactory<Preset, SettingInteraction> _devicePresetFactory;

        #endregion Fields

        #region Constructors

        public PresetDataService(IDevicePresetLocalDataService localPresetDataService,
            IDevicePresetDataService<Preset> presetBackendService,
            IAppConnectivityService appConnectivityService,
            ILocalizationService localizationService,
            IHearingDeviceService deviceSelectionService,
            ISettingsInteractionDataService settingsInteractionDataService,
            IInteractionsBackendService interactionBackendService,
            IDevicePresetFactory<Preset, SettingInteraction> devicePresetFactory)
        {
            _devicePresetFactory = devicePresetFactory;
            _interactionBackendService = interactionBackendService;
            _localPresetDataService = localPresetDataService;
            _presetBackendService = presetBackendService;
            _appConnectivityService = appConnectivityService;
            _localizationService = localizationService;
            _deviceSelectionService = deviceSelectionService;
            _settingsInteractionDataService = settingsInteractionDataService;
            // Cache initialization runs in the background and is not awaited, so a very early read
            // may run before it finishes.
            Task.Run(() => _localPresetDataService.Initialize());
        }

        #endregion Constructors

        #region Public Methods

        /// <summary>
        /// The offline result is valid whenever the app is offline or the cache holds data. The
        /// backend is therefore reached here only when the app is online and the cache is empty.
        /// </summary>
        public async Task<PresetData> GetPresetDataAsync()
        {
            var maybeOfflineData = await GetPresetDataOfflineAsync();
            if (maybeOfflineData.IsValid) return maybeOfflineData.Object;
            var onlineData = await GetPresetDataOnlineAsync();
            return onlineData;
        }

        public async Task<PresetData> GetPresetDataOnlineAsync()
        {
            PresetData result;
            try

            {
                // When offline, the offline path is normally valid and is returned. It reads
                // connectivity again, so the fetch below runs only if the app switched to online
                // in between.
                if (!_appConnectivityService.IsOnline)
                {
                    var maybeOfflineData = await GetPresetDataOfflineAsync();
                    if (maybeOfflineData.IsValid) return maybeOfflineData.Object;
                }
                var onlinePresets = await _presetBackendService.GetPresetsAsync();
                var presetData = new Presets { ListOfPresets = onlinePresets };
                // The store is started without being awaited. Storing errors are logged inside
                // StoreDataInLocalCacheAsync and never reach this try block.
                StoreDataInLocalCacheAsync(presetData);
                result = await FromPresetsAsync(presetData);
            }
            catch (Exception exception)
            {
                Log.Exception(exception);
                // Any failure, whether from the backend or from the conversion, yields PresetData
                // with the builder's defaults instead of an exception.
                result = (new PresetDataBuilder()).Build();
            }
            return result;
        }

        public async Task UpdatePresetAsAcceptedAsync(DevicePreset devicePreset)
        {
            if (_interactionBackendService == null)
            {
                Log.Error("Dependency not set");
                return;
            }

            // A preset without a setting interaction URI is left untouched: it is neither marked
            // accepted nor re-cached.
            var interactionId = devicePreset.SettingInteractionUri;
            if (interactionId == null) return;
            // Accepted is set before the backend call. If MarkInteractionAsRead throws, the object
            // stays accepted in memory while the cache keeps the old state.
            devicePreset.Accepted = true;
            await _interactionBackendService.MarkInteractionAsRead(interactionId);
            await UpdateLocalPresetCache(devicePreset);
        }

        public async Task UpdateLocalPresetCache(DevicePreset updatedPreset)
        {
            // Reads through the offline-first path and rebuilds the whole list, swapping in
            // updatedPreset wherever the Link matches. Example: cached links A, B, C and an
            // updated preset with link B give GetFrom(A), GetFrom(updated), GetFrom(C). If no link
            // matches, the updated preset is not added.
            var currentPresets = (await GetPresetDataAsync()).Presets;
            var newPresets = new HashSet<Preset>();
            foreach (var devicePreset in currentPresets)
            {
                if (Equals(devicePreset.Link, updatedPreset.Link))
                    AddPresetForDevicePreset(updatedPreset, newPresets);
                else
                    AddPresetForDevicePreset(devicePreset, newPresets);
            }

            var newPresetPreset = new Presets { ListOfPresets = newPresets };
            
            StoreDataInLocalCacheAsync(newPresetPreset);
        }

        private void AddPresetForDevicePreset(DevicePreset updatedPreset, ISet<Preset> presetsToAddTo)
        {
            // The injected factory converts in the opposite direction from GetDevicePresetFactory.
            // It turns a DevicePreset back into the Preset form that the cache stores, and the
            // HashSet drops entries that compare equal.
            var newPreset = _devicePresetFactory.GetFrom(updatedPreset);
            presetsToAddTo.Add(newPreset);
        }

        public async Task<DevicePreset> GetPresetAsync(string presetLink)
        {
            // Returns null when no preset has the link. Static Equals also treats two null links
            // as a match.
            return (await GetPresetDataAsync()).Presets.FirstOrDefault(preset => Equals(preset.Link, presetLink));
        }

        /// <summary>
        /// Being async void, this lets callers start the store and move on. The try/catch keeps a
        /// failed store from escaping as an unhandled exception.
        /// </summary>
        private async void StoreDataInLocalCacheAsync(Presets presetsFromBackend)
        {
            try
            {
                await _localPresetDataService.StoreDataItemAsync(presetsFromBackend);
            }
            catch (Exception exception)
            {
                Log.Exception(exception);
            }
        }

        private async Task<Maybe<PresetData>> GetPresetDataOfflineAsync()
        {
            var isOnline = _appConnectivityService.IsOnline;
            var cachedData = _localPresetDataService.DataItem;
            var dataIsInCache = cachedData != null;
            // When offline with no cache, cachedData is null and the conversion returns an empty
            // set. The result is then a valid but empty PresetData.
            if (!isOnline || dataIsInCache)
            {
                var result = await FromPresetsAsync(cachedData);
                return new MaybeBuilder<PresetData>().WithIsValid(true).WithWrappedObject(result).Build();
            }
            return new MaybeBuilder<PresetData>().WithIsValid(false).Build();
        }

        private async Task<PresetData> FromPresetsAsync(Presets presets)
        {
            var devicePresets = await PresetsAsDevicePresetsAsync(presets);
            return new PresetDataBuilder().WithPresets(devicePresets).Build();
        }

        private async Task<IEnumerable<DevicePreset>> PresetsAsDevicePresetsAsync(Presets presets)
        {
            var devicePresetsForPresets = new HashSet<DevicePreset>();
            if ((presets == null) || (presets.ListOfPresets == null)) return devicePresetsForPresets;
            // A new factory is built on every conversion, wired with the localization, device
            // selection and setting interaction services.
            var devicePresetFactory = GetDevicePresetFactory();
            foreach (var preset in presets.ListOfPresets)
            {
                var settingInteraction =
                    await _settingsInteractionDataService.GetSettingInteractionForIdAsync(preset.Id);
                // Object is passed whether or not the lookup found an interaction, so the factory
                // also receives presets that have none.
                var devicePreset = await devicePresetFactory.GetFromAsync(preset, settingInteraction.Object);
                devicePresetsForPresets.Add(devicePreset);
            }
            return devicePresetsForPresets;
        }

        private DevicePresetFactory GetDevicePresetFactory()
        {
            var builder = new DeviceProgramForProgramFactoryBuilder();
            builder = builder.WithLocalizationService(_localizationService);
            builder = builder.WithDeviceSelectionService(_deviceSelectionService);
            builder = builder.WithSettingsInteractionDataService(_settingsInteractionDataService);
            return new DevicePresetFactory(builder.Build());
        }

        #endregion Private methods
    }
}
