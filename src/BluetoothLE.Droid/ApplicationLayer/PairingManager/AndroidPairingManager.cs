/*
 * Finds nearby BLE devices, briefly connects to each to read its firmware, ear side and ID
 * characteristics, and groups the results into partner pairs or single entries that a user can
 * choose from. It then bonds with and connects to the chosen entry. GetDiscoveredDevices fills two
 * shared lists, _currentlyAvailableDeviceList and _discoverableDeviceList, and Pair indexes into
 * both, so Pair must follow a GetDiscoveredDevices call and receive a position in the list that
 * call returned. Bonding waits on an Android bond-state broadcast, with a timeout. The final
 * connection, repair and unpair are handed to IBlePairingManager, and GetDevicesToBeConnected
 * matches the stored RF addresses against the system's paired devices.
 */
using Android.Content;
using BluetoothLE.Core.BusinessLayer.AnswerParser;
using BluetoothLE.Core.BusinessLayer.Communication;
using BluetoothLE.Core.BusinessLayer.Configuration;
using BluetoothLE.Core.BusinessLayer.PairingManager;
using BluetoothLE.Core.BusinessLayer.Utilities;
using BluetoothLE.Droid.ApplicationLayer.Uitilities;
using BluetoothLE.Droid.DataLayer;
using Foundation.Core.BusinessLayer.Configuration;
using Foundation.Core.BusinessLayer.DBManager;
using Foundation.Core.BusinessLayer.Logger;
using Plugin.BLE.Abstractions.Contracts;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using EnumEarSide = Foundation.Core.BusinessLayer.Configuration.EnumEarSide;
using HiInformation = BluetoothLE.Core.BusinessLayer.Configuration.HiInformation;
using Plugin.BLE.Abstractions.Exceptions;

namespace BluetoothLE.Droid.ApplicationLayer.PairingManager
{
    public class AndroidPairingManager : IAndroidPairingManager
    {
        private readonly IBleAdapter _bleAdapter;
        private readonly IAndroidBleAdapter _androidBleAdapter;
        private readonly IFoundationConfigurationManager _configurationManager;
        private readonly IBleAnswerParser _bleAnswerParser;
        private readonly IBlePairingManager _blePairingManager;
        private readonly PairedHis _pairedHis;
        private readonly ILogger _logger;
        private const string LogTag = "AndroidBlePairingManager";
        /// <summary>
        /// Passed in milliseconds to CancellationTokenSource in Bond, so each bond attempt waits at
        /// most 15 seconds.
        /// </summary>
        private const int BondingTimeout = 15000;
        /// <summary>
        /// Passed to ConnectWithTimeout for every device tried during discovery, so an unreachable
        /// device costs this much per attempt.
        /// </summary>
        private const int ConnectTimeOut = 5000;

        public static EventHandler OnSuccessfulBond;

        /// <summary>
        /// Holds the receiver for the device currently being bonded so the same instance can be
        /// unregistered afterwards; BondToHis replaces it for each unbonded device.
        /// </summary>
        private BluetoothBondBroadcastReceiver _broadcastReceiver;
        /// <summary>
        /// Cleared and refilled by every GetDiscoveredDevices call; Pair treats its argument as a
        /// position in this list, so positions from an earlier discovery are invalid after a new
        /// one.
        /// </summary>
        private readonly IList<DiscoveredHi> _discoverableDeviceList;
        /// <summary>
        /// Reassigned on each discovery: paired devices first, then newly scanned ones.
        /// ConnectableHi entries store positions in this list, and Pair looks up devices here by
        /// Id.
        /// </summary>
        private IList<IDevice> _currentlyAvailableDeviceList;

        public AndroidPairingManager(IBleAdapter bleAdapter,
                                    IAndroidBleAdapter androidBleAdapter,
                                        IFoundationConfigurationManager configurationManager,
                                            IBleAnswerParser bleAnswerParser,
                                                IBlePairingManager blePairingManager,
                                                    ILogger logger,
                                                        PairedHis pairedHis)
        {
            _bleAdapter = bleAdapter;
            _androidBleAdapter = androidBleAdapter;
            _configurationManager = configurationManager;
            _bleAnswerParser = bleAnswerParser;
            _blePairingManager = blePairingManager;
            _logger = logger;
            _pairedHis = pairedHis;

            _currentlyAvailableDeviceList = new List<IDevice>();
            _discoverableDeviceList = new List<DiscoveredHi>();
        }

