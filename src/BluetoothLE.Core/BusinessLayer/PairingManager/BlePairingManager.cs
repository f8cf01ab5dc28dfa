/*
 * Pairs one or two BLE devices and tears that pairing down again. Pair checks the RF and Bluetooth
 * state and builds the device list, from the caller or an Android-only resolver on Android and
 * from adapter discovery elsewhere. It then connects each device and runs PairMethod on a
 * long-running task raced against a 45-second delay. PairMethod validates firmware and ear sides,
 * then, only when CheckCrc reports a change, reads, checks and merges config files before brand
 * and acoustic pairing; it then registers notifications, sets the app mode to Running, persists
 * state and starts the _aadManager. The steps share state through _hiList, the _pairedHis slots
 * filled during validation, the _isPairingInProgress re-entry flag and the acoustic address fields
 * used by the firmware-5 path.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Acoustic.Core.BusinessLayer.AcousticInterface;
using Autofac;
using BluetoothLE.Core.BusinessLayer.AnswerParser;
using BluetoothLE.Core.BusinessLayer.BondedDevices;
using BluetoothLE.Core.BusinessLayer.Communication;
using BluetoothLE.Core.BusinessLayer.Configuration;
using BluetoothLE.Core.BusinessLayer.DataFetchingService;
using BluetoothLE.Core.BusinessLayer.DataStructures.ActiveProgramInfo;
using BluetoothLE.Core.BusinessLayer.DBManager;
using BluetoothLE.Core.BusinessLayer.DeviceAccess;
using BluetoothLE.Core.BusinessLayer.Manager;
using BluetoothLE.Core.BusinessLayer.Utilities;
using Foundation.Core.BusinessLayer.AnswerParser;
using Foundation.Core.BusinessLayer.Configuration;
using Foundation.Core.BusinessLayer.DataStructures;
using Foundation.Core.BusinessLayer.DBManager;
using Foundation.Core.BusinessLayer.Logger;
using Foundation.Core.BusinessLayer.Manager;
using Plugin.BLE.Abstractions;
using Plugin.BLE.Abstractions.Contracts;

namespace BluetoothLE.Core.BusinessLayer.PairingManager
{
    /// <summary>
    /// BlePairingManager
    /// </summary>
    public class BlePairingManager : IBlePairingManager
    {
        /// <summary>
        /// Timeout passed to ConnectWithTimeout for each device that is not already connected; the
        /// unit is whatever the adapter expects.
        /// </summary>
        private const int ConnectionTimeout = 5000;
        private const string LogTag = "BlePairingManager";
        /// <summary>
        /// Seconds: Pair builds a TimeSpan of 0 hours, 0 minutes and this many seconds, so the race
        /// against PairMethod lasts 45 seconds.
        /// </summary>
        private const int PairingTimeOut = 45;
        private readonly IAcousticPairingManager _acousticPairingManager;
        private readonly IActiveProgramInfoManager _activeProgramInfoManager;
        private readonly IBleAdapter _bleAdapter;
        private readonly IBleAnswerParser _bleAnswerParser;
        private readonly IBleDeviceAccess _bleDeviceAccess;
        private readonly IBleNotificationManager _bleNotificationManager;
        private readonly IBondingService _bondingService;
        private readonly IConfigFileManager _configFileManager;
        private readonly ConfigRegisterParserFactory _configRegisterParserFactory;
        private readonly IFoundationConfigurationManager _configurationManager;
        private readonly IDataFetchingService _dataFetchingService;
        private readonly IDeviceInformationManager _deviceInformationManager;
        private readonly ILogger _logger;
        private readonly IProgramManager _programManager;
        private readonly ISharedPairingChannel _sharedPairingChannel;
        /// <summary>
        /// Left and right device slots, filled by the platform validation methods and read
        /// afterwards by CheckCrc, GetConfigFiles, acoustic pairing, SaveRfAddress and
        /// SavePairingStatus; Unpair clears them.
        /// </summary>
        private readonly PairedHis _pairedHis;
        /// <summary>
        /// Not injected; ResolveContainerObjects fills this together with _bleConnectionManager on
        /// first use.
        /// </summary>
        private IAadManager _aadManager;
        /// <summary>
        /// Resolved lazily by ResolveContainerObjects, so Pair and Unpair both call that method
        /// before touching this field.
        /// </summary>
        private IBleConnectionManager _bleConnectionManager;
        private readonly IBatteryStatusManager _batteryStatusManager;
        private readonly BleUtilities _bleUtilities;
        /// <summary>
        /// Token of the source created for each Pair run; it is handed both to
        /// Task.Factory.StartNew and to the competing Task.Delay.
        /// </summary>
        private CancellationToken _cancellationToken;
        /// <summary>
        /// Replaced on every run that reaches the pairing task; cancelled and disposed only when
        /// the pairing task finishes before the delay.
        /// </summary>
        private CancellationTokenSource _cancellationTokenSource;
        /// <summary>
        /// Device list chosen by Pair, or by DiscoverHis off Android, and then read by PairMethod,
        /// ValidateFirmwareVersion, SaveDeviceInformation and the connection-change registration.
        /// </summary>
        private IList<IDevice> _hiList;
        /// <summary>
        /// Set once RegisterConnectionChanges has been called with its second argument true, either
        /// on the Bluetooth-off path or at the end of PairMethod; Unpair clears it so the next
        /// successful pairing registers with true again.
        /// </summary>
        private bool _isConnectionChangeRegistered;
        /// <summary>
        /// Re-entry flag: set at the start of Pair and cleared on every exit path, by the
        /// continuation after a timeout, or by PairingTask when PairMethod throws.
        /// </summary>
        private bool _isPairingInProgress;
        /// <summary>
        /// Address of the left side in the firmware-5 path, written through the out argument and
        /// inside the generation loop of UpdateHiAcousticAddress and then copied into the
        /// configuration.
        /// </summary>
        private byte _leftAcousticAddress;
        /// <summary>
        /// Right-side counterpart of _leftAcousticAddress; the generation loop compares the two
        /// fields so that the sides get different addresses.
        /// </summary>
        private byte _rightAcousticAddress;

        /// <summary>
        /// BlePairingManager constructor
        /// </summary>
        public BlePairingManager(IBleAdapter bleAdapter, IFoundationConfigurationManager configManager,
            IBleAnswerParser answerParser, IAcousticPairingManager acousticPairingManager,
            IDeviceInformationManager devInfoManager, IDataFetchingService dataFetchingService,
            IConfigFileManager configFileManager, IProgramManager programManager, PairedHis pairedHis,
            IBleNotificationManager notificationManager, IActiveProgramInfoManager activeProgramInfoManager,
            ILogger logger, IBondingService bondingService, ISharedPairingChannel sharedPairingChannel,
            IBleDeviceAccess deviceAccess, ConfigRegisterParserFactory configRegisterParserFactory,
            IBatteryStatusManager batteryStatusManager, BleUtilities bleUtilities)
        {
            // Only stores the dependencies; nothing is read from the devices or the container
            // until Pair or Unpair runs.
            _bleAdapter = bleAdapter;
            _configurationManager = configManager;
            _bleAnswerParser = answerParser;
            _acousticPairingManager = acousticPairingManager;
            _deviceInformationManager = devInfoManager;
            _dataFetchingService = dataFetchingService;
            _configFileManager = configFileManager;
            _programManager = programManager;
            _pairedHis = pairedHis;
            _bleNotificationManager = notificationManager;
            _activeProgramInfoManager = activeProgramInfoManager;
            _logger = logger;
            _bondingService = bondingService;
            _sharedPairingChannel = sharedPairingChannel;
            _bleDeviceAccess = deviceAccess;
            _configRegisterParserFactory = configRegisterParserFactory;
            _batteryStatusManager = batteryStatusManager;
            _bleUtilities = bleUtilities;
        }

        /// <summary>
        /// Method to start Pairing
        /// </summary>
        /// <returns></returns>
        public async Task<EnumBlePairingStatus> Pair(IList<IDevice> hiList = null)
        {
            // Declared outside the try so that the TimeoutException handler can attach a
            // continuation to a pairing task that is still running.
            Task<EnumBlePairingStatus> pairingManagerTask = null;
            try
            {
                // A call made while the flag is set skips everything and returns PairingInProgress
                // without changing any state.
                if (!_isPairingInProgress)
                {
                    _isPairingInProgress = true;

                    // Must run before the Bluetooth-off branch, which calls _bleConnectionManager.
                    ResolveContainerObjects();

                    // When the configuration reports the RF state as off, the result is
                    // FlightModeOn and no device is touched.
                    if (!_configurationManager.ActualHiRfState)
                    {
                        _isPairingInProgress = false;
                        return EnumBlePairingStatus.FlightModeOn;
                    }
                    if (!_bleAdapter.GetBleState())
                    {
                        // With Bluetooth off, connection changes are still registered with a null
                        // list and the true flag. Setting the field makes a later successful
                        // PairMethod call the overload without the flag.
                        _bleConnectionManager.RegisterConnectionChanges(null, true);
                        _isConnectionChangeRegistered = true;
                        _isPairingInProgress = false;
                        return EnumBlePairingStatus.BluetoothOff;
                    }
                    // Android takes its list from the caller or from the resolver; other platforms
                    // go through DiscoverHis, which also limits the count to one or two devices.
                    if (AppData.ApplicationPlatform == EnumPlatform.Android)
                    {
                        if (hiList == null)
                        {
                            // This dependency is registered only for Android platform.
                            IAndroidPairingManager androidPairingManager;
                            using (var scope = AutofacContainer.IoCContainer.BeginLifetimeScope())
                            {
                                androidPairingManager = scope.Resolve<IAndroidPairingManager>();
                            }

                            // Asks the resolver for devices of both ear sides; a null answer is
                            // treated as a discovery failure below.
                            _hiList =
                                androidPairingManager.GetDevicesToBeConnected(EnumEarSide.BOTH);
                        }
                        else
                        {                           
                            // IList.Remove drops only the first null entry, and it does so in the
                            // caller's own list; any further nulls are skipped by the connect
                            // loop.
                            hiList.Remove(null);
                            _hiList = hiList;
                        }

                        // Only null is rejected here. An empty list goes on to PairMethod, where
                        // reading its first element throws and PairingTask turns that into
                        // PairingFailed.
                        if (_hiList == null)
                        {
                            _isPairingInProgress = false;
                            return EnumBlePairingStatus.HiDiscoveyFailed;
                        }
                    }
                    else
                    {
                        // DiscoverHis assigns _hiList itself; any status other than
                        // HiDiscoveySuccess is passed straight back to the caller.
                        EnumBlePairingStatus hiListStatus = await DiscoverHis();
                        if (EnumBlePairingStatus.HiDiscoveySuccess != hiListStatus)
                        {
                            _isPairingInProgress = false;
                            return hiListStatus;
                        }
                    }

                    //Connect to the HI devices and proceed for pairing testing.
                    foreach (var device in _hiList)
                    {
                        // Null entries are skipped, so they neither connect nor fail the pairing.
                        if (device != null)
                        {
                            try
                            {
                                bool isConnected = false;
                                // A device that already reports Connected is not connected again.
                                if (device.State == DeviceState.Connected)
                                {
                                    isConnected = true;
                                }
                                else
                                {
                                    isConnected =
                                        await
                                            _bleAdapter.ConnectWithTimeout(device, ConnectionTimeout, true);
                                }
                                // The first device that fails to connect ends pairing with
                                // HiConnectFailed; nothing here disconnects devices that connected
                                // earlier in the loop.
                                if (!isConnected)
                                {
                                    _isPairingInProgress = false;
                                    return EnumBlePairingStatus.HiConnectFailed;
                                }
                            }
                            catch (TaskCanceledException dce)
                            {
                                // Connection exceptions are logged with the device name and
                                // reported as HiConnectFailed, the same result as a plain
                                // connection failure.
                                _isPairingInProgress = false;
                                _logger.File(LogTag, "Task Cancellation Exception with " + device.Name);
                                _logger.File(LogTag, dce.StackTrace);
                                return EnumBlePairingStatus.HiConnectFailed;
                            }
                            catch (Exception ex)
                            {
                                _isPairingInProgress = false;
                                _logger.File(LogTag, "Unknown exception at auto connect with " + device.Name);
                                _logger.File(LogTag, ex.StackTrace);
                                return EnumBlePairingStatus.HiConnectFailed;
                            }
                        }
                    }

                    //Pairing test successful. Proceed with full pairing
                    _cancellationTokenSource = new CancellationTokenSource();
                    // A fresh source for each run, so a token cancelled after an earlier run does
                    // not affect this one.
                    _cancellationToken = _cancellationTokenSource.Token;


                    // LongRunning gives PairingTask its own thread, where it blocks on
                    // PairMethod().Result. The token only stops the task from starting if it is
                    // already cancelled.
                    pairingManagerTask = Task.Factory.StartNew(PairingTask, _cancellationToken,
                        TaskCreationOptions.LongRunning, TaskScheduler.Current);
                    // WhenAny returns whichever task ends first. If PairMethod takes 10 seconds
                    // the pairing task wins; if it takes 60 seconds the 45-second delay wins and a
                    // timeout is thrown.
                    var task = await Task.WhenAny(pairingManagerTask,
                        Task.Delay(new TimeSpan(0, 0, PairingTimeOut), _cancellationToken));

                    if (task == pairingManagerTask)
                    {
                        // Result does not block here because WhenAny has already returned this
                        // completed task.
                        _logger.Log(LogTag, "Pairing task is completed with Result : " + pairingManagerTask.Result);
                        // Cancelling ends the pending 45-second delay before the source is
                        // disposed.
                        _cancellationTokenSource.Cancel();
                        _cancellationTokenSource.Dispose();
                        _isPairingInProgress = false;
                        _logger.Log(LogTag, " _isPairingInProgress flag : " + _isPairingInProgress);
                        // Awaiting the completed task yields the same status that was just logged.
                        return await pairingManagerTask;
                    }
                    // Reached only when the delay won. The catch below turns this into
                    // PairingTimeOut and clears the in-progress flag once the pairing task ends.
                    throw new TimeoutException("The operation has timed out.");
                }
                // Reached only when the in-progress flag was already set on entry.
                _logger.Log(LogTag, "Pairing is already going on");
                return EnumBlePairingStatus.PairingInProgress;
            }
            catch (TimeoutException te)
            {
                // Both catches reset the flag; after a timeout it is reset when the still-running
                // pairing task ends. Any exception escaping the try, including one from
                // ResolveContainerObjects, leaves Pair callable again.
                if (pairingManagerTask != null)
                {
                    // The continuation clears the flag only when the timed-out pairing task really
                    // ends, so further Pair calls return PairingInProgress until then.
                    pairingManagerTask.ContinueWith(t => _isPairingInProgress = false);
                }
                else
                {
                    _isPairingInProgress = false;
                }
                // After a timeout with a running pairing task this still logs true, because the
                // flag is cleared later by the continuation.
                _logger.Log(LogTag, " _isPairingInProgress flag : " + _isPairingInProgress);
                _logger.Log(LogTag, "TimeoutException while Pair() = " + te.Message + " = " + te.StackTrace);
                return EnumBlePairingStatus.PairingTimeOut;
            }
            catch (Exception ex)
            {
                // Any other exception from the steps above, such as one thrown by the platform or
                // the container, ends as PairingFailed with the flag cleared.
                _isPairingInProgress = false;
                _logger.Log(LogTag, " _isPairingInProgress flag : " + _isPairingInProgress);
                _logger.Log(LogTag, "Exception while Pair() = " + ex.Message + " = " + ex.StackTrace);
                return EnumBlePairingStatus.PairingFailed;
            }
        }

        /// <summary>
        /// Unpair
        /// </summary>
        public async Task Unpair()
        {
            // Makes sure the connection manager and _aadManager exist even if Pair was never
            // called.
            ResolveContainerObjects();
            // The app mode goes back to Idle before monitoring and notifications are stopped;
            // PairMethod sets it to Running on success.
            _configurationManager.AppMode = EnumAppMode.Idle;
            _bleConnectionManager.UnRegisterConnectionChanges();
            // Cleared so that the next successful PairMethod registers connection changes with the
            // true flag again.
            _isConnectionChangeRegistered = false;
            _aadManager.StopAad();
            // Passes null, matching the null argument PairMethod uses when it registers
            // notifications.
            await _bleNotificationManager.UnRegisterNotifications(null);
            // Each side is disconnected and its slot cleared on its own, so a one-sided pairing
            // only clears the occupied slot.
            if (_pairedHis.LeftHi != null)
            {
                await _bleAdapter.Disconnect(_pairedHis.LeftHi);
                _pairedHis.LeftHi = null;
            }
            if (_pairedHis.RightHi != null)
            {
                await _bleAdapter.Disconnect(_pairedHis.RightHi);
                _pairedHis.RightHi = null;
            }
        }

        /// <summary>
        /// Runs on the long-running thread started by Pair and blocks on PairMethod. An exception
        /// from PairMethod arrives wrapped in an AggregateException, is caught here and becomes
        /// PairingFailed with the flag cleared.
        /// </summary>
        private EnumBlePairingStatus PairingTask()
        {
            try
            {
                return PairMethod().Result;               
            }
            catch (Exception ex)
            {
                _isPairingInProgress = false;
                _logger.File(LogTag, "Exception while PairingTask() =  " + ex.Message + " = " + ex.StackTrace);
                return EnumBlePairingStatus.PairingFailed;
            }
        }

        /// <summary>
        /// Runs the pairing steps in a fixed order. Each failing step returns its own status and
        /// skips every later step, including notification registration and the switch to Running
        /// mode.
        /// </summary>
        private async Task<EnumBlePairingStatus> PairMethod()
        {
            // Runs first because it writes the firmware revision that the merge processor,
            // PerformAcousticPairing and KeepRfAlive later choose by.
            EnumBlePairingStatus firmwareValidationStatus = await ValidateFirmwareVersion(_hiList);
            if (EnumBlePairingStatus.FirmwareValidationSuccess != firmwareValidationStatus)
            {
                return firmwareValidationStatus;
            }

            // The default covers platforms other than iOS and Android, which therefore always stop
            // with HiValidationFailed.
            EnumBlePairingStatus hiValidationStatus = EnumBlePairingStatus.HiValidationFailed;
            if (AppData.ApplicationPlatform == EnumPlatform.iOS)
            {
                hiValidationStatus = await ValidateConnectedHisIos(_hiList);
            }
            else if (AppData.ApplicationPlatform == EnumPlatform.Android)
            {
                hiValidationStatus = await ValidateConnectedHisAndroid(_hiList);
            }

            if (EnumBlePairingStatus.HiValidationSuccess != hiValidationStatus)
            {
                return hiValidationStatus;
            }

            // Runs after validation because it reads the _pairedHis slots, and after the firmware
            // check because that check compares against the RF addresses stored by an earlier
            // pairing.
            SaveRfAddress();

            // True means there is no stored config, a stored CRC is zero, a device CRC differs, or
            // the read failed; false means the stored config still matches and the reconnect
            // branch below runs.
            bool crcChangeStatus = await CheckCrc();
            ConfigFile configFile = null;
            if (crcChangeStatus)
            {
                // A failed CRC read is only logged here and leaves that side at 0, so the
                // comparison below then fails unless the config's own CRC is also 0.
                int crcLeft = 0, crcRight = 0;
                IDevice leftHi = _pairedHis.LeftHi;
                IDevice rightHi = _pairedHis.RightHi;
                if (leftHi != null)
                {
                    try
                    {
                        // Reads the Crc characteristic of the TaltalinHi service through the
                        // adapter (service, then characteristic, then value) and parses it as an
                        // int.
                        byte[] crcData = await _bleAdapter.Read(await _bleAdapter.GetCharacteristic(await _bleAdapter.GetService(leftHi, Services.TaltalinHi), TaltalinHiService.Crc));
                        crcLeft = _bleAnswerParser.Parse(TaltalinHiService.Crc, crcData);
                    }
                    catch (BluetoothLeException ex)
                    {
                        _logger.Log(LogTag, "BluetoothLeException occured in AuthenticateConfigFiles() = " + ex.Message + ex.StackTrace);
                    }
                    catch (AnswerParserException ex)
                    {
                        _logger.Log(LogTag, "AnswerParserException occured in AuthenticateConfigFiles()" + ex.Message + ex.StackTrace);
                    }
                }
                if (rightHi != null)
                {
                    try
                    {
                        byte[] crcData = await _bleAdapter.Read(await _bleAdapter.GetCharacteristic(await _bleAdapter.GetService(rightHi, Services.TaltalinHi), TaltalinHiService.Crc));
                        crcRight = _bleAnswerParser.Parse(TaltalinHiService.Crc, crcData);
                    }
                    catch (BluetoothLeException ex)
                    {
                        _logger.Log(LogTag, "BluetoothLeException occured in AuthenticateConfigFiles() = " + ex.Message + ex.StackTrace);
                    }
                    catch (AnswerParserException ex)
                    {
                        _logger.Log(LogTag, "AnswerParserException occured in AuthenticateConfigFiles()" + ex.Message + ex.StackTrace);
                    }
                }

                //Get the config files from the Hi devices
                IDictionary<EnumEarSide, ConfigFile> configFilesDictionary = await GetConfigFiles();

                //Validate the config file to proceed with Binaural / Single Ear selection
                EnumBlePairingStatus configFileValidated = ValidateConfigFiles(configFilesDictionary);

                // Fails when the number of config files read differs from the number of paired
                // devices, for example when one of two reads threw, or when the binaural and CROS
                // rules in ValidateConfigFiles are not met.
                if (EnumBlePairingStatus.ConfigFileIsValid != configFileValidated)
                {
                    _logger.File(LogTag, "Pairing failed : Please check BinuaralFitted flag and check the number of devices connected to smartphone");
                    return configFileValidated;
                }

                ConfigFile leftConfig, rightConfig;

                // TryGetValue leaves the local null for a side whose config was not read.
                configFilesDictionary.TryGetValue(EnumEarSide.Left, out leftConfig);
                configFilesDictionary.TryGetValue(EnumEarSide.Right, out rightConfig);

                if (leftHi != null)
                {
                    // Each device's CRC is compared with the CRC field for its own side in its own
                    // config file; a side without a config skips the check.
                    if (leftConfig != null && crcLeft != leftConfig.CrcLeft)
                    {
                        return EnumBlePairingStatus.CrcAuthenticationFailed;
                    }
                }
                if (rightHi != null)
                {
                    if (rightConfig != null && crcRight != rightConfig.CrcRight)
                    {
                        return EnumBlePairingStatus.CrcAuthenticationFailed;
                    }
                }
                //Merge the config files from the HI devices
                EnumConfigFileMergeStatus mergeConfigFilesStatus =
                    _configRegisterParserFactory.GetConfigFileProcessor(
                        _deviceInformationManager.FirmwareRevision).MergeConfigFiles(configFilesDictionary,
                        out configFile);

                // Logged before the merge status is checked, so a failed merge also logs whatever
                // the processor returned.
                _logger.File(LogTag, "Merged ConfigFile Data : " + configFile);

                //Authenticate Brand
                if (EnumConfigFileMergeStatus.Success != mergeConfigFilesStatus)
                {
                    return EnumBlePairingStatus.ConfigMergeFailed;
                }

                // Brand checks run on the merged config, not on either device's own file.
                EnumBlePairingStatus brandAuthStatus = AuthenticateBrand(configFile);
                if (EnumBlePairingStatus.BrandAuthenticationSuccess != brandAuthStatus)
                {
                    return brandAuthStatus;
                }

                //Perform Acoustic Pairing
                EnumBlePairingStatus acousticPairingStatus = await PerformAcousticPairing(configFile);

                if (EnumBlePairingStatus.AcousticPairingSuccess != acousticPairingStatus)
                {
                    return acousticPairingStatus;
                }
            }
            else
            {
                //That means already paired and want to connect Hi from Status Screen
                var connectedDevices = _bleAdapter.GetConnectedDevices();
                // For a two-sided pairing the adapter must report at least two connected devices,
                // or the result is ConfigFileIsInValid; a one-sided pairing has no count check.
                if (EnumEarSide.Both == _configurationManager.PairedHiSide)
                {
                    if (connectedDevices.Count < 2)
                    {
                        return EnumBlePairingStatus.ConfigFileIsInValid;
                    }
                }

                //This happens when app server is reset and User has paired before that.
                if (254 == _configurationManager.AcousticAddressLeft && 254 == _configurationManager.AcousticAddressLeft)
                {
                    // No config file was read in this branch, so acoustic pairing uses the one
                    // stored by the earlier pairing.
                    configFile = _configFileManager.GetConfigFile();
                    EnumBlePairingStatus acousticPairingStatus = await PerformAcousticPairing(configFile);

                    if (EnumBlePairingStatus.AcousticPairingSuccess != acousticPairingStatus)
                    {
                        return acousticPairingStatus;
                    }
                }
            }

            try
            {
                //Register Notifications
                await _bleNotificationManager.RegisterNotifications(null);
            }
            catch (Exception)
            {
                // Any exception from notification registration maps to this status. Acoustic
                // addresses saved above stay saved, and the app mode stays unchanged.
                return EnumBlePairingStatus.NotificationRegistrationFailed;
            }

            //Read Active Program Info
            try
            {
                // Only a BluetoothLeException maps to ActiveProgramInfoReadFailed; any other
                // exception reaches PairingTask and becomes PairingFailed.
                Dictionary<EnumEarSide, BluetoothLE.Core.BusinessLayer.DataStructures.ActiveProgramInfo.ActiveProgramInfo> _activeProgramInfos = await _activeProgramInfoManager.ReadActiveProgramInfo();
            }
            catch (BluetoothLeException)
            {
                return EnumBlePairingStatus.ActiveProgramInfoReadFailed;
            }

            //Register for pairing keys
            _bondingService.StartBondedDeviceDiscovery();

            //Set application mode
            _configurationManager.AppMode = EnumAppMode.Running;

            // The stored config, the programs and the device information are rewritten only when a
            // new config was read and merged in this run.
            if (crcChangeStatus)
            {
                SavePairingStatus(configFile);
                //Update Model Number String based on the number of connected HI's
                await SaveDeviceInformation(_hiList);
            }
            // The first registration after Unpair or a fresh start passes the true flag; later
            // ones, including after the Bluetooth-off registration in Pair, use the overload
            // without it.
            if (!_isConnectionChangeRegistered)
            {
                _bleConnectionManager.RegisterConnectionChanges(_hiList, true);
                _isConnectionChangeRegistered = true;
            }
            else
            {
                _bleConnectionManager.RegisterConnectionChanges(_hiList);
            }

            // Battery status is read after the connection changes are registered and before the
            // _aadManager starts.
            await _batteryStatusManager.ReadBatteryStatus();

            // The _aadManager is started before the keep-alive command, which depends on AAD and
            // FitBit zone settings.
            _aadManager.StartAad();
            KeepRfAlive();
            // For a two-sided pairing both acoustic addresses are logged; otherwise a single line
            // with the paired side is written.
            if (_configurationManager.PairedHiSide == EnumEarSide.Both)
            {
                _logger.File(LogTag, "Acoustic address for side Right : " + _configurationManager.AcousticAddressRight);
                _logger.File(LogTag, "Acoustic address for side Left : " + _configurationManager.AcousticAddressLeft);
            }
            else
            {
                _logger.File(LogTag, "Acoustic address for side " + _configurationManager.PairedHiSide + " :  " +
                             _configurationManager.AcousticAddressLeft);
            }

            // Reached only after every step above has succeeded or was skipped by the CRC branch.
            return EnumBlePairingStatus.PairingSuccess;
        }

        /// <summary>
        /// Resolves both lazily created managers together, guarded only by the
        /// _bleConnectionManager null check, so after the first call neither is resolved again.
        /// </summary>
        private void ResolveContainerObjects()
        {
            if (_bleConnectionManager == null)
            {
                using (var scope = AutofacContainer.IoCContainer.BeginLifetimeScope())
                {
                    _bleConnectionManager = scope.Resolve<IBleConnectionManager>();
                    _aadManager = scope.Resolve<IAadManager>();
                }
            }
        }

        /// <summary>
        /// Reads the model number of each present side into the device information manager;
        /// SaveDeviceInformation calls it after its other reads.
        /// </summary>
        private async Task UpdateModelNumberString()
        {
            IDevice hiRight = _pairedHis.GetHi(EnumEarSide.Right);
            IDevice hiLeft = _pairedHis.GetHi(EnumEarSide.Left);
            if (hiRight != null)
            {
                _deviceInformationManager.ModelNumberRight = await ParseModelNumberStringFor(hiRight);
            }
            if (hiLeft != null)
            {
                _deviceInformationManager.ModelNumberLeft = await ParseModelNumberStringFor(hiLeft);
            }
        }

        /// <summary>
        /// The service and characteristic lookups sit outside the try, so their exceptions reach
        /// the caller; only a failed read or parse returns an empty string.
        /// </summary>
        private async Task<string> ParseModelNumberStringFor(IDevice hi)
        {
            IService deviceInfoService = await _bleAdapter.GetService(hi, Services.DeviceInformation);
            ICharacteristic charModelNumber =
                    await _bleAdapter.GetCharacteristic(deviceInfoService,
                        DeviceInformationService.ModelNumber);
            try
            {
                byte[] modelNumber = await _bleAdapter.Read(charModelNumber);

                return _bleAnswerParser.Parse(DeviceInformationService.ModelNumber, modelNumber);
            }
            catch (BluetoothLeException ex)
            {
                _logger.Log(LogTag, "BluetoothLeException occured in ParseModelNumberString() = " + ex.Message + ex.StackTrace);
                return string.Empty;
            }
            catch (AnswerParserException ex)
            {
                _logger.Log(LogTag,
                    "AnswerParserException occured in ParseModelNumberString() = " + ex.Message + ex.StackTrace);
                return string.Empty;
            }
        }

        /// <summary>
        /// Accepts one or two devices. For example, a null list or zero devices gives
        /// HiDiscoveyFailed, three give HiDiscoveryCountExceded, and two give HiDiscoveySuccess.
        /// </summary>
        private async Task<EnumBlePairingStatus> DiscoverHis()
        {
            _hiList = await DiscoverBondedHis();
            if (_hiList == null || _hiList.Count < 1)
            {
                return EnumBlePairingStatus.HiDiscoveyFailed;
            }
            if (_hiList.Count > 2)
            {
                return EnumBlePairingStatus.HiDiscoveryCountExceded;
            }
            return EnumBlePairingStatus.HiDiscoveySuccess;
        }

        /// <summary>
        /// Lists devices through the adapter with a null argument; a BluetoothLeException becomes
        /// null, which DiscoverHis reports as a discovery failure.
        /// </summary>
        private async Task<IList<IDevice>> DiscoverBondedHis()
        {
            IList<IDevice> deviceList;
            try
            {
                deviceList = await
                    _bleAdapter.GetDevices(null);
            }
            catch (BluetoothLeException)
            {
                _logger.Log(LogTag, "BluetoothLeException occured in DiscoverBondedHis()");
                return null;
            }
            return deviceList;
        }

        /// <summary>
        /// Reads the WearSide characteristic of each device; on iOS the list always comes from
        /// DiscoverHis, so it holds one or two entries and only the first and second ear values are
        /// used.
        /// </summary>
        private async Task<EnumBlePairingStatus> ValidateConnectedHisIos(IList<IDevice> hiList)
        {
            int firstEar = 0, secondEar = 0;
            try
            {
                for (int i = 0; i < hiList.Count; i++)
                {
                    IService taltalinHiService = await _bleAdapter.GetService(hiList[i], Services.TaltalinHi);
                    ICharacteristic earCharacteristic =
                        await _bleAdapter.GetCharacteristic(taltalinHiService, TaltalinHiService.WearSide);
                    byte[] data = await _bleAdapter.Read(earCharacteristic);

                    if (0 == i)
                    {
                        // The parsed wear side is an int that is later cast straight to
                        // EnumEarSide when the slot is filled.
                        firstEar = _bleAnswerParser.Parse(TaltalinHiService.WearSide, data);
                    }
                    else
                    {
                        secondEar = _bleAnswerParser.Parse(TaltalinHiService.WearSide, data);
                    }
                }
            }
            catch (BluetoothLeException)
            {
                _logger.Log(LogTag, "BluetoothLeException occured in ValidateConnectedHis()");
                return EnumBlePairingStatus.HiValidationFailed;
            }
            catch (AnswerParserException)
            {
                _logger.Log(LogTag, "AnswerParserException occured in ValidateConnectedHis()");
                return EnumBlePairingStatus.HiValidationFailed;
            }

            // A single device goes into the slot named by its own wear side, whichever side that
            // is.
            if (hiList.Count == 1)
            {
                _pairedHis.SetHi((EnumEarSide)firstEar, hiList[0]);
            }
            else if (hiList.Count == 2)
            {
                // Two devices that report the same side: only the first is stored, and PairMethod
                // stops with SameEarSideConnected.
                if (firstEar == secondEar)
                {
                    _pairedHis.SetHi((EnumEarSide)firstEar, hiList[0]);
                    return EnumBlePairingStatus.SameEarSideConnected;
                }
                // Different sides: each device fills the slot of its own side, whatever its
                // position in the list.
                _pairedHis.SetHi((EnumEarSide)firstEar, hiList[0]);
                _pairedHis.SetHi((EnumEarSide)secondEar, hiList[1]);
            }

            return EnumBlePairingStatus.HiValidationSuccess;
        }

        /// <summary>
        /// Like the iOS check, but also reads each device's unique id and partner id, so two
        /// devices are accepted only when they belong together.
        /// </summary>
        private async Task<EnumBlePairingStatus> ValidateConnectedHisAndroid(IList<IDevice> hiList)
        {
            int firstEar = 0, secondEar = 0;
            string firstHiId = string.Empty, secondHiId = string.Empty;
            string firstPartnerHiId = string.Empty, secondPartnerHiId = string.Empty;
            try
            {
                for (int i = 0; i < hiList.Count; i++)
                {
                    IService taltalinHiService = await _bleAdapter.GetService(hiList[i], Services.TaltalinHi);
                    ICharacteristic earCharacteristic =
                        await _bleAdapter.GetCharacteristic(taltalinHiService, TaltalinHiService.WearSide);
                    ICharacteristic hiIdCharacteristic =
                        await _bleAdapter.GetCharacteristic(taltalinHiService, TaltalinHiService.UniqueHiId);
                    ICharacteristic partnerHiIdCharacteristic =
                        await _bleAdapter.GetCharacteristic(taltalinHiService, TaltalinHiService.PartnerHiId);
                    byte[] earValue = await _bleAdapter.Read(earCharacteristic);
                    byte[] hiIdValue = await _bleAdapter.Read(hiIdCharacteristic);
                    byte[] partnerHiIdValue = await _bleAdapter.Read(partnerHiIdCharacteristic);

                    if (0 == i)
                    {
                        firstEar = _bleAnswerParser.Parse(TaltalinHiService.WearSide, earValue);
                        firstHiId = _bleAnswerParser.Parse(TaltalinHiService.UniqueHiId, hiIdValue);
                        firstPartnerHiId = _bleAnswerParser.Parse(TaltalinHiService.PartnerHiId, partnerHiIdValue);
                    }
                    else
                    {
                        secondEar = _bleAnswerParser.Parse(TaltalinHiService.WearSide, earValue);
                        secondHiId = _bleAnswerParser.Parse(TaltalinHiService.UniqueHiId, hiIdValue);
                        secondPartnerHiId = _bleAnswerParser.Parse(TaltalinHiService.PartnerHiId, partnerHiIdValue);
                    }
                }
            }
            catch (BluetoothLeException)
            {
                _logger.Log(LogTag, "BluetoothLeException occured in ValidateConnectedHis()");
                return EnumBlePairingStatus.HiValidationFailed;
            }
            catch (AnswerParserException)
            {
                _logger.Log(LogTag, "AnswerParserException occured in ValidateConnectedHis()");
                return EnumBlePairingStatus.HiValidationFailed;
            }

            if (hiList.Count == 1)
            {
                _pairedHis.SetHi((EnumEarSide)firstEar, hiList[0]);
            }
            else if (hiList.Count == 2)
            {
                if (firstEar == secondEar)
                {
                    _pairedHis.SetHi((EnumEarSide)firstEar, hiList[0]);
                    return EnumBlePairingStatus.SameEarSideConnected;
                }
                // Accepted if either device names the other as its partner. For example, first id
                // A with partner B and second id B with partner X: A differs from X, but B equals
                // B, so the pair is accepted.
                if (firstHiId.Equals(secondPartnerHiId) || secondHiId.Equals(firstPartnerHiId))
                {
                    _pairedHis.SetHi((EnumEarSide)firstEar, hiList[0]);
                    _pairedHis.SetHi((EnumEarSide)secondEar, hiList[1]);
                }
                else
                {
                    // Two devices on different sides that name neither partner give
                    // InvalidHiPairConnected, and no slot is filled.
                    return EnumBlePairingStatus.InvalidHiPairConnected;
                }

            }
            return EnumBlePairingStatus.HiValidationSuccess;
        }

        /// <summary>
        /// Decides whether a new config must be read. Every uncertain case counts as changed: no
        /// stored config, either stored CRC zero, or a failed read or parse. Only sides with a
        /// filled slot are compared; for example, stored left 100 and right 200 with only a left
        /// device reporting 100 returns false.
        /// </summary>
        private async Task<bool> CheckCrc()
        {
            bool crcChangeStatus = false;

            ConfigFile configFile = _configFileManager.GetConfigFile();
            if (configFile == null)
            {
                return true;
            }
            var oldCrcLeft = configFile.CrcLeft;
            var oldCrcRight = configFile.CrcRight;
            // A zero in either stored CRC forces a full reread, even when only one side is paired.
            if (oldCrcLeft == 0 || oldCrcRight == 0)
            {
                return true;
            }
            int crcLeft = 0, crcRight = 0;
            IDevice leftHi = _pairedHis.LeftHi;
            IDevice rightHi = _pairedHis.RightHi;
            try
            {
                if (leftHi != null)
                {
                    byte[] crcValue = await _bleAdapter.Read(await _bleAdapter.GetCharacteristic(await _bleAdapter.GetService(leftHi, Services.TaltalinHi), TaltalinHiService.Crc));
                    crcLeft = _bleAnswerParser.Parse(TaltalinHiService.Crc, crcValue);
                }
                if (rightHi != null)
                {
                    byte[] crcValue = await _bleAdapter.Read(await _bleAdapter.GetCharacteristic(await _bleAdapter.GetService(rightHi, Services.TaltalinHi), TaltalinHiService.Crc));
                    crcRight = _bleAnswerParser.Parse(TaltalinHiService.Crc, crcValue);
                }
                if (leftHi != null)
                {
                    if (oldCrcLeft != crcLeft)
                    {
                        crcChangeStatus = true;
                    }
                }
                if (rightHi != null)
                {
                    if (oldCrcRight != crcRight)
                    {
                        crcChangeStatus = true;
                    }
                }
            }
            catch (BluetoothLeException )
            {
                _logger.Log(LogTag, "BluetoothLeException occured in CheckCrc()");
                return true;
            }
            catch (AnswerParserException)
            {
                _logger.Log(LogTag, "AnswerParserException occured in CheckCrc()");
                return true;
            }

            return crcChangeStatus;
        }

        /// <summary>
        /// A side whose config read throws is logged and left out of the dictionary, so
        /// ValidateConfigFiles later sees fewer files than devices and rejects the pairing.
        /// </summary>
        private async Task<IDictionary<EnumEarSide, ConfigFile>> GetConfigFiles()
        {
            var configFilesDictionary = new Dictionary<EnumEarSide, ConfigFile>();
            IDevice leftHi = _pairedHis.LeftHi;
            IDevice rightHi = _pairedHis.RightHi;

            if (leftHi != null)
            {
                try
                {
                    ConfigFile configFile = await _dataFetchingService.ReadConfigFile(leftHi);
                    configFilesDictionary.Add(EnumEarSide.Left, configFile);
                }
                catch (Exception ex)
                {
                    _logger.Log(LogTag, "Exception occured in GetConfigFiles() for LeftHi = " + ex.Message + ex.StackTrace);
                }
            }
            if (rightHi != null)
            {
                try
                {
                    ConfigFile configFile = await _dataFetchingService.ReadConfigFile(rightHi);
                    configFilesDictionary.Add(EnumEarSide.Right, configFile);
                }
                catch (Exception ex)
                {
                    _logger.Log(LogTag, "Exception occured in GetConfigFiles() for rightHi = " + ex.Message + ex.StackTrace);
                }
            }
            return configFilesDictionary;
        }

        /// <summary>
        /// For the Common brand the merged config must carry NeutralBrandFlag; for any other brand
        /// the enum's int value must equal the config's BrandCode.
        /// </summary>
        private EnumBlePairingStatus AuthenticateBrand(ConfigFile configFile)
        {
            EnumBlePairingStatus brandAuthStatus;
            if (EnumBrand.Common == _configurationManager.AppBrand)
            {
                brandAuthStatus = configFile.NeutralBrandFlag
                    ? EnumBlePairingStatus.BrandAuthenticationSuccess
                    : EnumBlePairingStatus.BrandAuthenticationFailed;
            }
            else if ((int)_configurationManager.AppBrand == configFile.BrandCode)
            {
                brandAuthStatus = EnumBlePairingStatus.BrandAuthenticationSuccess;
            }
            else
            {
                brandAuthStatus = EnumBlePairingStatus.BrandAuthenticationFailed;
            }
            return brandAuthStatus;
        }

        /// <summary>
        /// Reads ActiveProgramInfo and returns its Arc.ArcAddress. A null device or a
        /// BluetoothLeException gives 0; an AnswerParserException is not caught here and reaches
        /// the caller's general catch.
        /// </summary>
        private async Task<int> GetAcousticAddress(IDevice hi)
        {
            if (hi != null)
            {
                try
                {
                    IService taltalinHiService = await _bleAdapter.GetService(hi, Services.TaltalinHi);
                    ICharacteristic activeProgramInfoCharacteristic =
                    await _bleAdapter.GetCharacteristic(taltalinHiService, TaltalinHiService.ActiveProgramInfo);
                    var byteData = await _bleAdapter.Read(activeProgramInfoCharacteristic);
                    ActiveProgramInfo activeProgramInfo =
                        _bleAnswerParser.Parse(TaltalinHiService.ActiveProgramInfo, byteData);

                    return activeProgramInfo.Arc.ArcAddress;
                }
                catch (BluetoothLeException ex)
                {
                    _logger.File(LogTag, ex.Message + ex.StackTrace);
                }
            }
            return 0;
        }

        /// <summary>
        /// Chooses by firmware revision prefix: "6." or "7." take the Fw6 path, "5." takes the Fw5
        /// path, and any other revision, or a config with ArcEnabled false, gives
        /// AcousticPairingFailed.
        /// </summary>
        private async Task<EnumBlePairingStatus> PerformAcousticPairing(ConfigFile configFile)
        {
            if (!configFile.ArcEnabled)
            {
                return EnumBlePairingStatus.AcousticPairingFailed;
            }
            //New method for setting multiple ArcAddress for Fw v6.xx nad FW v7.xx
            if (_deviceInformationManager.FirmwareRevision.StartsWith("6.") ||
                _deviceInformationManager.FirmwareRevision.StartsWith("7."))
            {
                return await PerformAcousticPairingD10Fw6(configFile);
            }
            else if (_deviceInformationManager.FirmwareRevision.StartsWith("5."))
            {
                return PerformAcousticPairingD10Fw5(configFile);
            }
            return EnumBlePairingStatus.AcousticPairingFailed;
        }

        /// <summary>
        /// Reads the address each present device already holds, keeps it if usable, otherwise
        /// generates and sends a new one. The result is success if any side saved an address, and
        /// any exception gives AcousticPairingFailed.
        /// </summary>
        private async Task<EnumBlePairingStatus> PerformAcousticPairingD10Fw6(ConfigFile configFile)
        {
            try
            {
                EnumBlePairingStatus acousticPairingStatus = EnumBlePairingStatus.AcousticPairingFailed;
                byte leftHiAcousticAddress = 0, rightHiAcousticAddress = 0;
                byte leftArcAddress = 0, rightArcAddress = 0;
                // The int result is cast to byte, so an address above 255 wraps around under the
                // default unchecked arithmetic.
                leftHiAcousticAddress = (byte)await GetAcousticAddress(_pairedHis.LeftHi);
                rightHiAcousticAddress = (byte)await GetAcousticAddress(_pairedHis.RightHi);

                //Validate the read Acoustic Address
                if (_pairedHis.LeftHi != null && _pairedHis.RightHi != null)
                {
                    // With both sides present, a zero on either side or equal addresses clears
                    // both, so both sides get newly generated addresses.
                    if ((0 == leftHiAcousticAddress) || (0 == rightHiAcousticAddress) || ((leftHiAcousticAddress == rightHiAcousticAddress)))
                    {
                        leftHiAcousticAddress = 0;
                        rightHiAcousticAddress = 0;
                    }
                }
                if (_pairedHis.LeftHi != null)
                {
                    if (leftHiAcousticAddress == 0)
                    {
                        //Generate New Acoustic Address
                        do
                        {
                            // Repeats until the address is non-zero; rightArcAddress is still 0 at
                            // this point, so the second condition only repeats the zero check.
                            leftArcAddress = _acousticPairingManager.GetPairingAddress();
                        } while (0 == leftArcAddress || leftArcAddress == rightArcAddress);
                        //Send Acoustic Address Command only if Arc Pairing Over Rf is enabled
                        if (!configFile.ArcPairingOverRfDisabled)
                        {
                            // The device receives the address first and the branded form is stored
                            // afterwards; with ArcPairingOverRfDisabled set, the generated address
                            // is neither sent nor saved and the status stays unchanged.
                            _bleDeviceAccess.SendAcousticPairingCommand(leftArcAddress,EnumEarSide.Left);

                            SaveAcousticAddressForEarSide(leftArcAddress, EnumEarSide.Left);
                            _configurationManager.IsAcousticPairingDone = true;
                            acousticPairingStatus = EnumBlePairingStatus.AcousticPairingSuccess;
                        }
                    }
                    else
                    {
                        // A usable address already on the device is stored again in branded form
                        // without sending any command.
                        SaveAcousticAddressForEarSide(leftHiAcousticAddress, EnumEarSide.Left);
                        _configurationManager.IsAcousticPairingDone = true;
                        acousticPairingStatus = EnumBlePairingStatus.AcousticPairingSuccess;
                    }
                }
                if (_pairedHis.RightHi != null)
                {
                    if (rightHiAcousticAddress == 0)
                    {

                        //Generate New Acoustic Address
                        do
                        {
                            // Must differ from leftArcAddress, which holds the newly generated
                            // left address, or 0 when the left side kept its read address or is
                            // absent.
                            rightArcAddress = _acousticPairingManager.GetPairingAddress();
                        } while (0 == rightArcAddress || leftArcAddress == rightArcAddress);
                        //Send Acoustic Address Command only if Arc Pairing Over Rf is enabled
                        if (!configFile.ArcPairingOverRfDisabled)
                        {
                            // Same send-then-save order as the left side, for the right device.
                            _bleDeviceAccess.SendAcousticPairingCommand(rightArcAddress, EnumEarSide.Right);
                            SaveAcousticAddressForEarSide(rightArcAddress, EnumEarSide.Right);
                            _configurationManager.IsAcousticPairingDone = true;
                            acousticPairingStatus = EnumBlePairingStatus.AcousticPairingSuccess;
                        }
                    }
                    else
                    {
                        // The right device's existing address is kept and stored in branded form,
                        // as for the left side.
                        SaveAcousticAddressForEarSide(rightHiAcousticAddress, EnumEarSide.Right);
                        _configurationManager.IsAcousticPairingDone = true;
                        acousticPairingStatus = EnumBlePairingStatus.AcousticPairingSuccess;
                    }
                }
                return acousticPairingStatus;
            }
            catch (Exception)
            {
                return EnumBlePairingStatus.AcousticPairingFailed;
            }
        }

        /// <summary>
        /// Turns the raw address into its branded form through _bleUtilities and stores that value
        /// in the shared pairing channel and in the configuration; Both writes the same value to
        /// left and right.
        /// </summary>
        private void SaveAcousticAddressForEarSide(byte address, EnumEarSide earSide)
        {
            byte brandedPairingAddress = _bleUtilities.GetBrandedPairingAddress(address);
            _sharedPairingChannel.SavePairingId(brandedPairingAddress, earSide);
            if (earSide == EnumEarSide.Left)
            {
                _configurationManager.AcousticAddressLeft = brandedPairingAddress;
            }
            else if (EnumEarSide.Right == earSide)
            {
                _configurationManager.AcousticAddressRight = brandedPairingAddress;
            }
            else if (EnumEarSide.Both == earSide)
            {
                _configurationManager.AcousticAddressLeft = brandedPairingAddress;
                _configurationManager.AcousticAddressRight = brandedPairingAddress;
            }
        }

        /// <summary>
        /// Assigns new acoustic pairing address
        /// </summary>
        /// <returns></returns>
        private EnumBlePairingStatus PerformAcousticPairingD10Fw5(ConfigFile configFile)
        {
            // Left is handled first, and a left failure stops at once. The right status then
            // replaces the left one, and unless it is a failure both address fields are copied
            // into the configuration and acoustic pairing is marked done.
            EnumBlePairingStatus acousticPairingStatus = EnumBlePairingStatus.AcousticPairingFailed;

            IDevice deviceLeft = _pairedHis.GetHi(EnumEarSide.Left);
            if (deviceLeft != null)
            {
                acousticPairingStatus = UpdateHiAcousticAddress(configFile, deviceLeft, EnumEarSide.Left, out _leftAcousticAddress);
                if (EnumBlePairingStatus.AcousticPairingFailed == acousticPairingStatus)
                {
                    return acousticPairingStatus;
                }
            }

            IDevice deviceRight = _pairedHis.GetHi(EnumEarSide.Right);
            if (deviceRight != null)
            {
                acousticPairingStatus = UpdateHiAcousticAddress(configFile, deviceRight, EnumEarSide.Right, out _rightAcousticAddress);
            }

            if (EnumBlePairingStatus.AcousticPairingFailed != acousticPairingStatus)
            {
                _configurationManager.AcousticAddressLeft = _leftAcousticAddress;
                _configurationManager.AcousticAddressRight = _rightAcousticAddress;
                _configurationManager.IsAcousticPairingDone = true;
            }
            return acousticPairingStatus;
        }

        /// <summary>
        /// newAcousticAddress is still 0 at every comparison. So an existing stored id for the side
        /// is reused and resent when RF pairing is allowed, and a side without a stored id gets a
        /// freshly generated address.
        /// </summary>
        private EnumBlePairingStatus UpdateHiAcousticAddress(ConfigFile configFile, IDevice device, EnumEarSide earside, out byte acousticAddressSet)
        {
            EnumBlePairingStatus status = EnumBlePairingStatus.AcousticPairingFailed;
            byte newAcousticAddress = 0;
            if (device != null)
            {
                if (_sharedPairingChannel.IsPairingIdExists(earside))
                {
                    byte previousPairingAddress = _sharedPairingChannel.GetPairingId(earside);

                    // When the stored id equals the current address, success is set before the RF
                    // check; in the other branches success requires ArcPairingOverRfDisabled to be
                    // false.
                    if (previousPairingAddress == newAcousticAddress)
                    {
                        status = EnumBlePairingStatus.AcousticPairingSuccess;
                        //Send Acoustic Address Command only if Arc Pairing Over Rf is enabled
                        if (!configFile.ArcPairingOverRfDisabled)
                        {
                            _bleDeviceAccess.SendAcousticPairingCommand(newAcousticAddress, earside);
                            status = EnumBlePairingStatus.AcousticPairingSuccess;                            
                        }
                    }
                    else
                    {
                        if (previousPairingAddress != newAcousticAddress)
                        {
                            if (newAcousticAddress != 0)
                            {
                                _sharedPairingChannel.SavePairingId(newAcousticAddress, earside);
                                if (!configFile.ArcPairingOverRfDisabled)
                                {
                                    _bleDeviceAccess.SendAcousticPairingCommand(newAcousticAddress, earside);
                                    status = EnumBlePairingStatus.AcousticPairingSuccess;
                                }
                            }
                            else
                            {
                                // The stored id becomes the address returned through the out
                                // argument and the one sent to the device.
                                newAcousticAddress = previousPairingAddress;

                                //Send Acoustic Address Command only if Arc Pairing Over Rf is enabled
                                if (!configFile.ArcPairingOverRfDisabled)
                                {
                                    _bleDeviceAccess.SendAcousticPairingCommand(newAcousticAddress, earside);
                                    status = EnumBlePairingStatus.AcousticPairingSuccess;
                                }
                            }
                        }
                    }
                }
                else
                {
                    if (newAcousticAddress != 0)
                    {
                        _sharedPairingChannel.SavePairingId(newAcousticAddress, earside);
                        //Send Acoustic Address Command only if Arc Pairing Over Rf is enabled
                        if (!configFile.ArcPairingOverRfDisabled)
                        {
                            _bleDeviceAccess.SendAcousticPairingCommand(newAcousticAddress, earside);
                            status = EnumBlePairingStatus.AcousticPairingSuccess;
                        }
                    }
                    else
                    {
                        //Generate new acoustic address for new paired Hi device
                        do
                        {
                            // The generated address is written to the field of this side and the
                            // loop repeats while both fields are equal. For example, a new left
                            // address 7 against a right field already holding 7 draws again.
                            newAcousticAddress = _acousticPairingManager.GetPairingAddress();
                            if (earside == EnumEarSide.Left)
                            {
                                _leftAcousticAddress = newAcousticAddress;
                            }
                            else if (earside == EnumEarSide.Right)
                            {
                                _rightAcousticAddress = newAcousticAddress;
                            }
                        } while (_rightAcousticAddress == _leftAcousticAddress);

                        // The id is saved before the RF check, so with RF pairing disabled it is
                        // still stored while the status stays AcousticPairingFailed.
                        _sharedPairingChannel.SavePairingId(newAcousticAddress, earside);
                        //Send Acoustic Address Command only if Arc Pairing Over Rf is enabled
                        if (!configFile.ArcPairingOverRfDisabled)
                        {
                            _bleDeviceAccess.SendAcousticPairingCommand(newAcousticAddress, earside);
                            status = EnumBlePairingStatus.AcousticPairingSuccess;                            
                        }
                    }
                }
            }
            // For the side being paired this writes the final address back into the matching field
            // through the caller's out argument.
            acousticAddressSet = newAcousticAddress;
            return status;

        }

        /// <summary>
        /// Rejects the files unless there is one per paired device. One device is valid if it is a
        /// CROS receiver on its side or not binaurally fitted; two devices must both be binaurally
        /// fitted. For example, left fitted and right not fitted gives ConfigFileIsInValid.
        /// </summary>
        private EnumBlePairingStatus ValidateConfigFiles(IDictionary<EnumEarSide, ConfigFile> configFile)
        {
            EnumBlePairingStatus status = EnumBlePairingStatus.ConfigFileIsValid;
            if (_pairedHis.GetList().Count != configFile.Count)
            {
                return EnumBlePairingStatus.ConfigFileIsInValid;
            }

            ConfigFile leftConfig;
            configFile.TryGetValue(EnumEarSide.Left, out leftConfig);
            ConfigFile rightConfig;
            configFile.TryGetValue(EnumEarSide.Right, out rightConfig);

            // With one device, its file is checked by side: the left file if present, otherwise
            // the right one.
            if (1 == _pairedHis.GetList().Count)
            {
                //Check for HI set, whether it is a Cros Receiver device, in which case Device type should be 3 
                //(Both with BinurualFitted flag = 0) for Valid config file
                if (leftConfig != null)
                {
                    if (IsCrosReceiverDevice(leftConfig, EnumEarSide.Left))
                    {
                        return EnumBlePairingStatus.ConfigFileIsValid;
                    }
                    else if (leftConfig.BinuaralFitted)
                    {
                        return EnumBlePairingStatus.ConfigFileIsInValid;
                    }
                    return EnumBlePairingStatus.ConfigFileIsValid;
                }
                else if (rightConfig != null)
                {
                    if (IsCrosReceiverDevice(rightConfig, EnumEarSide.Right))
                    {
                        return EnumBlePairingStatus.ConfigFileIsValid;
                    }
                    else if (rightConfig.BinuaralFitted)
                    {
                        return EnumBlePairingStatus.ConfigFileIsInValid;
                    }
                    return EnumBlePairingStatus.ConfigFileIsValid;
                }
            }
            else if (2 == _pairedHis.GetList().Count)
            {
                // With two devices both files are present after the count check, and one side that
                // is not binaurally fitted is enough to reject.
                if (leftConfig != null && rightConfig != null)
                {
                    if (!leftConfig.BinuaralFitted || !rightConfig.BinuaralFitted)
                    {
                        status = EnumBlePairingStatus.ConfigFileIsInValid;
                    }
                }
            }

            return status;
        }

        /// <summary>
        /// True as soon as any program has the CROS flag for the given side; sides other than Left
        /// check the right flag, and an empty program list gives false.
        /// </summary>
        private bool IsCrosReceiverDevice(ConfigFile configFile, EnumEarSide selectedSide)
        {
            foreach (Program p in configFile.ProgramList)
            {
                if (selectedSide == EnumEarSide.Left)
                {
                    if (p.CrosEnabledLeft)
                    {
                        return true;
                    }
                }
                else
                {
                    if (p.CrosEnabledRight)
                    {
                        return true;
                    }
                }
            }
            return false;
        }
        /// <summary>
        /// Checks the CRC for config file
        /// </summary>
        /// <param name="configFile"></param>
        /// <returns></returns>
        private async Task<EnumBlePairingStatus> AuthenticateConfigFiles(IDictionary<EnumEarSide, ConfigFile> configFile)
        {
            // Starts at success and turns to CrcAuthenticationFailed on any CRC mismatch or failed
            // read. Both sides are still checked after a failure, and a side without a device or
            // config is skipped.
            EnumBlePairingStatus crcChangeStatus = EnumBlePairingStatus.CrcAuthenticationSuccess;

            ConfigFile leftConfig;
            configFile.TryGetValue(EnumEarSide.Left, out leftConfig);
            ConfigFile rightConfig;
            configFile.TryGetValue(EnumEarSide.Right, out rightConfig);


            IDevice leftHi = _pairedHis.LeftHi;
            IDevice rightHi = _pairedHis.RightHi;

            if (leftHi != null && leftConfig != null)
            {
                try
                {
                    byte[] crcLeft = await _bleAdapter.Read(await _bleAdapter.GetCharacteristic(await _bleAdapter.GetService(leftHi, Services.TaltalinHi), TaltalinHiService.Crc));
                    if (_bleAnswerParser.Parse(TaltalinHiService.Crc, crcLeft) != leftConfig.CrcLeft)
                    {
                        crcChangeStatus = EnumBlePairingStatus.CrcAuthenticationFailed;
                    }
                }
                catch (BluetoothLeException ex)
                {
                    crcChangeStatus = EnumBlePairingStatus.CrcAuthenticationFailed;
                    _logger.Log(LogTag, "BluetoothLeException occured in AuthenticateConfigFiles() = " + ex.Message + ex.StackTrace);
                }
                catch (AnswerParserException ex)
                {
                    crcChangeStatus = EnumBlePairingStatus.CrcAuthenticationFailed;
                    _logger.Log(LogTag, "AnswerParserException occured in AuthenticateConfigFiles()" + ex.Message + ex.StackTrace);
                }
            }
            if (rightHi != null && rightConfig != null)
            {
                try
                {
                    byte[] crcRight = await _bleAdapter.Read(await _bleAdapter.GetCharacteristic(await _bleAdapter.GetService(rightHi, Services.TaltalinHi), TaltalinHiService.Crc));
                    if (_bleAnswerParser.Parse(TaltalinHiService.Crc, crcRight) != rightConfig.CrcRight)
                    {
                        crcChangeStatus = EnumBlePairingStatus.CrcAuthenticationFailed;
                    }
                }
                catch (BluetoothLeException ex)
                {
                    crcChangeStatus = EnumBlePairingStatus.CrcAuthenticationFailed;
                    _logger.Log(LogTag, "BluetoothLeException occured in AuthenticateConfigFiles() = " + ex.Message + ex.StackTrace);
                }
                catch (AnswerParserException ex)
                {
                    crcChangeStatus = EnumBlePairingStatus.CrcAuthenticationFailed;
                    _logger.Log(LogTag, "AnswerParserException occured in AuthenticateConfigFiles()" + ex.Message + ex.StackTrace);
                }
            }
            return crcChangeStatus;
        }

        /// <summary>
        /// Checks the FW revision on HiDevice and then updates in app
        /// </summary>
        /// <param name="hiList"></param>
        private async Task<EnumBlePairingStatus> ValidateFirmwareVersion(IList<IDevice> hiList)
        {
            // Only the first device is read; its firmware revision is taken for the whole pairing.
            // An empty list throws here, and PairingTask reports that as PairingFailed.
            IDevice hi = hiList[0];
            if (hi != null)
            {
                try
                {
                    IService deviceInfoService = await _bleAdapter.GetService(hi, Services.DeviceInformation);
                    ICharacteristic charFirmwareRevision =
                        await _bleAdapter.GetCharacteristic(deviceInfoService,
                            DeviceInformationService.FirmwareRevision);

                    byte[] data = await _bleAdapter.Read(charFirmwareRevision);
                    string firmwareRevision = _bleAnswerParser.Parse(DeviceInformationService.FirmwareRevision, data);
                    // Devices whose id matches a stored RF address must report the stored
                    // revision. For example, a stored "6.1" against a device reporting "6.2" gives
                    // FirmwareValidationFailed; an unknown device just records its revision.
                    if (
                        hi.Id.ToString().Equals(_configurationManager.RfAddressLeft) ||
                        hi.Id.ToString().Equals(_configurationManager.RfAddressRight))
                    {
                        if (!firmwareRevision.Equals(_deviceInformationManager.FirmwareRevision))
                        {
                            return EnumBlePairingStatus.FirmwareValidationFailed;
                        }
                    }
                    //Update FW version in Device Information Manager and HiInformation
                    HiInformation.FirmwareVersion = _deviceInformationManager.FirmwareRevision = firmwareRevision;
                    return EnumBlePairingStatus.FirmwareValidationSuccess;
                }
                catch (BluetoothLeException ex)
                {
                    _logger.Log(LogTag, "BluetoothLeException occured in SaveDeviceInformation() = " + ex.Message + ex.StackTrace);
                    return EnumBlePairingStatus.FirmwareValidationFailed;
                }
                catch (AnswerParserException ex)
                {
                    _logger.Log(LogTag, "AnswerParserException occured in SaveDeviceInformation() = " + ex.Message + ex.StackTrace);
                    return EnumBlePairingStatus.FirmwareValidationFailed;
                }
            }
            else {
                return EnumBlePairingStatus.FirmwareValidationFailed;
            }
        }
        /// <summary>
        /// Saves Manufacturer name, Hardware/Software Revision and Serial Number
        /// </summary>
        /// <param name="hiList"></param>
        private async Task SaveDeviceInformation(IList<IDevice> hiList)
        {
            // Reads from the first device only. The service and characteristic lookups are outside
            // the try, so their exceptions reach PairMethod; a failed read inside stops the later
            // reads, including the model numbers, and keeps fields already written.
            IDevice hi = hiList[0];
            if (hi != null)
            {
                IService deviceInfoService = await _bleAdapter.GetService(hi, Services.DeviceInformation);
                ICharacteristic charManufacturerName =
                    await _bleAdapter.GetCharacteristic(deviceInfoService, DeviceInformationService.ManufacturerName);

                ICharacteristic charHardwareRevision =
                    await _bleAdapter.GetCharacteristic(deviceInfoService,
                        DeviceInformationService.HardwareRevision);

                ICharacteristic charSoftwarewareRevision =
                    await
                        _bleAdapter.GetCharacteristic(deviceInfoService,
                            DeviceInformationService.SoftwareRevision);

                ICharacteristic charSerialNumber =
                    await _bleAdapter.GetCharacteristic(deviceInfoService, DeviceInformationService.SerialNumber);
                try
                {
                    byte[] data = await _bleAdapter.Read(charManufacturerName);
                    _deviceInformationManager.ManufacturerName =
                        _bleAnswerParser.Parse(DeviceInformationService.ManufacturerName, data);

                    data = await _bleAdapter.Read(charHardwareRevision);
                    _deviceInformationManager.HardwareRevision =
                        _bleAnswerParser.Parse(
                            DeviceInformationService.HardwareRevision, data);

                    data = await _bleAdapter.Read(charSoftwarewareRevision);
                    _deviceInformationManager.SoftwareRevision =
                        _bleAnswerParser.Parse(
                            DeviceInformationService.SoftwareRevision, data);

                    //Firmware revision is read during validation process

                    data = await _bleAdapter.Read(charSerialNumber);
                    _deviceInformationManager.SerialNumber =
                        _bleAnswerParser.Parse(DeviceInformationService.SerialNumber, data);

                    //Read and Update ModelNumber strings
                    await UpdateModelNumberString();
                }
                catch (BluetoothLeException ex)
                {
                    _logger.Log(LogTag, "BluetoothLeException occured in SaveDeviceInformation() = " + ex.Message + ex.StackTrace);
                }
                catch (AnswerParserException ex)
                {
                    _logger.Log(LogTag, "AnswerParserException occured in SaveDeviceInformation() = " + ex.Message + ex.StackTrace);
                }
            }
        }

        /// <summary>
        /// The old config and programs are deleted before the merged ones are saved. The paired
        /// side and the binaural flag come from the filled slots; with no slot filled those two
        /// settings keep their previous values.
        /// </summary>
        private void SavePairingStatus(ConfigFile configFile)
        {
            //Delete existing programs for this Hi Device
            _configFileManager.DeleteConfigFile();
            _programManager.DeleteAllPrograms();
            _configFileManager.SaveConfigFile(configFile);
            _programManager.SavePrograms(configFile.ProgramList);

            IDevice leftHi = _pairedHis.LeftHi;
            IDevice rightHi = _pairedHis.RightHi;
            if (leftHi != null && rightHi != null)
            {
                _configurationManager.IsBinuaralPairing = true;
                _configurationManager.PairedHiSide = EnumEarSide.Both;
            }
            else if (leftHi != null)
            {
                _configurationManager.IsBinuaralPairing = false;
                _configurationManager.PairedHiSide = EnumEarSide.Left;
            }
            else if (rightHi != null)
            {
                _configurationManager.IsBinuaralPairing = false;
                _configurationManager.PairedHiSide = EnumEarSide.Right;
            }

            _configurationManager.IsRfPairingDone = true;
        }

        /// <summary>
        /// Stores the string form of each present device's Id; a side without a device keeps its
        /// previously stored address, which the next firmware validation compares against.
        /// </summary>
        private void SaveRfAddress()
        {
            IDevice leftHi = _pairedHis.LeftHi;
            IDevice rightHi = _pairedHis.RightHi;
            if (leftHi != null && rightHi != null)
            {
                _configurationManager.RfAddressLeft = leftHi.Id.ToString();
                _configurationManager.RfAddressRight = rightHi.Id.ToString();
            }
            else if (leftHi != null)
            {
                _configurationManager.RfAddressLeft = leftHi.Id.ToString();
            }
            else if (rightHi != null)
            {
                _configurationManager.RfAddressRight = rightHi.Id.ToString();
            }
        }

        /// <summary>
        /// Only firmware 6 and 7 send the keep-alive. Since &amp;&amp; binds tighter than ||, it is
        /// sent when Fb4H and the FitBit zone are both enabled, or when Aad and the AAD setting are
        /// both enabled.
        /// </summary>
        private void KeepRfAlive()
        {
            if (_deviceInformationManager.FirmwareRevision.StartsWith("6.") ||
                _deviceInformationManager.FirmwareRevision.StartsWith("7."))
            {
                // Reads the stored config, which this run either saved in SavePairingStatus or
                // reused in the reconnect branch.
                ConfigFile configFile = _configFileManager.GetConfigFile();
                if (configFile.Fb4H && _configurationManager.IsFitBitZoneEnabled || configFile.Aad && _configurationManager.IsAadEnabled)
                {
                    int sessionTimeOutCode = 1;

                    _bleDeviceAccess.SendRfKeepAliveCommand((byte)sessionTimeOutCode);
                }
            }
        }
    }
}
