/*
 * Builds the app's list of settings from device programs and presets, taken from local caches or
 * fetched online first, and drives selecting, accepting, resetting and updating a setting.
 * Selecting copies the current remote-fitting data into the cache of the setting being left and
 * stores the new setting's data. It then enqueues a command that sends the program or preset to
 * the hearing instrument and records it as the remote-fitting data. An online refresh compares the
 * offline and online lists by update date, updates program caches and raises SettingsChanged and
 * ShowInAppNotification. The selected setting is found by a link read from the local value store.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Telravio.Core.Builder;
using Telravio.Core.Logging;
using Telravio.Core.Models;
using Telravio.Core.Patterns;
using Telravio.Core.Patterns.Builder;
using Telravio.Core.Services;
using Autofac;
using Foundation.Core.BusinessLayer;
using GalneNix.Builder;
using GalneNix.Enums;
using GalneNix.Extensions;
using GalneNix.Models;
using GalneNix.Models.EventArgs;
using MyHearing.Core;
using DORVINIX.SAT.Fitting.DeviceAccess.CloudProMobile.Options;
using Setting = GalneNix.Models.Setting;

namespace GalneNix.Services
{
    public class SettingsService : ISettingsService
    {
        private readonly IPresetDataService _presetDataService;
        private readonly IProgramDataService _programDataService;
        private readonly ILocalValueStoreService _localValueStoreService;
        private readonly IRemoteFittingDataService _remoteFittingDataService;
        private readonly ISettingsInteractionDataService _settingsInteractionDataService;
        private readonly IHearingDeviceService _deviceSelectionService;
        private readonly ICommandExecutionService _commandExecutionService;
        /// <summary>
        /// Held only in memory for callers: set through StoredSetting and cleared by
        /// ClearStoredSettting. Nothing else in this class reads it.
        /// </summary>
        private ISetting _storedSetting;
        private readonly IDeviceAccess _deviceAccess;

        public ISetting StoredSetting
        {
            get { return _storedSetting; }
            set { _storedSetting = value; }
        }

        public void ClearStoredSettting()
        {
            _storedSetting = null;
        }

        public void RaiseApplyStoredSettingEvent()
        {
            // Raised with null event args, so handlers must not read the args.
            ApplyStoredSetting?.Invoke(this, null);
        }

        public event EventHandler<SettingChangedArgs> SettingsChanged;
        public event EventHandler<InAppNotificationArgs> ShowInAppNotification;
        public event EventHandler ApplyStoredSetting;

        public SettingsService(IPresetDataService presetDataService, IProgramDataService programDataService,
            ILocalValueStoreService localValueStoreService,
            IRemoteFittingDataService remoteFittingDataService, ISettingsInteractionDataService settingsInteractionDataService,
            IHearingDeviceService deviceSelectionService, ICommandExecutionService commandExecutionService, IDeviceAccess deviceAccess)
        {
            _deviceAccess = deviceAccess;
            _commandExecutionService = commandExecutionService;
            _deviceSelectionService = deviceSelectionService;
            _settingsInteractionDataService = settingsInteractionDataService;
            _remoteFittingDataService = remoteFittingDataService;
            _localValueStoreService = localValueStoreService;
            _programDataService = programDataService;
            _presetDataService = presetDataService;
            new CloudProgrammerOptions();
        }

        /// <summary>
        /// Reads programs and presets from the local caches only, with no network fetch.
        /// </summary>
        public async Task<SettingsData> GetSettingsAsync()
        {
            return await HandleGetSettingsAsync(false);
        }

        /// <summary>
        /// Setting interactions are refreshed before programs and presets are fetched online.
        /// </summary>
        public async Task<SettingsData> GetSettingsOnlineAsync()
        {
            await UpdateSettingInteractionsOnlineAsync();
            return await HandleGetSettingsAsync(true);
        }

        private async Task UpdateSettingInteractionsOnlineAsync()
        {
            await _settingsInteractionDataService.GetSettingsDataOnlineAsync();
        }

        /// <summary>
        /// Programs must be added before presets, because preset numbering continues from the last
        /// setting already in the set.
        /// </summary>
        private async Task<SettingsData> HandleGetSettingsAsync(bool hasToFetchOnline)
        {
            var settings = new HashSet<Setting>();
            await GetSettingsFromDevicePrograms(settings, hasToFetchOnline);
            await GetSettingsFromDevicePresets(settings, hasToFetchOnline);
            return new SettingsDataBuilder()
                .WithSettings(settings)
                .Build();
        }

        private async Task GetSettingsFromDevicePrograms(ISet<Setting> settings, bool hasToFetchOnline)
        {
            // Null program data leaves the set untouched with no log. A null Programs list is
            // logged as an error.
            var programData = hasToFetchOnline ? await _programDataService.GetProgramDataOnlineAsync() : await _programDataService.GetProgramDataAsync();
            if (programData == null)
            {
                return;
            }
            var programs = programData.Programs;
            if (programs == null)
            {
                Log.Error("Error while getting programs");
                return;
            }
            // Programs are added in ascending Number order, so the last one added carries the
            // highest program number.
            foreach (var program in programs.OrderBy(program => program.Number))
            {
                var setting = new SettingBuilder()
                    .WithDataFromProgram(program)
                    .Build();
                settings.Add(setting);
            }
        }

        private async Task<ProgramData> GetProgramDataAsync()
        {
            return await _programDataService.GetProgramDataAsync();
        }

        private async Task GetSettingsFromDevicePresets(ISet<Setting> settings, bool hasToFetchOnline)
        {
            var presetData = hasToFetchOnline ? await _presetDataService.GetPresetDataOnlineAsync() : await _presetDataService.GetPresetDataAsync();
            if (presetData == null)
            {
                return;
            }
            // Presets are numbered after the last setting in the set. If it has ProgramNumber 3,
            // the first preset gets 4 and the next 5. With no programs, numbering starts at 0.
            var lastOrDefault = settings.LastOrDefault();
            var programNumber = lastOrDefault == null ? 0 : lastOrDefault.ProgramNumber + 1;
            foreach (var preset in presetData.Presets)
            {
                var setting = new SettingBuilder()
                    .WithDataFromPreset(preset)
                    .Build();
                setting.ProgramNumber = programNumber++;
                settings.Add(setting);
            }
        }

        private async Task<PresetData> GetPresetDataAsync()
        {
            return await _presetDataService.GetPresetDataAsync();
        }

        /// <summary>
        /// Persistent settings are backed by device programs and all others by presets. The
        /// Accepted flag is set on the object first, then the matching store is updated, and
        /// finally an Update change is raised for the setting's link.
        /// </summary>
        public async Task AcceptSettingAsync(ISetting settingToAccept)
        {
            settingToAccept.Accepted = true;
            if (settingToAccept.IsPersistent)
            {
                var program = await GetProgramForSettingAsync(settingToAccept);
                await _programDataService.UpdateProgramAsAcceptedAsync(program);
            }
            else
            {
                var preset = await GetPresetForSetting(settingToAccept);
                await _presetDataService.UpdatePresetAsAcceptedAsync(preset);
            }
            var changedArgs = new SettingChangedArgsBuilder()
                .WithSettingLink(settingToAccept.Link)
                .WithType(SettingChangeType.Update)
                .Build();
            OnSettingChanged(changedArgs);
        }

        public async Task<DevicePreset> GetPresetForSetting(ISetting settingToAccept)
        {
            return await _presetDataService.GetPresetAsync(settingToAccept.Link);
        }

        public async Task<DeviceProgram> GetProgramForSettingAsync(ISetting settingToAccept)
        {
            return await _programDataService.GetProgramAsync(settingToAccept.Link);
        }

        /// <summary>
        /// The stored link is compared with the links of settings built from the local caches. The
        /// result is invalid when no link is stored or no setting matches.
        /// </summary>
        public async Task<Maybe<Setting>> GetSelectedSettingAsync()
        {
            var linkOfSelectedSetting = _localValueStoreService.ReadStringValue(Setting.LocalValueStoreKey);

            var availableSettings = await GetAvailableSettingsAsync();
            var selectedSetting = availableSettings.FirstOrDefault(setting => Equals(setting.Link, linkOfSelectedSetting));

            return new MaybeBuilder<Setting>()
                .WithIsValid(selectedSetting != null && selectedSetting != null)
                .WithWrappedObject(selectedSetting)
                .Build();
        }

        private async Task<IEnumerable<Setting>> GetAvailableSettingsAsync()
        {
            var availableSettingsData = await GetSettingsAsync();
            var availableSettings = availableSettingsData.Settings;
            return availableSettings;
        }

        /// <summary>
        /// The current remote-fitting data is read after UpdateLocalsForReset and written into the
        /// setting's cache before the setting is selected. Selection then sends the reset program
        /// only if IsReset is still true on the setting.
        /// </summary>
        public async Task ResetToSettingsDefaults(ISetting settingToReset)
        {
            settingToReset.ResetDataToDefaults();
            _remoteFittingDataService.UpdateLocalsForReset();
            var data = GetCurrentSettingData();
            await UpdateSettingCacheData(settingToReset, data);
            await SelectSettingAsync(settingToReset);
        }

        private DeviceSettings GetCurrentSettingData()
        {
            return _remoteFittingDataService.GetCurrentSettingData();
        }

        /// <summary>
        /// Selection returns early only when all three hold: the setting equals the currently
        /// selected one, it is accepted or local (no valid interaction link), and it is not flagged
        /// as reset. A selected setting flagged IsReset therefore passes through and is sent again.
        /// </summary>
        public async Task SelectSettingAsync(ISetting settingToSelect)
        {
            var isSettingAlreadySelectedAsOnlineApprovedSetting = Equals((await GetSelectedSettingAsync()).Object, settingToSelect);
            var isLocalSetting = !settingToSelect.SettingInteractionLink.IsValid;
            var selectedSetting = settingToSelect.Accepted || isLocalSetting;
            var notResetSetting = !settingToSelect.IsReset;
            var conditionForSettingAlreadySelectedAndApprovedAndNotReset = selectedSetting && notResetSetting;
            var isSelectedSetting = isSettingAlreadySelectedAsOnlineApprovedSetting && conditionForSettingAlreadySelectedAndApprovedAndNotReset;
            if (isSelectedSetting)
            {
                return;
            }
            // The outgoing setting's cache must be written before the new setting's data is
            // stored, so the live remote-fitting data is kept with the setting being left.
            await UpdateCacheForNowToBeUnselectedSetting();
            await UpdateSettingCacheData(settingToSelect, settingToSelect.Data);
            if (settingToSelect.IsPersistent)
            {
                // ProgramNumber becomes the position in the locally built list. A preset uses the
                // position of its base program instead.
                settingToSelect.ProgramNumber = await GetIndexOfAsync(settingToSelect.Link);
                await HandleSelectSettingAsProgramAsync(settingToSelect);
            }
            else
            {
                settingToSelect.ProgramNumber = await GetIndexOfAsync(settingToSelect.BaseProgramLink.Object);
                await HandleSelectSettingAsPresetAsync(settingToSelect);
            }
        }

        /// <summary>
        /// In persistent configuration, a setting sharing a valid interaction link with the
        /// selected one is replaced by the selected setting's own object before selecting.
        /// </summary>
        public async Task SelectSettingPersistentCaseProtection(ISetting setting)
        {
            if (await IsCurrentlySelectedSettingIsSameInPersistentCase(setting))
            {
                var selectedSetting = await GetSelectedSettingAsync();
                var settingToUnselect = selectedSetting.Object;
                await SelectSettingAsync(settingToUnselect);
            }
            else
                await SelectSettingAsync(setting);
        }

        /// <summary>
        /// Same substitution as for selection, applied before accepting.
        /// </summary>
        public async Task AcceptSettingPersistentCaseProtection(ISetting setting)
        {
            if (await IsCurrentlySelectedSettingIsSameInPersistentCase(setting))
            {
                var selectedSetting = await GetSelectedSettingAsync();
                var settingToUnselect = selectedSetting.Object;
                await AcceptSettingAsync(settingToUnselect);
            }
            else
                await AcceptSettingAsync(setting);
        }

        public async Task<bool> IsCurrentlySelectedSettingIsSameInPersistentCase(ISetting setting)
        {
            // The cast yields null for an ISetting that is not a Setting, which makes the
            // comparison false.
            var settingtoSelect = setting as Setting;
            var isPersistentMode = _deviceSelectionService.PersistentConfiguration;
            var selectedSetting = await GetSelectedSettingAsync();
            var settingToUnselect = selectedSetting.Object;
            var isSelectAndUnselectIsSame = IsSelectAndUnselectIsSame(settingtoSelect, settingToUnselect);
            return isPersistentMode && isSelectAndUnselectIsSame;
        }

        /// <summary>
        /// Two settings match only if both are non-null and both have valid, equal interaction
        /// links. Two local settings without a link never match.
        /// </summary>
        private static bool IsSelectAndUnselectIsSame(Setting settingObject, Setting settingToUnselect)
        {
            return settingObject != null && settingToUnselect != null &&
                   settingObject.SettingInteractionLink.IsValid &&
                   settingToUnselect.SettingInteractionLink.IsValid &&
                   Equals(settingObject.SettingInteractionLink, settingToUnselect.SettingInteractionLink);
        }

        /// <summary>
        /// When nothing is selected, the object is null, and UpdateSettingCacheData logs an error
        /// and returns.
        /// </summary>
        private async Task UpdateCacheForNowToBeUnselectedSetting()
        {
            var selectedSetting = await GetSelectedSettingAsync();
            var settingToUnselect = selectedSetting.Object;
            var data = GetCurrentSettingData();
            await UpdateSettingCacheData(settingToUnselect, data);
        }

        /// <summary>
        /// Persistent settings write into the program cache and others into the preset cache. Both
        /// are marked accepted whatever their previous state. Only presets also take the setting's
        /// name.
        /// </summary>
        private async Task UpdateSettingCacheData(ISetting settingToUpdate, DeviceSettings data)
        {
            if (Equals(settingToUpdate, null))
            {
                Log.Error("Invalid setting");
                return;
            }
            if (settingToUpdate.IsPersistent)
            {
                var program = await GetProgramForSettingAsync(settingToUpdate);
                program.Settings = data;
                program.Accepted = true;
                await UpdateProgramCacheDataAsync(program);
                return;
            }
            var preset = await GetPresetForSetting(settingToUpdate);
            preset.Settings = data;
            preset.Accepted = true;
            preset.Name = settingToUpdate.Name;
            await _presetDataService.UpdateLocalPresetCache(preset);
        }

        private async Task UpdateProgramCacheDataAsync(DeviceProgram program)
        {
            await _programDataService.UpdateLocalProgramCache(program);
        }

        /// <summary>
        /// The program is looked up in the local program data by link. If the found program reports
        /// IsUnset, nothing is sent and the remote-fitting data is left unchanged.
        /// </summary>
        private async Task HandleSelectSettingAsProgramAsync(ISetting settingToSelect)
        {
            var programData = await GetProgramDataAsync();
            if (programData == null)
            {
                Log.Error("Could not find setting in programs");
                return;
            }
            var foundProgram = programData.Programs.FirstOrDefault(program => settingToSelect.Link.Equals(program.Link));
            if (foundProgram.IsUnset)
            {
                Log.Error("Could not find setting in programs");
                return;
            }
            // The reset path sends regardless of AutomaticallyPlayOnSelection and clears IsReset
            // so a later selection does not resend it. The remote-fitting data is updated even
            // when nothing is sent.
            if (settingToSelect.IsReset)
            {
                SendResetSettingAsProgramToHiAsync(foundProgram);
                settingToSelect.IsReset = false;
            }
            else if (settingToSelect.AutomaticallyPlayOnSelection)
                SendSettingAsProgramToHiAsync(foundProgram);
            _remoteFittingDataService.SetRemoteFittingData(foundProgram);
        }

        /// <summary>
        /// Commands go to the queue under the acoustic command key. The returned task is not
        /// awaited here. The reset body uses the injected device access and always sends the plain
        /// setting.
        /// </summary>
        private void SendResetSettingAsProgramToHiAsync(DeviceProgram foundProgram)
        {
            var task = new EnqueableCommandBuilder()
                .WithKey(ServiceThreadId.AccusticCommand.ToString())
                .WithBody(() => SendHiResetSettingOfProgram(foundProgram))
                .Build();
            _commandExecutionService.EnqueueAsync(task);
        }

        private void SendHiResetSettingOfProgram(DeviceProgram foundProgram)
        {
            foundProgram.SendHiSetting(_deviceAccess);
        }

        private void SendSettingAsProgramToHiAsync(DeviceProgram foundProgram)
        {
            var task = new EnqueableCommandBuilder()
                .WithKey(ServiceThreadId.AccusticCommand.ToString())
                .WithBody(() => SendHiSettingOfProgram(foundProgram))
                .Build();
            _commandExecutionService.EnqueueAsync(task);
        }

        /// <summary>
        /// TELECARE_1_0 sends the plain setting and TELECARE_2_0 sends the four-band setting. None
        /// or any other value logs an error and falls back to the plain setting. Device access is
        /// resolved from the container each time.
        /// </summary>
        private void SendHiSettingOfProgram(DeviceProgram foundProgram)
        {
            switch (GetTeleCareVersion())
            {
                case TeleCareVersion.None:
                    break;
                case TeleCareVersion.TELECARE_1_0:
                    foundProgram.SendHiSetting(this.ResolveDeviceAccess());
                    return;
                case TeleCareVersion.TELECARE_2_0:
                    foundProgram.SendHiFourBandSetting(this.ResolveDeviceAccess());
                    return;
                default:
                    break;
            }
            Log.Error("TeleCareVersion is unset");
            foundProgram.SendHiSetting(this.ResolveDeviceAccess());
        }

        private TeleCareVersion GetTeleCareVersion()
        {
            return _deviceSelectionService.TeleCareVersion;
        }

        /// <summary>
        /// Presets are sent to the instrument only when the version is not TELECARE_2_0. The
        /// remote-fitting data is set in both cases.
        /// </summary>
        private async Task HandleSelectSettingAsPresetAsync(ISetting settingToSelect)
        {
            var presetData = await GetPresetDataAsync();
            if (presetData == null)
            {
                Log.Error("Could not find preset for setting");
                return;
            }
            var foundPreset = presetData.Presets.FirstOrDefault(preset => settingToSelect.Link.Equals(preset.Link));
            if (foundPreset.IsUnset)
            {
                Log.Error("Could not find preset for setting");
                return;
            }
            if (!Equals(GetTeleCareVersion(), TeleCareVersion.TELECARE_2_0))
            {
                SendSettingAsPresetToHiAsync(foundPreset);
            }
            _remoteFittingDataService.SetRemoteFittingData(foundPreset);
        }

        private void SendSettingAsPresetToHiAsync(DevicePreset foundPreset)
        {
            var task = new EnqueableCommandBuilder()
                .WithKey(ServiceThreadId.AccusticCommand.ToString())
                .WithBody(() => foundPreset.SendHiSetting(this.ResolveDeviceAccess()))
                .Build();
            _commandExecutionService.EnqueueAsync(task);
        }

        /// <summary>
        /// Searches only the settings built from the local caches.
        /// </summary>
        public async Task<Maybe<ISetting>> FindAsync(string settingLink)
        {
            var availableSettings = (await GetSettingsAsync()).Settings;
            return FindSettingMaybe(settingLink, availableSettings);
        }

        /// <summary>
        /// A null input gives an invalid result without searching.
        /// </summary>
        private static Maybe<ISetting> FindSettingMaybe(string settingLink, IEnumerable<Setting> availableSettingsQuery)
        {
            if (availableSettingsQuery == null)
            {
                return new MaybeBuilder<ISetting>()
                    .WithIsValid(false)
                    .Build();
            }

            Func<Setting, bool> predicateForPreset = setting => setting.Link.Equals(settingLink);
            var availableSettings = availableSettingsQuery.ToList();
            var foundSetting = FindSettingForPredicate(availableSettings, predicateForPreset);
            if (foundSetting == null)
                return new MaybeBuilder<ISetting>()
                    .WithIsValid(false)
                    .Build();
            // Maybe converts to bool through its validity. When the match has a valid base program
            // link and an empty name, the base program's setting is returned instead. A nameless
            // setting based on program P1 resolves to P1's setting.
            var hasBaseProgram = foundSetting.BaseProgramLink;
            if (hasBaseProgram && Equals(foundSetting.Name, string.Empty))
            {
                var baseProgram = hasBaseProgram.Object;
                foundSetting = FindSettingForPredicate(availableSettings, setting => setting.Link.Equals(baseProgram));
            }
            // Valid only if the final lookup, possibly by base link, found a setting.
            var isValid = foundSetting != null && !SettingIsUnset(foundSetting);
            return new MaybeBuilder<ISetting>()
                .WithIsValid(isValid)
                .WithWrappedObject(foundSetting)
                .Build();
        }

        private static Setting FindSettingForPredicate(IEnumerable<Setting> availableSettings, Func<Setting, bool> predicateForPreset)
        {
            return availableSettings.FirstOrDefault(predicateForPreset);
        }

        private static bool SettingIsUnset(Setting foundSetting)
        {
            return Equals(foundSetting, null);
        }

        /// <summary>
        /// Declared async void, so callers cannot await it, and any exception inside is caught and
        /// logged here. Offline data is read before the online fetch so the delta is computed
        /// against the state before the refresh.
        /// </summary>
        public async void FindNewSettingsAsync()
        {
            try
            {
                var offlineSettingsData = await GetSettingsAsync();
                var onlineSettingsData = await GetSettingsOnlineAsync();
                var offlineSettings = offlineSettingsData.Settings.ToList();
                var onlineSettings = onlineSettingsData.Settings.ToList();
                // An invalid delta, meaning the online list is empty, ends the run without events.
                var newSettings = GetSettingsDelta(offlineSettings, onlineSettings);
                if (!newSettings.IsValid)
                    return;
                var validNewSettings = newSettings.Object.ToList();
                // With no newer settings, only added or removed links are checked, and they
                // produce a single Reset event.
                if (!validNewSettings.Any())
                {
                    HandleSettingAddRemoveCases(offlineSettings, onlineSettings);
                    return;
                }
                await ApplyNewSettings(validNewSettings, offlineSettings);

                // Of the new settings that have a name, the one with the latest UpdateDate drives
                // the in-app notification, which is shown only if it is not yet accepted.
                var lastOrDefault = validNewSettings.OrderBy(setting => setting.UpdateDate)
                    .LastOrDefault(setting => !string.IsNullOrEmpty(setting.Name));
                if (!lastOrDefault.Accepted)
                {
                    NotifyInAppNotification(lastOrDefault);
                }
            }
            catch (Exception exception)
            {
                Log.Exception(exception);
            }
        }

        private void HandleSettingAddRemoveCases(IEnumerable<Setting> offlineSettings, IEnumerable<Setting> onlineSettings)
        {
            if (!IsAnySettingAddedORRemoved(offlineSettings, onlineSettings))
            {
                return;
            }
            var changedArgs = new SettingChangedArgsBuilder()
                .WithType(SettingChangeType.Reset)
                .Build();
            OnSettingChanged(changedArgs);
        }

        /// <summary>
        /// Link strings are compared in both directions. Offline {A,B} against online {A,C} differ
        /// both ways and return true. Any exception is logged and counts as no change, so no Reset
        /// event follows.
        /// </summary>
        private bool IsAnySettingAddedORRemoved(IEnumerable<Setting> offlineSettings, IEnumerable<Setting> onlineSettings)
        {
            try
            {
                var onlineSettingsLinks = onlineSettings.Select(setting => setting.Link.Link);
                var offlineSettingsLinks = offlineSettings.Select(setting => setting.Link.Link);
                var removedSettings = onlineSettingsLinks.Except(offlineSettingsLinks);
                var addedSettings = offlineSettingsLinks.Except(onlineSettingsLinks);
                return removedSettings.Any() || addedSettings.Any();
            }
            catch (Exception exception)
            {
                Log.Exception(exception);
                return false;
            }
        }

        /// <summary>
        /// The caller awaits this, so the notification step that follows runs after the cache
        /// updates finish.
        /// </summary>
        private async Task ApplyNewSettings(IEnumerable<Setting> newSettings, IEnumerable<Setting> offlineSettings)
        {
            if (newSettings == null || !newSettings.Any())
                return;
            var isPersistent = _deviceSelectionService.PersistentConfiguration;
            foreach (var newSetting in newSettings)
            {
                await HandleUpdateEmployeeSettings(newSetting);
                // In persistent configuration every new setting is reported as Update. Otherwise
                // it is Update only if the offline list already had its link, else Add.
                bool isUpdate = isPersistent || offlineSettings.Any(setting => setting.Link.Equals(newSetting.Link));
                NotifyAboutSettingsChange(isUpdate, newSetting.Link);
            }
        }

        /// <summary>
        /// Only persistent settings change the cache here: the setting's Data becomes the program's
        /// EmployeeSettings, and the program is marked accepted. Preset-based settings are left as
        /// they are.
        /// </summary>
        private async Task HandleUpdateEmployeeSettings(Setting newSetting)
        {
            if (!newSetting.IsPersistent)
            {
                return;
            }
            var program = await GetProgramForSettingAsync(newSetting);
            program.EmployeeSettings = newSetting.Data;
            program.Accepted = true;
            await UpdateProgramCacheDataAsync(program);
        }

        /// <summary>
        /// An empty or null online list yields an invalid result so the caller can stop early.
        /// </summary>
        private static Maybe<IEnumerable<Setting>> GetSettingsDelta(IEnumerable<Setting> offlineSettings, IEnumerable<Setting> onlineSettings)
        {
            if (onlineSettings == null || !onlineSettings.Any())
                return new MaybeBuilder<IEnumerable<Setting>>()
                    .WithIsValid(false)
                    .Build();

            var hasOfflineSettings = offlineSettings != null && offlineSettings.Any();
            // With no offline settings the cutoff is DateTime.MinValue, so every online setting
            // dated after it counts as new.
            var latestOfflineDate = hasOfflineSettings
                ? offlineSettings.OrderBy(setting => setting.UpdateDate).LastOrDefault().UpdateDate
                : DateTime.MinValue;

            // The comparison is strict. With offline newest at T2 and online settings at T1, T2
            // and T3, only the T3 setting is new. The query is lazy and runs when the caller
            // enumerates it.
            var settingsDelta = onlineSettings.Where(setting => setting.UpdateDate > latestOfflineDate);

            return new MaybeBuilder<IEnumerable<Setting>>()
                .WithIsValid(true)
                .WithWrappedObject(settingsDelta)
                .Build();
        }

        public async Task UpdateSettingOnlineAsync(string settingLink)
        {
            var oldSettingsData = await GetSettingsAsync();
            var isPersistent = _deviceSelectionService.PersistentConfiguration;
            // Update versus Add is decided from the local list before the online refresh, so a
            // link not known locally is reported as Add unless the configuration is persistent.
            var isUpdate = isPersistent ||
                           oldSettingsData.Settings.Any(setting => setting.Link.Equals(settingLink));

            await UpdateSettingInteractionsOnlineAsync();
            var updatedSettings = await GetSettingsForProgramOrPresetBasedSettingLink();
            // The link may resolve to its base program's setting. An unknown link is logged and no
            // event is raised.
            var settingMaybe = FindSettingMaybe(settingLink, updatedSettings);
            if (!settingMaybe)
            {
                Log.Error($"Cannot update unknown setting with link: {settingLink}");
                return;
            }
            var foundSetting = settingMaybe.Object;
            if (foundSetting.IsPersistent)
            {
                var program = await GetProgramForSettingAsync(foundSetting);
                program.EmployeeSettings = foundSetting.Data;
                program.Accepted = true;
                await UpdateProgramCacheDataAsync(program);
            }
            // The event carries the link that was passed in, even when lookup resolved to a base
            // program.
            NotifyAboutSettingsChange(isUpdate, settingLink);
        }

        /// <summary>
        /// The online fetch's result is discarded, and the lookup runs on local data. The Reset
        /// event is raised even when the link is not found, but the notification is raised only for
        /// a found setting.
        /// </summary>
        public async Task<Maybe<ISetting>> ResetSettingsAsync(ApiLink settingLink)
        {
            await GetSettingsOnlineAsync();
            var settings = await FindAsync(settingLink);
            var changedArgs = new SettingChangedArgsBuilder()
                .WithSettingLink(settingLink)
                .WithType(SettingChangeType.Reset)
                .Build();
            OnSettingChanged(changedArgs);
            if (!settings)
            {
                Log.Error("Received program which is not part of available ones");
                return settings;
            }
            NotifyInAppNotification(settings.Object);
            return settings;
        }

        /// <summary>
        /// Builds the same online program-then-preset set as an online fetch, but without
        /// refreshing setting interactions first.
        /// </summary>
        private async Task<HashSet<Setting>> GetSettingsForProgramOrPresetBasedSettingLink()
        {
            var settingsFromPresets = new HashSet<Setting>();
            await HandleUpdateSettingAsProgram(settingsFromPresets);
            await HandleUpdateSettingAsPreset(settingsFromPresets);
            return settingsFromPresets;
        }

        private async Task HandleUpdateSettingAsProgram(ISet<Setting> settingsFromProrams)
        {
            await GetSettingsFromDevicePrograms(settingsFromProrams, hasToFetchOnline: true);
        }

        private async Task HandleUpdateSettingAsPreset(ISet<Setting> settingsFromPresets)
        {
            await GetSettingsFromDevicePresets(settingsFromPresets, hasToFetchOnline: true);
        }

        private void NotifyAboutSettingsChange(bool isUpdate, string settingLink)
        {
            var type = isUpdate ? SettingChangeType.Update : SettingChangeType.Add;
            var changedArgs = new SettingChangedArgsBuilder()
                .WithSettingLink(settingLink)
                .WithType(type)
                .Build();
            OnSettingChanged(changedArgs);
        }

        private void OnSettingChanged(SettingChangedArgs changedArgs)
        {
            SettingsChanged?.Invoke(this, changedArgs);
        }

        /// <summary>
        /// Declared async void: the event is raised only after the name lookup completes, and
        /// callers cannot await it.
        /// </summary>
        public async void NotifyInAppNotification(ISetting setting)
        {
            var nameToShow = await GetSettingNameToShow(setting);
            var notificationArgs = new InAppNotificationArgsBuilder()
                .WithSetting(setting)
                .WithSettingNameToBeShown(nameToShow)
                .Build();
            OnNotifyInAppNotification(notificationArgs);
        }

        /// <summary>
        /// A setting with an empty name and a valid base program link shows the base program's
        /// name. If the base lookup fails, the error is logged and the setting's own name is used.
        /// </summary>
        private async Task<string> GetSettingNameToShow(ISetting setting)
        {
            var hasBaseProgram = setting.BaseProgramLink;
            var isUpdateOfProgramInPersistentMode = Equals(setting.Name, string.Empty) && hasBaseProgram.IsValid;
            var baseProgramMaybe = await FindAsync(hasBaseProgram.Object);

            var settingNameToShow = setting.Name;
            if (!baseProgramMaybe.IsValid)
            {
                Log.Error("Could not find base program, but there should be one");
                return settingNameToShow;
            }
            var baseProgram = baseProgramMaybe.Object;
            return isUpdateOfProgramInPersistentMode
                       ? baseProgram.Name
                       : settingNameToShow;
        }

        private void OnNotifyInAppNotification(InAppNotificationArgs notificationArgs)
        {
            ShowInAppNotification?.Invoke(this, notificationArgs);
        }

        /// <summary>
        /// A link that is not found returns 0, the same value as the first position. The list and
        /// the lookup come from separate GetSettingsAsync calls, so IndexOf depends on Setting
        /// equality between separately built objects and returns -1 when none is equal.
        /// </summary>
        public async Task<int> GetIndexOfAsync(ApiLink settingLink)
        {
            var availableSettings = await GetAvailableSettingsAsync();
            var listOfSettings = availableSettings.ToList();
            var baseProgram = await FindAsync(settingLink);
            if (!baseProgram)
            {
                return 0;
            }
            var foundObject = baseProgram.Object;
            var foundIndex = listOfSettings.IndexOf(foundObject as Setting);
            return foundIndex;
        }

        /// <summary>
        /// Built from the program config file only. Presets are not included.
        /// </summary>
        public async Task<SettingsData> GetSettingsFromHi()
        {
            var settings = new HashSet<Setting>();
            await GetSettingsFromConfigFile(settings);
            return new SettingsDataBuilder()
                .WithSettings(settings)
                .Build();
        }

        private async Task GetSettingsFromConfigFile(ISet<Setting> settings)
        {
            var programData = await _programDataService.GetProgramDataFromConfigFile();

            if (programData == null)
            {
                return;
            }
            var programs = programData.Programs;
            if (programs == null)
            {
                Log.Error("Error while getting programs");
                return;
            }
            foreach (var program in programs.OrderBy(program => program.Number))
            {
                var setting = new SettingBuilder()
                    .WithDataFromProgram(program)
                    .Build();
                settings.Add(setting);
            }
        }

        /// <summary>
        /// A new lifetime scope is opened on the global container for each call and disposed when
        /// the method returns the resolved instance.
        /// </summary>
        private IDeviceAccess ResolveDeviceAccess()
        {
            using (var scope = Foundation.Core.BusinessLayer.Configuration.AutofacContainer.IoCContainer.BeginLifetimeScope())
            {
                return scope.Resolve<IDeviceAccess>();
            }
        }
    }
}