        /// <summary>
        /// Returns the system-paired devices whose IDs match the configured left and right RF
        /// addresses, or null when the number found does not fit the configuration. Both sides of
        /// the comparison are uppercased, so the match ignores case, and a missing or empty
        /// configured address simply contributes nothing.
        /// </summary>
        public IList<IDevice> GetDevicesToBeConnected(EnumEarSide earSide = EnumEarSide.BOTH)
        {
            string leftHiId = _configurationManager.RfAddressLeft?.ToUpper();
            string rightHiId = _configurationManager.RfAddressRight?.ToUpper();

            var devicesTobeConnected = new List<IDevice>();
            var pairedDeviceIdVsDeviceDictionary = new Dictionary<string, IDevice>();

            foreach (var device in _bleAdapter.GetPairedDevicesAndroid())
            {
                // Dictionary.Add throws if two paired devices have the same ID after uppercasing.
                pairedDeviceIdVsDeviceDictionary.Add(device.Id.ToString().ToUpper(), device);
            }

            if(EnumEarSide.LEFT == earSide || EnumEarSide.BOTH == earSide)
            {
                if (!string.IsNullOrEmpty(leftHiId) && pairedDeviceIdVsDeviceDictionary.ContainsKey(leftHiId))
                {
                    devicesTobeConnected.Add(pairedDeviceIdVsDeviceDictionary[leftHiId]);
                }
            }

            if(EnumEarSide.RIGHT == earSide || EnumEarSide.BOTH == earSide)
            {
                if (!string.IsNullOrEmpty(rightHiId) && pairedDeviceIdVsDeviceDictionary.ContainsKey(rightHiId))
                {
                    devicesTobeConnected.Add(pairedDeviceIdVsDeviceDictionary[rightHiId]);
                }
            }

            // Binaural with BOTH accepts two devices, and any binaural request also accepts
            // exactly one. Non-binaural accepts only exactly one. For example, non-binaural with
            // BOTH and both addresses found gives a count of 2 and returns null, while binaural
            // with BOTH and only the left one found returns that single device. Zero matches
            // always yield null.
            if (IsBinaural())
            {
                if (EnumEarSide.BOTH == earSide && 2 == devicesTobeConnected.Count)
                {
                    return devicesTobeConnected;
                }
                else if (1 == devicesTobeConnected.Count)
                {
                    return devicesTobeConnected;
                }
            }
            else if (1 == devicesTobeConnected.Count)
            {
                return devicesTobeConnected;
            }

            return null;
        }

        /// <summary>
        /// Runs a full discovery: clears both shared lists, merges paired and scanned devices, and
        /// connects to each in turn to read its identity. Each device is disconnected afterwards,
        /// and the readable ones are grouped into the returned list. The work is sequential, so
        /// total time grows with each unreachable device by up to the connect timeout.
        /// </summary>
        public async Task<IList<DiscoveredHi>> GetDiscoveredDevices()
        {
            _currentlyAvailableDeviceList.Clear();
            _discoverableDeviceList.Clear();

            IList<ConnectableHi> connectableDeviceList = new List<ConnectableHi>();
            var discoveredDevices = await _bleAdapter.GetDevices();
            // Paired devices come first, so they get the lowest positions, and the loop below
            // appends only scanned devices whose Id is not already present.
            _currentlyAvailableDeviceList = _bleAdapter.GetPairedDevicesAndroid();

            foreach (var newDevice in discoveredDevices)
            {
                if (!_currentlyAvailableDeviceList.Any(device => device.Id == newDevice.Id))
                {
                    _currentlyAvailableDeviceList.Add(newDevice);
                }
            }

            for (int i = 0; i < _currentlyAvailableDeviceList.Count; i++)
            {
                bool isConnectSuccess = false;
                try
                {
                    // A timeout or any other connect failure is only logged; isConnectSuccess
                    // stays false and the device is skipped without being read.
                    isConnectSuccess = await _bleAdapter.ConnectWithTimeout(_currentlyAvailableDeviceList[i], ConnectTimeOut);
                }
                catch (TaskCanceledException e)
                {
                    _logger.File(LogTag, "Connection has been timed out for the initial connection try with " + _currentlyAvailableDeviceList[i].Name);
                    _logger.File(LogTag, e.Message + e.StackTrace);
                }
                catch (Exception ex)
                {
                    _logger.File(LogTag, "Exception thrown at initial connection try with " + _currentlyAvailableDeviceList[i].Name);
                    _logger.File(LogTag, ex.Message + ex.StackTrace);
                }

                if (isConnectSuccess)
                {
                    // The read result is not checked: a failed read just adds no entry to
                    // connectableDeviceList, and the device is still disconnected below.
                    await ReadConnectedHi(i, connectableDeviceList);

                    try
                    {
                        // A disconnect failure is logged and does not stop discovery of the
                        // remaining devices.
                        await _bleAdapter.Disconnect(_currentlyAvailableDeviceList[i]);
                    }
                    catch (Exception ex)
                    {
                        _logger.Log(LogTag, "Unable to disconnect " + _currentlyAvailableDeviceList[i].Name + " Stack trace = " + ex.Message + ex.StackTrace);

                    }
                }
            }

            CreateDiscoverableHiList(connectableDeviceList);

            return _discoverableDeviceList;
        }

