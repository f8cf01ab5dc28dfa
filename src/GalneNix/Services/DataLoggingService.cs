/*
 * Forwards hearing-device data to a backend and a local repository, and does nothing while
 * IsDisabled is set. Active-program info and batches of FitBit packets arrive as events from the
 * BLE callback handlers. The constructor subscribes to those events and to connectivity changes,
 * then reads the stored configuration to set IsDisabled. When online, each item is posted and
 * stored, and then the repository's "except last" removal runs. When offline, items are only
 * stored, and they are uploaded once connectivity returns to Connected. The id of the latest
 * active-program packet flagged Fb4HNewData is kept in the local value store and stamped onto
 * every FitBit record built afterwards.
 */
using MyHearing.Core;
using Autofac;
using BluetoothLE.Core.BusinessLayer.DataFetchingService;
using BluetoothLE.Core.BusinessLayer.DataStructures.ActiveProgramInfo;
using BluetoothLE.Core.BusinessLayer.PairingManager;
using Telravio.Core.Logging;
using Foundation.Core.BusinessLayer.Configuration;
using GalneNix.ApplicationLayer.BluetoothLE;
using GalneNix.Enums;
using GalneNix.Models.DataLogging;
using GalneNix.Repositories;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace GalneNix.Services
{
    public class DataLoggingService : EnableableService, IDataLoggingService
    {
        /// <summary>
        /// Written by each connectivity event that gets past the IsDisabled check, after any
        /// reconnect upload has been attempted.
        /// </summary>
        private ConnectivityState _lastConnectivityState;
        private readonly IAppConnectivityService _appConnectivityService;
        private readonly IDataLoggingBackendService _dataLoggingBackendService;
        private readonly IDataLoggingRepository _dataLoggingRepository;
        private readonly IConfigurationRepository _configurationRepository;
        private readonly IBleNotificationCallbackHandler _bleNotificationCallbackHandler;
        private readonly IFb4HNewDataCallbackHandler _fb4HNewDataCallbackHandler;
        private readonly IBackgroundExecutionService _backgroundExecutionService;
        private readonly ILocalValueStoreService _localValueStoreService;
        /// <summary>
        /// Filled by ResolveContainerObjects from the Autofac container rather than through the
        /// constructor.
        /// </summary>
        private IBlePairingManager _blePairingManager;
        private IDataFetchingService _dataFetchingService;

        public DataLoggingService(
            IAppConnectivityService appConnectivityService,
            IDataLoggingBackendService dataLoggingBackendService,
            IDataLoggingRepository dataLoggingRepository,
            IConfigurationRepository configurationRepository,
            IBleNotificationCallbackHandler bleNotificationCallbackHandler,
            IFb4HNewDataCallbackHandler fb4HNewDataCallbackHandler,
            IBackgroundExecutionService backgroundExecutionService,
            ILocalValueStoreService localValueStoreService
        )
        {
            _appConnectivityService = appConnectivityService;
            _dataLoggingBackendService = dataLoggingBackendService;
            _dataLoggingRepository = dataLoggingRepository;
            _configurationRepository = configurationRepository;
            _backgroundExecutionService = backgroundExecutionService;
            _localValueStoreService = localValueStoreService;
            // Removing before adding means a repeat of the same delegate never ends up subscribed
            // twice; removing a handler that is not attached does nothing.
            _appConnectivityService.StateChanged -= AppConnectivityServiceOnStateChanged;
            _appConnectivityService.StateChanged += AppConnectivityServiceOnStateChanged;
            _bleNotificationCallbackHandler = bleNotificationCallbackHandler;
            _bleNotificationCallbackHandler.ActiveProgramInfoUpdate -= OnActiveProgramInfoReceived;
            _bleNotificationCallbackHandler.ActiveProgramInfoUpdate += OnActiveProgramInfoReceived;
            _fb4HNewDataCallbackHandler = fb4HNewDataCallbackHandler;
            _fb4HNewDataCallbackHandler.FitBitPacketUpdate -= OnFitBitDataReceived;
            _fb4HNewDataCallbackHandler.FitBitPacketUpdate += OnFitBitDataReceived;
            // InitState is async void, so the constructor returns before the configuration is
            // read. Until that read finishes, IsDisabled keeps the value EnableableService gives
            // it.
            InitState();
        }

        /// <summary>
        /// Async void event handler: the try/catch logs failures so they do not escape the handler.
        /// </summary>
        private async void OnActiveProgramInfoReceived(object sender, ActiveProgramInfo activeProgramInfo)
        {
            if (activeProgramInfo == null)
                return;

            try
            {
                var activeProgramData = ActiveProgramData.FromHiData(activeProgramInfo);

                // Only packets flagged Fb4HNewData replace the stored id. OnFitBitDataReceived
                // reads that id for each FitBit record it builds.
                if (activeProgramData.Fb4HNewData)
                {
                    _localValueStoreService.StoreStringValue("ActiveProgramInfoId", activeProgramData.Id);
                }
                await ProcessActiveProgramInfoPackage(activeProgramData);
            }
            catch (Exception e)
            {
                Log.Exception(e);
            }
        }
        private async void OnFitBitDataReceived(object sender, Fb4HEventArgs args)
        {
            // The batch is handed to DoBackgroundTask, and the handler does not await it.
            _backgroundExecutionService.DoBackgroundTask(async () =>
            {
                // A HashSet, so packages whose FitBitData values compare equal are kept once.
                var fitBitDataCollection = new HashSet<FitBitData>();
                // OrderId counts from 1 in the order packages arrive. It is only incremented after
                // FitBitData.From succeeds. Example: with three packages where the second throws
                // in From, the other two get OrderIds 1 and 2.
                int orderId = 1;
                foreach (var package in args.packages)
                {
                    try
                    {
                        var fitBitData = FitBitData.From(package);
                        fitBitData.OrderId = orderId++;
                        fitBitData.Id = args.Id.ToString();
                        // The ear side is upper-cased, e.g. Left becomes "LEFT".
                        // ProcessFitBitDataCollection matches on this exact form.
                        fitBitData.HearingDeviceSide = args.earSide.ToString().ToUpperInvariant();
                        // Read again for every package. When no id is stored, the batch's own Id
                        // is used instead.
                        var activeProgramInfoId = _localValueStoreService.ReadStringValue("ActiveProgramInfoId");

                        if (activeProgramInfoId != null)
                        {
                            fitBitData.ActiveProgramInfoId = activeProgramInfoId;
                        }
                        else
                        {
                            fitBitData.ActiveProgramInfoId = args.Id.ToString();
                        }
                        fitBitDataCollection.Add(fitBitData);

                    }
                    catch (Exception e)
                    {
                        Log.Exception(e);
                    }
                }
                // The set is processed even when some packages failed or none converted.
                await ProcessFitBitDataCollection(fitBitDataCollection);
            });
        }

        private async void InitState()
        {
            var configuration = await _configurationRepository.GetLatestConfiguration();
            // Any state other than Activated leaves the service disabled.
            IsDisabled = configuration.DataLoggingState != BluetoothDataLoggingState.Activated;
        }

        public override void Enable()
        {
            base.Enable();
            // Saves the state so that InitState restores it on the next construction.
            _configurationRepository.SetDataLoggingState(BluetoothDataLoggingState.Activated);
        }

        public override void Disable()
        {
            base.Disable();
            _configurationRepository.SetDataLoggingState(BluetoothDataLoggingState.Deactivated);
        }

        /// <summary>
        /// Uploads run only on a transition report of Connected. FitBit data goes first, so if its
        /// upload throws, the active-program upload in the same try is skipped and the failure is
        /// only logged.
        /// </summary>
        private async void AppConnectivityServiceOnStateChanged(object sender, ConnectivityState connectivityState)
        {
            if (IsDisabled)
            {
                return;
            }

            if (connectivityState == ConnectivityState.Connected)
            {
                try
                {
                    await SendCachedFitBitDataPackages();
                    await SendCachedActiveProgramInfoPackagesStoredWhileOffline();
                }
                catch (Exception e)
                {
                    Log.Exception(e);
                }
            }
            // Recorded even when the upload failed. An early return for a disabled service skips
            // it.
            _lastConnectivityState = connectivityState;
        }

        public async Task ProcessFitBitDataPackage(FitBitData fitBitData)
        {
            if (IsDisabled)
            {
                return;
            }

            // Online: post, store, then trim with RemoveAllFitBitDataExceptLast. Offline: the
            // package only accumulates until SendCachedFitBitDataPackages runs.
            if (_appConnectivityService.IsOnline)
            {
                _dataLoggingBackendService.PostFitbitData(fitBitData);
                _dataLoggingRepository.StoreFitBitDataPackage(fitBitData);
                _dataLoggingRepository.RemoveAllFitBitDataExceptLast();
            }
            else
            {
                _dataLoggingRepository.StoreFitBitDataPackage(fitBitData);
            }
        }

        public async Task ProcessFitBitDataCollection(IEnumerable<FitBitData> dataPackages)
        {
            if (IsDisabled)
            {
                return;
            }

            if (_appConnectivityService.IsOnline)
            {
                _dataLoggingBackendService.PostFitbitDataCollection(dataPackages);
                // dataPackages is enumerated once for the post and again here to build the list.
                var enumerable = dataPackages.ToList();
                // Keeps only the last package for each side. Example: a batch LEFT#1, RIGHT#2,
                // LEFT#3 stores #3 and #2. Packages whose side is neither string are posted but
                // not stored locally.
                var packageForLeftSideChannel = enumerable.LastOrDefault(dao => Equals(dao.HearingDeviceSide, EnumEarSide.Left.ToString().ToUpperInvariant()));
                var packageForRightSideChannel = enumerable.LastOrDefault(dao => Equals(dao.HearingDeviceSide, EnumEarSide.Right.ToString().ToUpperInvariant()));

                if (packageForLeftSideChannel != null)
                {
                    _dataLoggingRepository.StoreFitBitDataPackage(packageForLeftSideChannel);
                }

                if (packageForRightSideChannel != null)
                {
                    _dataLoggingRepository.StoreFitBitDataPackage(packageForRightSideChannel);
                }
                _dataLoggingRepository.RemoveAllFitBitDataExceptLast();
            }
            else
            {
                // Offline, the whole batch is stored so the reconnect upload can send it.
                _dataLoggingRepository.StoreFitBitDataPackageCollection(dataPackages);
            }
        }
        public async Task ProcessActiveProgramInfoPackage(ActiveProgramData activeProgramData)
        {
            if (IsDisabled)
            {
                return;
            }

            if (_appConnectivityService.IsOnline)
            {
                _dataLoggingBackendService.PostActiveProgram(activeProgramData);
                _dataLoggingRepository.StoreActiveProgramInfo(activeProgramData);
                _dataLoggingRepository.RemoveAllActiveProgramINfoExceptLast();
            }
            else
            {
                _dataLoggingRepository.StoreActiveProgramInfo(activeProgramData);
            }
        }

        /// <summary>
        /// Posts every stored FitBit entry except the first that the repository returns, then trims
        /// with RemoveAllFitBitDataExceptLast.
        /// </summary>
        public async Task SendCachedFitBitDataPackages()
        {
			if(IsDisabled)
			{
				return;
			}
            var packages = await _dataLoggingRepository.GetAllFitBitDataExceptFirst();
            _dataLoggingBackendService.PostFitbitDataCollection(packages);
            _dataLoggingRepository.RemoveAllFitBitDataExceptLast();
        }

        /// <summary>
        /// Same sequence as SendCachedFitBitDataPackages, applied to active-program info.
        /// </summary>
        public async Task SendCachedActiveProgramInfoPackagesStoredWhileOffline()
        {
			if(IsDisabled)
			{
				return;
			}
            var packages = await _dataLoggingRepository.GetAllAciveProgramInfoExceptFirst();
            _dataLoggingBackendService.PostActiveProgramCollection(packages);
            _dataLoggingRepository.RemoveAllActiveProgramINfoExceptLast();
        }

        /// <summary>
        /// Plain pass-through to the repository for one ear side. It runs whether or not the
        /// service is disabled.
        /// </summary>
        public Task<string> GetLastActiveProgramId(EnumEarSide hearingDeviceSide)
        {
            return _dataLoggingRepository.GetLastActiveProgramInfoId(hearingDeviceSide);
        }

        public Task<string> GetLastFitBitDataId(EnumEarSide hearingDeviceSide)
        {
            return _dataLoggingRepository.GetLastFitBitDataId(hearingDeviceSide);
        }

        /// <summary>
        /// Online, fresh backend data replaces the local copy before it is returned. Offline, the
        /// last stored copy is served.
        /// </summary>
        public async Task<IEnumerable<AggregatedData>> GetAggregatedData()
        {
            if (_appConnectivityService.IsOnline)
            {
                var aggregatedData = await _dataLoggingBackendService.GetAggregatedData();
                _dataLoggingRepository.StoreAggregatedData(aggregatedData);
                return aggregatedData;
            }
            else
            {
                return await _dataLoggingRepository.GetAggregatedData();
            }
        }

        /// <summary>
        /// Fills the pairing-manager and data-fetching fields from an Autofac lifetime scope that
        /// the using block disposes on exit.
        /// </summary>
        private void ResolveContainerObjects()
        {
            using (var scope = AutofacContainer.IoCContainer.BeginLifetimeScope())
            {
                _blePairingManager = scope.Resolve<IBlePairingManager>();
                _dataFetchingService = scope.Resolve<IDataFetchingService>();
            }
        }
    }

}
