/*
 * Supplies setting interactions from a local cache or the backend, offline-first like the preset
 * service. Reads answer from the cache, or with an empty list when offline with no cache. They
 * fetch from the backend only when online with an empty cache, and the fetched result is stored
 * before being returned. Lookups by device setting id or by interaction id search the list from
 * that same path and wrap the outcome in a Maybe.
 */
using Telravio.Core.Logging;
using Telravio.Core.Patterns;
using Telravio.Core.Patterns.Builder;
using GalneNix.Builder;
using GalneNix.Models;
using GalneNix.Models.Backend;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace GalneNix.Services
{
    /// <summary>
    ///     Combines the online and offline data source for interactions.
    /// </summary>
    public class SettingsInteractionDataService : ISettingsInteractionDataService
    {
        #region Fields

        private readonly IInteractionLocalDataService _interactionLocalDataService;
        private readonly IInteractionsBackendService _interactionBackendDataService;
        private readonly IAppConnectivityService _appConnectivityService;
        private readonly object _lock = new object();

        #endregion Fields

        #region Constructors

        public SettingsInteractionDataService(IInteractionLocalDataService interactionLocalDataService,
            IInteractionsBackendService interactionBackendDataService,
            IAppConnectivityService appConnectivityService)
        {
            _interactionLocalDataService = interactionLocalDataService;
            _interactionBackendDataService = interactionBackendDataService;
            _appConnectivityService = appConnectivityService;
            // Cache initialization is started in the background and not awaited.
            Task.Run(() => _interactionLocalDataService.Initialize());
        }

        #endregion Constructors

        #region Public Methods

        public async Task<SettingInteractionsData> GetSettingsDataAsync()
        {
            var maybeOfflineData = GetSettingsDataOffline();
            if (maybeOfflineData.IsValid) return maybeOfflineData.Object;
            var onlineData = await GetSettingsDataOnlineAsync();
            return onlineData;
        }

        private Maybe<SettingInteractionsData> GetSettingsDataOffline()
        {
            // The lock makes the connectivity check and the cache read a single step for
            // concurrent callers of this method; it does not cover storing.
            lock (_lock)
            {
                var isOnline = _appConnectivityService.IsOnline;
                var offilineCache = GetOfflineCache();
                // Only the online-with-no-cache case is invalid. Offline with no cache gives a
                // valid empty list, and cached data is used even when the app is online.
                if (isOnline && (offilineCache == null))
                {
                    return
                        new MaybeBuilder<SettingInteractionsData>().WithIsValid(false).Build();
                }
                var result = offilineCache == null
                    ? CreateDefaultSettingsData()
                    : CreateSettingsDataWithSettingsInteractions(offilineCache.SettingInteractions);
                return
                    new MaybeBuilder<SettingInteractionsData>()
                        .WithIsValid(true)
                        .WithWrappedObject(result)
                        .Build();
            }
        }


        public async Task<SettingInteractionsData> GetSettingsDataOnlineAsync()
        {
            SettingInteractionsData result;
            try
            {
                // When offline, this normally returns through the offline path, which is always
                // valid when IsOnline is false at its own read.
                if (!_appConnectivityService.IsOnline)
                {
                    var maybeOfflineData = GetSettingsDataOffline();
                    if (maybeOfflineData.IsValid)
                        return maybeOfflineData.Object;
                }

                var interactions = await _interactionBackendDataService.GetInteractions();
                // The backend result is cached before the null check, so a null response is also
                // passed to StoreDataItemAsync.
                await HandleInteractionDataToBeCached(interactions);

                // A null response gives empty data, and any exception from fetching or storing is
                // logged and also gives empty data.
                if (interactions == null)
                    return CreateDefaultSettingsData();

                result = CreateSettingsDataWithSettingsInteractions(interactions.SettingInteractions);
            }
            catch (Exception exception)
            {
                Log.Exception(exception);
                result = CreateDefaultSettingsData();
            }
            return result;
        }

        private Interactions GetOfflineCache()
        {
            return _interactionLocalDataService.DataItem;
        }

        private async Task HandleInteractionDataToBeCached(Interactions interactions)
        {
            // Without a local data service, the store is skipped after an error log and the
            // fetched data is still returned.
            if (_interactionLocalDataService == null)
            {
                Log.Error("Dependency not set");
                return;
            }
            await _interactionLocalDataService.StoreDataItemAsync(interactions);
        }

        private static SettingInteractionsData CreateDefaultSettingsData()
        {
            return
                new SettingInteractionsDataBuilder()
                    .WithSettingsInteractions(new List<SettingInteraction>())
                    .Build();
        }

        private static SettingInteractionsData CreateSettingsDataWithSettingsInteractions(
            IEnumerable<SettingInteraction> settingInteractions)
        {
            return
                new SettingInteractionsDataBuilder()
                    .WithSettingsInteractions(settingInteractions)
                    .Build();
        }


        /// <summary>
        /// Matches on the interaction's HearingDeviceSetting Id, which is what the preset service
        /// passes as a preset id. Null interactions and interactions without a HearingDeviceSetting
        /// are skipped. Static Equals compares the values, so null matches null.
        /// </summary>
        public async Task<Maybe<SettingInteraction>> GetSettingInteractionForIdAsync(int? id)
        {
            var settingsInteractions = await GetSettingInteractionsAsync();
            var notFoundMaybe = new MaybeBuilder<SettingInteraction>()
                .WithIsValid(false).Build();
            // A null list and no match both give an invalid Maybe.
            if (settingsInteractions == null) return notFoundMaybe;
            var result = settingsInteractions
                .Where(interaction => interaction != null)
                .FirstOrDefault(interaction =>
                {
                    var settingInteractionsPreset = interaction.HearingDeviceSetting;
                    if (settingInteractionsPreset == null)
                        return false;
                    return Equals(settingInteractionsPreset.Id, id);
                });
            if (result == null) return notFoundMaybe;
            return
                new MaybeBuilder<SettingInteraction>()
                    .WithIsValid(true)
                    .WithWrappedObject(result)
                    .Build();
        }

        private async Task<List<SettingInteraction>> GetSettingInteractionsAsync()
        {
            // Goes through the offline-first read, so any lookup may trigger a backend fetch when
            // the app is online and the cache is empty.
            var settingsData = await GetSettingsDataAsync();
            var settingsInteractions = settingsData.SettingInteractions;
            return settingsInteractions;
        }

        /// <summary>
        /// Unlike GetSettingInteractionForIdAsync, this matches the interaction's own Id, and the
        /// Maybe is valid exactly when a match was found.
        /// </summary>
        public async Task<Maybe<SettingInteraction>> GetSettingInteractionForSettingInteractionIdAsync(int id)
        {
            var result = (await GetSettingInteractionsAsync())
                .FirstOrDefault(setting => Equals(setting.Id, id));
            return
                new MaybeBuilder<SettingInteraction>()
                    .WithIsValid(result != null)
                    .WithWrappedObject(result).Build();
        }

        #endregion Public Methods
    }
}