        /// <summary>
        /// The argument is a position in _discoverableDeviceList from the last discovery, and an
        /// out-of-range value throws. Each stored Guid is matched to an available device by its
        /// uppercased Id string, taking the first match, and any Guid with no match is dropped. The
        /// method then bonds, sets the RF state flag, and connects.
        /// </summary>
        public async Task<EnumBlePairingStatus> Pair(int selctedDiscoveredDeviceId)
        {
            IList<IDevice> devicesTobePaired = new List<IDevice>();

            foreach (var guid in _discoverableDeviceList[selctedDiscoveredDeviceId].Guids)
            {
                foreach (var device in _currentlyAvailableDeviceList)
                {
                    if (guid.ToUpper().Equals(device.Id.ToString().ToUpper()))
                    {
                        devicesTobePaired.Add(device);
                        break;
                    }
                }
            }

            bool isBondingSuccess = await BondToHis(devicesTobePaired);
            if (!isBondingSuccess)
            {
                // Neither the RF state flag nor the connection step runs when bonding fails.
                return EnumBlePairingStatus.BONDING_FAILED;
            }

            SetHiRfStateFlag(true);

            //Connecting with Hi(s)
            return await ConnectToHis(devicesTobePaired);
        }

        /// <summary>
        /// When at least one side is known, both sides are passed in a two-element list, so one
        /// entry may be null. With neither side known, null itself is passed.
        /// </summary>
        public async Task<EnumBlePairingStatus> Repair()
        {

            if ((null != _pairedHis.RightHi) || (null != _pairedHis.LeftHi))
            {
                return await _blePairingManager.Pair(new List<IDevice> { _pairedHis.LeftHi, _pairedHis.RightHi });
            }
            else
            {
                return await _blePairingManager.Pair(null);
            }
        }

        public async Task Unpair()
        {
            await _blePairingManager.Unpair();
        }

        /// <summary>
        /// Bonds only the devices Android reports as not yet bonded and stops at the first failure,
        /// returning false. An empty list, or one where every device is already bonded, returns
        /// true. The receiver is unregistered on both the failure and success paths.
        /// </summary>
        private async Task<bool> BondToHis(IList<IDevice> devicesTobeConnected)
        {
            foreach (IDevice deviceTobeBonded in devicesTobeConnected)
            {
                if (!_androidBleAdapter.IsBleDeviceBonded(deviceTobeBonded))
                {
                    var tsBondingCompletionSource = new TaskCompletionSource<bool>();
                    _broadcastReceiver = new BluetoothBondBroadcastReceiver(tsBondingCompletionSource);
                    // Registered before Bond calls CreateBond, so a bond-state change that arrives
                    // quickly is not missed.
                    AppData.Context.RegisterReceiver(_broadcastReceiver, new IntentFilter("android.bluetooth.device.action.BOND_STATE_CHANGED"));

                    bool isbondingSuccess = await Bond(deviceTobeBonded, tsBondingCompletionSource);
                    if (false == isbondingSuccess)
                    {
                        AppData.Context.UnregisterReceiver(_broadcastReceiver);
                        return false;
                    }

                    AppData.Context.UnregisterReceiver(_broadcastReceiver);
                }
            }

            return true;
        }

        /// <summary>
        /// Starts bonding, then waits until either the broadcast receiver sharing this completion
        /// source completes it or the 15 s timeout fires and sets false. The callback checks
        /// IsCompleted and uses TrySetResult so it does nothing when the receiver has already
        /// finished.
        /// </summary>
        private async Task<bool> Bond(IDevice deviceTobeBonded, TaskCompletionSource<bool> tsBondingCompletionSource)
        {
            using (var timeout = new CancellationTokenSource(BondingTimeout))
            {
                _androidBleAdapter.CreateBond(deviceTobeBonded);
                timeout.Token.Register(() =>
                {
                    if (!tsBondingCompletionSource.Task.IsCompleted)
                    {
                        _logger.File(LogTag, "Bonding with " + deviceTobeBonded.Name + " has failed");
                        tsBondingCompletionSource.TrySetResult(false);
                    }
                });

                return await tsBondingCompletionSource.Task;
            }
        }

