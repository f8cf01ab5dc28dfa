/*
 * Supplies the app's program list, preferring the cached copy, falling back to the backend, and
 * converting backend or config-file programs into DeviceProgram objects. Reads go through
 * GetProgramDataAsync, which uses the cache whenever one exists or the device is offline. Online
 * fetches and config-file loads overwrite the cache without waiting for the write. Accepting a
 * program marks its interaction read on the backend, refreshes settings data and then rewrites the
 * cached list with the changed program. Backend-to-device conversion uses a builder-made factory,
 * and device-to-backend conversion uses the injected one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Telravio.Core.Logging;
using Telravio.Core.Patterns;
using Telravio.Core.Patterns.Builder;
using Autofac;
using GalneNix.Builder;
using GalneNix.Factories;
using GalneNix.Models;
using ProgramFromCfg = Foundation.Core.BusinessLayer.DataStructures.Program;
using ProgramFromBackend = GalneNix.Models.Backend.Program;

namespace GalneNix.Services
{
    public class ProgramDataService : IProgramDataService
    {
        /// <summary>
        /// A trailing marker on program names, which the config-file loader strips before comparing
        /// names.
        /// </summary>
        public static readonly string MarkAsUnAcceptedSuffix = "*";
        
        private readonly IAppConnectivityService _appConnectivityService;
        private readonly IDeviceProgramDataService<ProgramFromBackend> _programBackendService;
        private readonly IDeviceProgramLocalDataService _localProgramDataService;
        private readonly ILocalizationService _localizationService;
        private readonly IHearingDeviceService _deviceSelectionService;
        private readonly ISettingsInteractionDataService _settingsInteractionDataService;
        private readonly IInteractionsBackendService _interactionsBackendService;
        private readonly IDeviceProgramFactory<ProgramFromBackend> _deviceProgramFactory;

        public ProgramDataService(
            IDeviceProgramLocalDataService localProgramDataService, 
            IDeviceProgramDataService<ProgramFromBackend> programBackendService,
            IAppConnectivityService appConnectivityService,
            ILocalizationService localizationService, 
            IHearingDeviceService deviceSelectionService,
            ISettingsInteractionDataService settingsInteractionDataService,
            IInteractionsBackendService interactionsBackendService, 
            IDeviceProgramFactory<ProgramFromBackend> deviceProgramFactory)
        {
            _deviceProgramFactory = deviceProgramFactory;
            _interactionsBackendService = interactionsBackendService;
            _localProgramDataService = localProgramDataService;
            _programBackendService = programBackendService;
            _appConnectivityService = appConnectivityService;
            _localizationService = localizationService;
            _deviceSelectionService = deviceSelectionService;
            _settingsInteractionDataService = settingsInteractionDataService;
            
            // Local cache initialization is started in the background and not awaited, so DataItem
            // may still be null at the first request, and that read may then go to the backend.
            Task.Run(() => _localProgramDataService.Initialize());
        }

        public async Task<ProgramData> GetProgramDataAsync()
        {
            // A valid offline result can still hold no programs. When offline with no cache, null
            // is converted, the converter returns null for it, and that null is what is handed to
            // the builder.
            var offlineResult = await GetProgramDataOfflineAsync();
            
            // Die gecachten Daten sind nutzbar, desswegen werden sie verwendet.
            if (offlineResult.IsValid)
            {
                return offlineResult.Object;
            }

            // Die Program-Daten sind nicht gecachet. Deswegen müssen sie online
            // abgerufen werden.
            return await GetProgramDataOnlineAsync();
        }

        private async Task<Maybe<ProgramData>> GetProgramDataOfflineAsync()
        {
            // Being offline or having cached data each makes the result valid; only being online
            // without a cache is invalid, which sends the caller to the backend.
            var isOffline = !_appConnectivityService.IsOnline;
            var cachedItem = _localProgramDataService.DataItem;
            var hasCachedItem = cachedItem != null;
            
            // Es besteht keine Internetverbindung oder es sind bereits Cache-Daten vorhanden,
            // deshalb werden diese genutzt.
            if (isOffline || hasCachedItem)
            {
                var result = await FromProgramsAsync(cachedItem);
                return new MaybeBuilder<ProgramData>()
                    .WithIsValid(true)
                    .WithWrappedObject(result)
                    .Build();
            }

            return new MaybeBuilder<ProgramData>()
                .WithIsValid(false)
                .Build();
        }

        public async Task<ProgramData> GetProgramDataOnlineAsync()
        {
            try
            {
                // GetProgramDataOfflineAsync treats being offline as valid, so this branch returns
                // the cache, or a result without programs, and the backend call is skipped.
                if (!_appConnectivityService.IsOnline)
                {
                    // Die Onlineabfrage darf sich nicht lange im Ladebildschirm aufhalten. Deshalb
                    // wird die Netzwerkabfrage übersppringt, falls keine Internetverbindung besteht.
                    // Stattdessen werden die Cache-Daten zurückgegeben.
                    var offlineResult = await GetProgramDataOfflineAsync();
                    if (offlineResult.IsValid)
                    {
                        return offlineResult.Object;
                    }
                }

                var programs = await _programBackendService.GetProgramsAsync();
                var backendPrograms = new Models.Backend.Programs
                {
                    ListOfPrograms = programs
                };

                // The cache write is started without being awaited, and conversion continues at
                // once on the same fetched data.
                StoreDataInCacheAsync(backendPrograms);
                return await FromProgramsAsync(backendPrograms);
            }
            catch (Exception ex)
            {
                Log.Exception(ex);
            }

            // Any failure is logged and turned into an empty ProgramData from the builder instead
            // of an exception.
            return new ProgramDataBuilder().Build();
        }

        public async Task UpdateProgramAsAcceptedAsync(DeviceProgram deviceProgram)
        {
            if (_interactionsBackendService == null)
            {
                Log.Error("Dependency not set");
                return;
            }

            // Wenn das Programm ein sogenanntes "unacceptedProgram" ist, dann sollte 
            // die Interaktion beim Backend erfasst werden. Anstonsten allerdings nicht.
            var settingInteractionUri = deviceProgram.SettingInteractionUri;
            if (settingInteractionUri == null)
            {
                return;
            }
            
            // Accepted is set on the passed object before the backend calls, so it stays true even
            // when marking the interaction read fails.
            deviceProgram.Accepted = true;
            await _interactionsBackendService.MarkInteractionAsRead(settingInteractionUri);
            await _settingsInteractionDataService.GetSettingsDataOnlineAsync();
            await UpdateLocalProgramCache(deviceProgram);
        }

        public async Task UpdateLocalProgramCache(DeviceProgram updatedProgram)
        {
            // Reads through the cache-first path, then rebuilds the whole list, putting the
            // updated program in place of the entry whose Link is equal; Object.Equals treats two
            // null links as equal. If no link matches, the cache is rewritten with the old
            // programs only. Programs must not be null here, or the loop throws.
            var deviceProgramsAvailable = (await GetProgramDataAsync()).Programs;
            // A HashSet collects the backend programs, so entries the set considers equal are
            // stored once.
            var updatedPrograms = new HashSet<ProgramFromBackend>();

            foreach (var deviceProgramAvailable in deviceProgramsAvailable)
            {
                if (Object.Equals(deviceProgramAvailable.Link, updatedProgram.Link))
                {
                    AddProgramForDeviceProgram(updatedProgram, updatedPrograms);
                }
                else
                {
                    AddProgramForDeviceProgram(deviceProgramAvailable, updatedPrograms);
                }
            }

            var wrapperProgramFromBackend = new Models.Backend.Programs
            {
                ListOfPrograms = updatedPrograms
            };

            StoreDataInCacheAsync(wrapperProgramFromBackend);
        }

        private void AddProgramForDeviceProgram(DeviceProgram deviceProgramAvailable, HashSet<ProgramFromBackend> updatedPrograms)
        {
            var program = _deviceProgramFactory.GetFrom(deviceProgramAvailable);
            updatedPrograms.Add(program);
        }

        public async Task<DeviceProgram> GetProgramAsync(string programLink)
        {
            var programDatas = await GetProgramDataAsync();
            // Returns the first program with an equal link, or the default value when none matches
            // or Programs is null.
            return programDatas.Programs?.FirstOrDefault(program => Object.Equals(program.Link, programLink)) ?? default(DeviceProgram);
        }

        /// <summary>
        /// As async void, it cannot be awaited by callers and returns to them at its first
        /// incomplete await.
        /// </summary>
        private async void StoreDataInCacheAsync(Models.Backend.Programs programsFromBackend)
        {
            await _localProgramDataService.StoreDataItemAsync(programsFromBackend);
        }

        private async Task<ProgramData> FromProgramsAsync(Models.Backend.Programs programs)
        {
            var deviceProgram = await ProgramsAsDeviceProgramsAsync(programs);
            return new ProgramDataBuilder()
                .WithPrograms(deviceProgram)
                .Build();
        }

        private async Task<IEnumerable<DeviceProgram>> ProgramsAsDeviceProgramsAsync(Models.Backend.Programs programs)
        {
            // Missing input gives null, not an empty list.
            if (programs == null || programs.ListOfPrograms == null)
            {
                return null;
            }
            
            var deviceProgramForProgramFactory = new DeviceProgramForProgramFactoryBuilder()
                .WithLocalizationService(_localizationService)
                .WithDeviceSelectionService(_deviceSelectionService)
                .WithSettingsInteractionDataService(_settingsInteractionDataService)
                .Build();

            var result = new List<DeviceProgram>();
            // Programs are converted one at a time, each awaited, keeping the backend order.
            foreach (var programFromBackend in programs.ListOfPrograms)
            {
                var deviceProgram = await deviceProgramForProgramFactory.GetFromAsync(programFromBackend);
                result.Add(deviceProgram);
            }
            
            return result;
        }

        public async Task<ProgramData> GetProgramDataFromConfigFile()
        {
            try
            {
                // The program manager is taken from the global container rather than injected.
                var programsFromConfigFile = AppContainer.Container.Resolve<Foundation.Core.BusinessLayer.DBManager.IProgramManager>().GetPrograms();
                IList<ProgramFromBackend> programList = new List<ProgramFromBackend>();

                foreach (ProgramFromCfg program in programsFromConfigFile)
                {
                    var deviceProgramForProgramFactory = new DeviceProgramForProgramFactoryBuilder()
                            .WithLocalizationService(_localizationService)
                            .WithDeviceSelectionService(_deviceSelectionService)
                            .WithSettingsInteractionDataService(_settingsInteractionDataService)
                            .Build();
                    var deviceProgram = await deviceProgramForProgramFactory.GetFromConfigFile(program);
                    var programObj = deviceProgramForProgramFactory.GetFrom(deviceProgram);
                    // Programs the factory cannot convert are left out of the list.
                    if (programObj != null)
                    {
                        // Program data is read again for every config program inside the loop,
                        // cache first.
                        var programDataBackend = await GetProgramDataAsync();
                        // Since cached data will be put up front, in case we ent into offline handling, we have to re-check if the cached data really exist
                        if (_appConnectivityService.IsOnline && programDataBackend != null && programDataBackend.Programs.Count() == 0)
                        {
                            programDataBackend = await GetProgramDataOnlineAsync();
                        }

                        foreach (var item in programDataBackend?.Programs ?? Enumerable.Empty<DeviceProgram>())
                        {
                            // A config program takes its links from the backend entry with the
                            // same number and the same name once the unaccepted marker is
                            // stripped; if several entries match, the last one wins.
                            if (programObj.ProgramNumber == item.Number && programObj.Name.Equals(GetNameWithoutMarkAsUnacceptedSuffix(item.Name)))
                            {
                                programObj.PresetLink = item.PresetLink;
                                programObj.Link = item.Link;
                                programObj.SettingInteractionLink = item.SettingInteractionUri;
                            }
                        }
                        programList.Add(programObj);
                    }
                }

                var programsToCache = new Models.Backend.Programs
                {
                    ListOfPrograms = programList
                };
                
                // The cache is overwritten with only the config-derived programs, whether or not
                // each found a backend match.
                StoreDataInCacheAsync(programsToCache);
                return await FromProgramsAsync(programsToCache);
            }
            catch (Exception ex)
            {
                Log.Exception(ex);
            }

            return new ProgramDataBuilder().Build();
        }

        private string GetNameWithoutMarkAsUnacceptedSuffix(string receivedName)
        {
            // A null name gives an empty string, which matches only an empty config name.
            if (receivedName == null)
            {
                return string.Empty;
            }

            if (!receivedName.EndsWith(MarkAsUnAcceptedSuffix))
            {
                return receivedName;
            }

            // Only the last marker is removed: "Music*" becomes "Music", and "Music**" becomes
            // "Music*".
            var indexOfSuffix = receivedName.LastIndexOf(MarkAsUnAcceptedSuffix);
            return receivedName.Remove(indexOfSuffix);
        }
    }
}