        /// <summary>
        /// Reads the firmware version from the device information service to choose the service
        /// version, then reads ear side, ID and partner ID from that service. It appends a
        /// ConnectableHi whose id is the device's position in _currentlyAvailableDeviceList. Any
        /// exception is logged, nothing is appended, and false is returned. The device must already
        /// be connected.
        /// </summary>
        private async Task<bool> ReadConnectedHi(int id, IList<ConnectableHi> connectableDeviceList)
        {
            bool isReadSuccessful = false;

            try
            {
                var deviceInfoService = await _bleAdapter.GetService(_currentlyAvailableDeviceList[id], HiInformation.DeviceInfoService);
                var firmWareCharacteristic = await _bleAdapter.GetCharacteristic(deviceInfoService, HiInformation.FirmwareCharacteristicsUuid);
                var firmWareCharacteristicValue = await _bleAdapter.Read(firmWareCharacteristic);

                string firmWareVersion = _bleAnswerParser.Parse(HiInformation.FirmwareCharacteristicsUuid, firmWareCharacteristicValue);

                IService taltalinHiService;
                // Only firmware strings starting with "6." or "7." use the V6 service. For
                // example, "7.2" selects V6, while "5.9" or "10.1" select V5.
                if (firmWareVersion.StartsWith("6.") || firmWareVersion.StartsWith("7."))
                {
                    taltalinHiService = await _bleAdapter.GetService(_currentlyAvailableDeviceList[id],
                                        HiInformation.TaltalinHiServiceV6);
                }
                else
                {
                    taltalinHiService = await _bleAdapter.GetService(_currentlyAvailableDeviceList[id],
                                        HiInformation.TaltalinHiServiceV5);
                }

                var earCharacteristic = await _bleAdapter.GetCharacteristic(taltalinHiService, HiInformation.EarCharacteristicsUuid);
                var hiIdCharacteristic = await _bleAdapter.GetCharacteristic(taltalinHiService, HiInformation.HiIdCharacteristicsUuid);
                var partnerHiIdCharacteristic = await _bleAdapter.GetCharacteristic(taltalinHiService, HiInformation.PartnerHiIdCharacteristicsUuid);

                var earValue = await _bleAdapter.Read(earCharacteristic);
                var hiIdValue = await _bleAdapter.Read(hiIdCharacteristic);
                var partnerHiIdValue = await _bleAdapter.Read(partnerHiIdCharacteristic);

                int earSide = _bleAnswerParser.Parse(HiInformation.EarCharacteristicsUuid, earValue);
                string hiId = _bleAnswerParser.Parse(HiInformation.HiIdCharacteristicsUuid, hiIdValue);
                string partnerHiId = _bleAnswerParser.Parse(HiInformation.PartnerHiIdCharacteristicsUuid, partnerHiIdValue);
                // The parser gives the side as an EnumEarSide value.
                EnumEarSide hisEarSide = (EnumEarSide)earSide;

                connectableDeviceList.Add(new ConnectableHi(id, hiId, partnerHiId, hisEarSide,
                                            _currentlyAvailableDeviceList[id].Name,
                                            _currentlyAvailableDeviceList[id].Id.ToString(),
                                            _currentlyAvailableDeviceList[id].Rssi));
                isReadSuccessful = true;
            }
            catch (System.InvalidOperationException e)
            {
                //Please Added as there was two invalid operation exceptionpreviously observed. 
                //As per current pairing architecture its good to catch it over here.
                _logger.File(LogTag, "InvalidOperationException occured in Read() at initail connection with" + _currentlyAvailableDeviceList[id].Name);
                _logger.File(LogTag, e.Message + e.StackTrace);
            }
            catch (CharacteristicReadException e)
            {
                _logger.File(LogTag, "CharacteristicReadException occured in Read() at initail connection with" + _currentlyAvailableDeviceList[id].Name);
                _logger.File(LogTag, e.Message + e.StackTrace);
            }
            catch (System.Exception ex)
            {
                //Possibly because of some exceptional scenario occured in device at the time
                _logger.File(LogTag, "Unknown Exception occured in Read() at initail connection with" + _currentlyAvailableDeviceList[id].Name);
                _logger.File(LogTag, ex.Message + ex.StackTrace);
            }

            return isReadSuccessful;
        }

        /// <summary>
        /// The flag is written while AppMode is temporarily FIRST_FIT_REMIND, and the previous mode
        /// is restored afterwards, so callers see AppMode unchanged.
        /// </summary>
        private void SetHiRfStateFlag(bool state)
        {
            EnumAppMode appMode = _configurationManager.AppMode;
            _configurationManager.AppMode = EnumAppMode.FIRST_FIT_REMIND;
            _configurationManager.IsHiInRfState = state;
            _configurationManager.AppMode = appMode;
        }

        /// <summary>
        /// Reads IsBinuaralPairing under the same temporary FIRST_FIT_REMIND mode as
        /// SetHiRfStateFlag, then restores the previous mode.
        /// </summary>
        private bool IsBinaural()
        {
            EnumAppMode appMode = _configurationManager.AppMode;
            _configurationManager.AppMode = EnumAppMode.FIRST_FIT_REMIND;
            bool isBinaural = _configurationManager.IsBinuaralPairing;
            _configurationManager.AppMode = appMode;

            return isBinaural;
        }

        /// <summary>
        /// Builds the user-facing list from readable devices. An empty PartnerHiId gives a single
        /// entry flagged true. Otherwise the first later-or-earlier entry whose PartnerHiId equals
        /// this HiId forms a BINAURAL entry with both Guids and each side's RSSI, and that
        /// partner's position is recorded so it is not listed again. With no partner found, a
        /// single entry is flagged false. Example: A (HiId a, partner b) and B (HiId b, partner a)
        /// give one BINAURAL entry, because at i=0 B matches and 1 is recorded, so i=1 is skipped.
        /// </summary>
        private void CreateDiscoverableHiList(IList<ConnectableHi> connectableDeviceList)
        {
            IList<int> index = new List<int>();

            for (int i = 0; i < connectableDeviceList.Count; i++)
            {
                if (connectableDeviceList[i].PartnerHiId.Equals(""))
                {
                    // The third argument is the position in connectableDeviceList, not in
                    // _currentlyAvailableDeviceList.
                    _discoverableDeviceList.Add(new DiscoveredHi(connectableDeviceList[i].EarSide,
                                                connectableDeviceList[i].HiName, i, true,
                                                new List<string> { connectableDeviceList[i].Guid },
                                                new Dictionary<EnumEarSide, int> {
                                                { connectableDeviceList[i].EarSide, connectableDeviceList[i].RssiSignalStrength } }));
                }
                else
                {
                    if (!index.Contains(i))
                    {
                        bool isPair = false;
                        for (int j = 0; j < connectableDeviceList.Count; j++)
                        {
                            if (connectableDeviceList[i].HiId.Equals(connectableDeviceList[j].PartnerHiId))
                            {
                                // Both ear sides become keys of one dictionary initializer, which
                                // throws if the two devices report the same ear side.
                                _discoverableDeviceList.Add(new DiscoveredHi(EnumEarSide.BINAURAL,
                                                            connectableDeviceList[i].HiName, i, false,
                                                            new List<string> { connectableDeviceList[i].Guid,
                                                                           connectableDeviceList[j].Guid },
                                                            new Dictionary<EnumEarSide, int> {
                                                            { connectableDeviceList[i].EarSide, connectableDeviceList[i].RssiSignalStrength },
                                                            { connectableDeviceList[j].EarSide, connectableDeviceList[j].RssiSignalStrength } }));

                                index.Add(j);
                                isPair = true;
                                break;
                            }
                        }

                        if (!isPair)
                        {
                            _discoverableDeviceList.Add(new DiscoveredHi(connectableDeviceList[i].EarSide,
                                                        connectableDeviceList[i].HiName, i, false,
                                                        new List<string> { connectableDeviceList[i].Guid },
                                                        new Dictionary<EnumEarSide, int> {
                                                        { connectableDeviceList[i].EarSide, connectableDeviceList[i].RssiSignalStrength } }));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Passes the chosen devices to IBlePairingManager.Pair and reports
        /// PARTNER_DEVICE_NOT_PELAIRED as NO_DEVICES_SCANNED. Every other status, including
        /// success, is returned unchanged.
        /// </summary>
        private async Task<EnumBlePairingStatus> ConnectToHis(IList<IDevice> devicesTobeConnected)
        {
            EnumBlePairingStatus status = await _blePairingManager.Pair(devicesTobeConnected);

            if (EnumBlePairingStatus.PARTNER_DEVICE_NOT_PELAIRED == status
                        || EnumBlePairingStatus.NO_DEVICES_SCANNED == status)
            {
                return EnumBlePairingStatus.NO_DEVICES_SCANNED;
            }

            return status;
        }        
    }
}
