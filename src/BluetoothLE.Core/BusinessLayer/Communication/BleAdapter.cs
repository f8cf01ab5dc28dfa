/*
 * Wraps the shared Plugin.BLE adapter for hearing-instrument work. It covers discovery, connection
 * with retries, service and characteristic lookup, reads, writes and notifications. On Android,
 * discovery is a timed scan filtered by advertisement records; on iOS it is a system lookup by two
 * service UUIDs. The adapter and Bluetooth objects are static, so every instance shares them and
 * their event subscriptions, and handlers are removed before being added so each is attached once.
 * Notifications arrive at one handler, which finds the caller's callback by characteristic Id in a
 * dictionary that StartNotify fills and StopNotify empties. Connection and on/off events go to the
 * one callback set by RegisterConnectionState.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Plugin.BLE;
using Plugin.BLE.Abstractions;
using Plugin.BLE.Abstractions.Contracts;
using Foundation.Core.BusinessLayer.Logger;
using Plugin.BLE.Abstractions.EventArgs;
using System.Text;
using Foundation.Core.BusinessLayer.Configuration;
using BluetoothLE.Core.BusinessLayer.Configuration;
using Plugin.BLE.Abstractions.Exceptions;

namespace BluetoothLE.Core.BusinessLayer.Communication
{
    public class BleAdapter : IBleAdapter
    {
        /// <summary>
        /// Static, so shared by all BleAdapter instances: handlers one instance attaches stay on
        /// the same adapter that every other instance uses.
        /// </summary>
        private static readonly IAdapter _adapter = CrossBluetoothLE.Current.Adapter;
        private static readonly IBluetoothLE _bluetoothLe = CrossBluetoothLE.Current;
        private readonly ILogger _logger;
        private const int HiScanDuration = 5000;
        private const int DelayToConnect = 500;
        private const string LogTag = "BleAdapter";
        /// <summary>
        /// Maps characteristic Id to the callback given to StartNotify and is read by
        /// CharacValueUpdated on each update; it holds at most one callback per Id, the first one
        /// registered.
        /// </summary>
        private readonly Dictionary<Guid, Action<string, string, byte[]>> _notificationDictionary;
        /// <summary>
        /// Set by RegisterConnectionState and set to null by UnRegisterConnectionState; every
        /// handler calls it through ?.Invoke, so events arriving while it is null are dropped.
        /// </summary>
        private Action<IDevice, EnumBleConnectionState> _connectionChangeCallback;
        /// <summary>
        /// Guards IsValidHi, whose two result flags are instance fields reused by every call; the
        /// lock keeps concurrent discovery callbacks from overwriting each other's flags mid-check.
        /// </summary>
        private readonly object _lockObject = new object();
        private bool _resultManufacturerSpecificData;
        private bool _resultUuidsIncomplete128Bit;
        /// <summary>
        /// Hex text of the company identifier; FilterTaltalinHi turns it into bytes, two digits
        /// each, before matching manufacturer data.
        /// </summary>
        private const string TaltalinCompanyIdentifier = "0295";

        public BleAdapter(ILogger logger)
        {
            _logger = logger;
            _notificationDictionary = new Dictionary<Guid, Action<string, string, byte[]>>();
        }

        /// <summary>
        /// Tries up to six times, giving each attempt its own timeOut milliseconds, and returns
        /// true as soon as the device reports Connected after an attempt. An attempt that throws,
        /// including through the token's cancellation, is logged and retried, except on the sixth
        /// attempt, whose exception is rethrown. If the sixth attempt returns without connecting,
        /// the loop ends and false is returned. Example: timeOut 3000 allows at most six 3-second
        /// attempts, roughly 18 seconds in the worst case.
        /// </summary>
        public async Task<bool> ConnectWithTimeout(IDevice device, int timeOut, bool isAutoConnectable = false)
        {
            #region local variable defination

            int maxConnectionTry = 6;
            int connectionTry = 0;

            #endregion

            _logger.File(LogTag, "*--Connection try started with the device--" + device.Name + "--device id : " +
                                   device.Id + "--*");
            do
            {
                try
                {
                    // A new source per attempt, disposed when the attempt ends, so the timeout
                    // restarts for every try rather than covering the whole loop.
                    using (CancellationTokenSource reconnectCancelToken = new CancellationTokenSource(timeOut))
                    {
                        // The pre-increment makes connectionTry count attempts started (1 on the
                        // first), which the catch block and the loop condition compare with
                        // maxConnectionTry.
                        _logger.File(LogTag, "*--Connection try count--" + (++connectionTry) + "-- started--*");
                        await _adapter.ConnectToDeviceAsync(device, new ConnectParameters(isAutoConnectable), reconnectCancelToken.Token);
                    }

                    // The device state decides success, not a normal return from the connect call;
                    // any other state falls through to the failure log and, if tries remain, the
                    // next attempt.
                    if (DeviceState.Connected == device.State)
                    {
                        _logger.File(LogTag, "*--Connection is successful at attempt number : "+connectionTry+"--device name :" + device.Name + "--device id : " +
                           device.Id + "--*");
                        return true;
                    }

                    _logger.File(LogTag, "*--Connection try count--" + connectionTry + "--failed--*");
                }
                catch (Exception)
                {
                    #region  Unsuccessful HI Connection After multiple attempts

                    // connectionTry was incremented before the failing call, so this holds only on
                    // the sixth attempt; the bare throw rethrows the original exception with its
                    // stack trace.
                    if (connectionTry >= maxConnectionTry)
                    {
                        _logger.File(LogTag, "*--Connection is unsuccessful with the device : " + device.Name + "--device id : " +
                           device.Id + "--after 6 attempts --*");
                        throw;
                    }

                    #endregion

                    _logger.File(LogTag, "*--Connection try count--" + connectionTry + "--failed--*");
                }
            }
            while (connectionTry < maxConnectionTry);
            // Reached only when the sixth attempt returned normally but the device was not
            // Connected.
            _logger.File(LogTag, "*--Connection is unsuccessful with the device : " + device.Name + "--device id : " +
                          device.Id + "--after 6 attempts --*");
            return false;
        }

        /// <summary>
        /// Returns whether Bluetooth is turned on.
        /// </summary>
        public bool GetBleState()
        {
            var result = true;
            BluetoothState state = _bluetoothLe.State;
            // Any state other than On yields false.
            if (BluetoothState.On != state)
            {
                result = false;
            }
            return result;
        }

        /// <summary>
        /// Returns whether the device is Connected or not.
        /// </summary>
        /// <param name="device">Instance of the BLE device class.</param>
        public bool IsDeviceConnected(IDevice device)
        {
            return  (DeviceState.Connected == device.State);
        }

        /// <summary>
        /// Gets the list of hearing instrument BLE devices for the current platform.
        /// </summary>
        /// <param name="guids">Service UUIDs passed on to the platform specific lookup.</param>
        /// <returns>List of found BLE devices.</returns>
        public async Task<IList<IDevice>> GetDevices(Guid[] guids=null)
        {
            IList<IDevice> devices = new List<IDevice>();
            // Platforms other than Android and iOS fall through and get the empty list created
            // above.
            if (AppData.ApplicationPlatform == EnumPlatform.Android)
            {
                devices = await GetDevicesAndroid(guids);
            }
            else if (EnumPlatform.iOS == AppData.ApplicationPlatform)
            {
                devices = await GetDevicesIos(guids);
            }

            return devices;
        }

        /// <summary>
        /// Runs no scan; asks the system for devices already connected or paired that expose either
        /// of the two HI service UUIDs. A malformed UUID constant surfaces as BluetoothLeException.
        /// </summary>
        private async Task<IList<IDevice>> GetDevicesIos(Guid[] guids)
        {
            try
            {
                Guid[] hiService = new Guid[2];
                hiService[0] = Guid.Parse(HiInformation.TaltalinHiServiceV5);
                hiService[1] = Guid.Parse(HiInformation.TaltalinHiServiceV6);
                return _adapter.GetSystemConnectedOrPairedDevices(hiService);
            }
            catch (ArgumentNullException exception)
            {
                throw new BluetoothLeException("ArgumentNullException occured in GetDevicesIos() ",exception);
            }
            catch (FormatException exception)
            {
                throw new BluetoothLeException("FormatException occured in GetDevicesIos() ", exception);
            }
        }

        /// <summary>
        /// Runs one timed scan and returns, in discovery order, the devices whose advertisements
        /// pass IsValidHi. The timeout handler stops scanning, which ends the awaited scan and
        /// returns whatever was collected. Only NotSupportedException is wrapped; other exceptions
        /// propagate unchanged.
        /// </summary>
        private async Task<IList<IDevice>> GetDevicesAndroid(Guid[] guids)
        {
            try
            {
                IList<IDevice> devices = new List<IDevice>();
                /* Set the ScanTimeout to 5 seconds. Default value is 10 seconds.
                                  * When ScanTimeoutElapsed fires, stop scannings.
                */
                _adapter.ScanTimeout = HiScanDuration;
                // The handlers are added each time this method runs and removed once the scan has
                // finished, so repeated scans do not add more handlers to the shared adapter.
                EventHandler scanTimeoutHandler = (sender, e) => { _adapter.StopScanningForDevicesAsync(); };
                // Runs for every advertisement seen; every device is logged by name, but only
                // matching ones are added to the list.
                EventHandler<DeviceEventArgs> deviceDiscoveredHandler = (sender, e) =>
                {
                    if (IsValidHi(e.Device))
                    {
                        devices.Add(e.Device);
                    }
                    _logger.Log(LogTag, "Discovered: " + e.Device.Name);
                };
                _adapter.ScanTimeoutElapsed += scanTimeoutHandler;
                _adapter.DeviceDiscovered += deviceDiscoveredHandler;

                try
                {
                    await _adapter.StartScanningForDevicesAsync();
                }
                finally
                {
                    // These removals sit in finally, so they also run when the scan throws and the
                    // adapter keeps no handlers from a failed scan.
                    _adapter.ScanTimeoutElapsed -= scanTimeoutHandler;
                    _adapter.DeviceDiscovered -= deviceDiscoveredHandler;
                }
                return devices;
            }
            catch (NotSupportedException exception)
            {
                throw new BluetoothLeException("NotSupportedException occured in GetDevicesAndroid() ", exception);
            }
        }

        /// <summary>
        /// Gets the list of paired BLE devices which are connected.
        /// </summary>
        /// <returns>List of BLE paired devices.</returns>
        public List<IDevice> GetPairedDevicesAndroid()
        {
            // No service UUIDs are passed here, unlike the iOS lookup, so the result is not
            // narrowed to the HI services.
            return _adapter.GetSystemConnectedOrPairedDevices();
        }

        /// <summary>
        /// Connects the specified Bluetooth LE device to the hearing instrument.
        /// </summary>
        public async Task<bool> Connect(IDevice device, bool isAutoConnect = false)
        {
            // Makes a single attempt with no timeout or retry. False means the call returned but
            // the device is not Connected. DeviceConnectionException becomes BluetoothLeException,
            // and any other exception is wrapped in a plain Exception.
            try
            {
                await _adapter.ConnectToDeviceAsync(device, new ConnectParameters(isAutoConnect));
                return DeviceState.Connected == device.State;
            }
            catch (DeviceConnectionException exception)
            {
                throw new BluetoothLeException("DeviceConnectionException occured in Connect()", exception);
            }
            catch (Exception exception)
            {
                throw new Exception("An unknown exception occured in Connect()", exception);
            }
        }

        /// <summary>
        /// Disconnect the specified Bluetooth LE device from the hearing instrument.
        /// </summary>
        /// <param name="device">Bluetooth LE Device to be used for disconnection.</param>
        public async Task Disconnect(IDevice device)
        {
            await _adapter.DisconnectDeviceAsync(device);
        }

        /// <summary>
        /// Gets the service with the given UUID if the device is still connected with mobile.
        /// </summary>
        /// <param name="connectedDevice">Connection Device from which the service has to retrieve.</param>
        /// <param name="serviceUuid">UUID of the service need to be retrieved.</param>
        /// <returns>Instance of the service for the given UUID.</returns>
        public async Task<IService> GetService(IDevice connectedDevice, string serviceUuid)
        {
            // A device that is not Connected gives null instead of an error; serviceUuid is parsed
            // only inside this branch, so malformed text throws only for a connected device.
            if (DeviceState.Connected == connectedDevice.State)
            {
                return await connectedDevice.GetServiceAsync(Guid.Parse(serviceUuid));
            }

            return null;
        }

        /// <summary>
        /// Gets the characteristic with the given UUID.
        /// </summary>
        /// <param name="service">Service from which the characteristic needs to be retrieved.</param>
        /// <param name="characteristicUuid">Characteristic UUID.</param>
        /// <returns>Instance of the characteristic for the given UUID.</returns>
        public async Task<ICharacteristic> GetCharacteristic(IService service, string characteristicUuid)
        {
            // A null service, such as GetService returns for a disconnected device, gives null, so
            // the two lookups can be chained without a check in between.
            if (service != null)
            {
                return await service.GetCharacteristicAsync(Guid.Parse(characteristicUuid));
            }
            return null;
        }

        public async Task<byte[]> Read(ICharacteristic characteristic)
        {
            // A null characteristic returns this empty array instead of throwing. Every exception
            // from the read becomes a BluetoothLeException with the original as inner exception;
            // the separate catches differ only in message.
            byte[] data = new byte[0];
            try
            {                
                if (characteristic != null)
                {
                    _logger.Log(LogTag, "read characteristic : " + characteristic.Id.ToString());
                    data = await characteristic.ReadAsync();
                    _logger.Log(LogTag, "Read data: " + characteristic.StringValue);
                }
            }
            catch (InvalidOperationException exception)
            {
                throw new BluetoothLeException("InvalidOperationException occured in Read() ", exception);
            }
            catch (CharacteristicReadException exception)
            {
                throw new BluetoothLeException("CharacteristicReadException occured in Read() ", exception);
            }
            catch (Exception exception)
            {
                throw new BluetoothLeException("Exception occured in Read() ", exception);
            }            
            return data;
        }

        public async Task<bool> Write(ICharacteristic characteristic, byte[] dataBytes)
        {
            // A null characteristic yields false and is logged as a failed write, not thrown;
            // otherwise the result is what WriteAsync reports. Every exception is rewrapped as
            // BluetoothLeException, as in Read.
            bool dataWriteStatus;
            try
            {
                if (characteristic != null)
                {
                    dataWriteStatus = await characteristic.WriteAsync(dataBytes);
                }
                else
                {
                    dataWriteStatus = false;
                }
                _logger.Log(LogTag, dataWriteStatus ? "Data written successfully" : "Write data to characteristic failed");
            }
            catch (InvalidOperationException exception)
            {
                throw new BluetoothLeException("InvalidOperationException occured in Write() ", exception);
            }
            catch (ArgumentNullException exception)
            {
                throw new BluetoothLeException("ArgumentNullException occured in Write() ", exception);
            }
            catch (Exception exception)
            {
                throw new BluetoothLeException("Exception occured in Write() ", exception);
            }
            return dataWriteStatus;
        }

        /// <summary>
        /// Returns true whenever no exception occurs; every failure, including one from
        /// StartUpdatesAsync, is rethrown as BluetoothLeException.
        /// </summary>
        public async Task<bool> StartNotify(ICharacteristic characteristic, Action<string, string, byte[]> callback)
        {
            try
            {
                // The handler is attached before updates start so that no early notification is
                // missed. One shared handler serves every characteristic and finds the right
                // callback by Id. Any earlier subscription is removed first, so a characteristic
                // keeps one however often StartNotify is called.
                characteristic.ValueUpdated -= CharacValueUpdated;
                characteristic.ValueUpdated += CharacValueUpdated;
                await characteristic.StartUpdatesAsync();

                // This runs only after StartUpdatesAsync succeeds, so a failed start adds no
                // entry. An existing entry is kept: a later call with a different callback does
                // not replace it until StopNotify removes it. A null callback registers nothing,
                // and updates for that Id are then dropped.
                if (!_notificationDictionary.ContainsKey(characteristic.Id) && (null != callback))
                {
                    _notificationDictionary.Add(characteristic.Id, callback);
                }

                _logger.Log(LogTag, "Subcsribed for updates");

            }
            catch (ArgumentNullException exception)
            {
                throw new BluetoothLeException("ArgumentNullException occured in StartNotify() ", exception);
            }
            catch (ArgumentException exception)
            {
                throw new BluetoothLeException("ArgumentException occured in StartNotify() ", exception);
            }
            catch (InvalidOperationException exception)
            {
                throw new BluetoothLeException("InvalidOperationException occured in StartNotify() ", exception);
            }
            catch (Exception exception)
            {
                throw new BluetoothLeException("Exception occured in StartNotify() ", exception);
            }
            return true;
        }

        /// <summary>
        /// Stops the notifications for the specified characteristic if the notification was enabled before.
        /// </summary>
        /// <param name="characteristic">Characteristic for which the notification has to be stopped.</param>
        public void StopNotify(ICharacteristic characteristic)
        {
            try
            {
                // A null characteristic is ignored. The handler is removed before updates stop, so
                // no callback fires for that characteristic afterwards. Removing the dictionary
                // entry lets a later StartNotify register a new callback for the same Id.
                if (characteristic != null)
                {
                    characteristic.ValueUpdated -= CharacValueUpdated;
                    characteristic.StopUpdatesAsync();
                    _notificationDictionary.Remove(characteristic.Id);
                    _logger.Log(LogTag, "Unsubcsribed for updates : " + characteristic.Id);
                }
            }
            catch (ArgumentNullException exception)
            {
                throw new BluetoothLeException("ArgumentNullException occured in StopNotify() ", exception);
            }
            catch (Exception exception)
            {
                throw new BluetoothLeException("Exception occured in StopNotify() ", exception);
            }
        }

        /// <summary>
        /// Registers the class operations with the Bluetooth LE interface operations.
        /// </summary>
        public void RegisterConnectionState(Action<IDevice, EnumBleConnectionState> callback)
        {
            // Replaces any earlier callback, so only one listener receives connection events at a
            // time.
            _connectionChangeCallback = callback;
            _bluetoothLe.StateChanged += BluetoothLeStateChanged;
            // Connection events are subscribed when Bluetooth is on at the moment of
            // registration, else when it turns on. The state-change event is always subscribed.
            if (GetBleState())
            {
                SubscribeToDeviceConnectionEvents();
            }
        }

        /// <summary>
        /// Subscribes the device connection events; earlier subscriptions are removed first, so
        /// each handler is subscribed once however often this runs.
        /// </summary>
        private void SubscribeToDeviceConnectionEvents()
        {
            _adapter.DeviceConnected -= DeviceConnect;
            _adapter.DeviceDisconnected -= DeviceDisconnect;
            _adapter.DeviceConnectionLost -= DeviceConnectionLoss;
            _adapter.DeviceConnected += DeviceConnect;
            _adapter.DeviceDisconnected += DeviceDisconnect;
            _adapter.DeviceConnectionLost += DeviceConnectionLoss;
        }

        /// <summary>
        /// Un register the connection state Interface while the service is destroyed.
        /// </summary>
        public void UnRegisterConnectionState()
        {
            // The callback is cleared first, so an event raised during unregistering invokes
            // nothing, since every handler uses ?.Invoke.
            _connectionChangeCallback = null;
            _bluetoothLe.StateChanged -= BluetoothLeStateChanged;
            _adapter.DeviceConnected -= DeviceConnect;
            _adapter.DeviceDisconnected -= DeviceDisconnect;
            _adapter.DeviceConnectionLost -= DeviceConnectionLoss;
        }

        public IList<IDevice> GetConnectedDevices()
        {
            return _adapter.ConnectedDevices;
        }

        /// <summary>
        /// Walks the advertisement records in order. A manufacturer record that fails
        /// FilterTaltalinHi rejects the device at once. The device passes as soon as a matching
        /// manufacturer record and a matching 128-bit UUID record have both been seen, in either
        /// order. Example: records [UUID match, manufacturer match] give true at the second record;
        /// a first record with a wrong manufacturer gives false; no manufacturer record at all
        /// gives false.
        /// </summary>
        private bool IsValidHi(IDevice bleDevice)
        {
            lock (_lockObject)
            {
                _resultManufacturerSpecificData = false;
                _resultUuidsIncomplete128Bit = false;

                foreach (AdvertisementRecord record in bleDevice.AdvertisementRecords)
                {
                    // Types are compared by their enum names as strings; equal enum values always
                    // give equal names.
                    if (record.Type.ToString().Equals(AdvertisementRecordType.ManufacturerSpecificData.ToString()))
                    {
                        _resultManufacturerSpecificData = FilterTaltalinHi(record.Data);
                        if (!_resultManufacturerSpecificData)
                        {
                            return false;
                        }
                    }
                    if (record.Type.ToString().Equals(AdvertisementRecordType.UuidsIncomplete128Bit.ToString()))
                    {
                        // A later UUID record that does not match sets the flag back to false, so
                        // only the most recent UUID record counts.
                        _resultUuidsIncomplete128Bit = FilterNonCrossHi(record.Data);
                    }
                    //Found the exact device BTE hearing instrument
                    if (_resultManufacturerSpecificData && _resultUuidsIncomplete128Bit)
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// Renders each byte as two lowercase hex digits in record order and compares the result
        /// with the UUID text stripped of hyphens and lowercased. The record must therefore hold
        /// exactly 16 bytes in the same order as the text. Example: bytes 0xAB, 0x0C render as
        /// "ab0c".
        /// </summary>
        private bool FilterNonCrossHi(byte[] uuidsIncomplete128BitRecord)
        {
            StringBuilder sb = new StringBuilder(uuidsIncomplete128BitRecord.Length * 2);
            foreach (byte t in uuidsIncomplete128BitRecord)
            {
                sb.AppendFormat("{0:x2}", t);
            }

            string formattedData = sb.ToString();
            return "7D74F4BD-C74A-4431-862C-CCE884371592".Replace("-", "").ToLower().Equals(formattedData);
        }

        /// <summary>
        /// Converts the identifier text into bytes and swaps the first two, which matches the
        /// low-byte-first order of the company identifier in BLE manufacturer data. It then
        /// requires the advertisement data to begin with those bytes; later bytes are not compared.
        /// Example: text "ABCD" gives 0xAB, 0xCD, swapped to 0xCD, 0xAB, so data starting CD AB
        /// matches.
        /// </summary>
        private bool FilterTaltalinHi(byte[] advertismentData)
        {
            try
            {
                // Keeping only even offsets 0, 2, and so on picks the start of each two-digit
                // pair, and each pair is parsed as base-16.
                var fileteredData = Enumerable.Range(0, TaltalinCompanyIdentifier.Length).Where(x => x%2 == 0).Select(x => Convert.ToByte(TaltalinCompanyIdentifier.Substring(x, 2), 16)).ToArray();
                var temp = fileteredData[0];
                fileteredData[0] = fileteredData[1];
                fileteredData[1] = temp;
                for (int i = 0; i < fileteredData.Length; i++)
                {
                    if (advertismentData[i] != fileteredData[i])
                    {
                        return false;
                    }
                }
                return true;
            }
            catch (ArgumentNullException exception)
            {
                throw new BluetoothLeException("ArgumentNullException occured in FilterTaltalinHi() ", exception);
            }
            catch (ArgumentOutOfRangeException exception)
            {
                throw new BluetoothLeException("ArgumentOutOfRangeException occured in FilterTaltalinHi() ", exception);
            }
            catch (FormatException exception)
            {
                throw new BluetoothLeException("FormatException occured in FilterTaltalinHi() ", exception);
            }
            catch (OverflowException exception)
            {
                throw new BluetoothLeException("OverflowException occured in FilterTaltalinHi() ", exception);
            }
        }

        /// <summary>
        /// Turning on resubscribes the connection events, covering registration that happened while
        /// Bluetooth was off; states other than On and Off are only logged.
        /// </summary>
        private void BluetoothLeStateChanged(object sender, BluetoothStateChangedArgs args)
        {
            _logger.Log(LogTag, "BluetoothLeStateChanged event fired");
            if (BluetoothState.On == args.NewState)
            {
                SubscribeToDeviceConnectionEvents();
                // The device argument is null for Bluetooth on/off notifications, so listeners
                // must not dereference it for these two states.
                _connectionChangeCallback?.Invoke(null, EnumBleConnectionState.BluetoothTurnedOn);
            }
            else if (BluetoothState.Off == args.NewState)
            {
                _connectionChangeCallback?.Invoke(null, EnumBleConnectionState.BluetoothTurnedOff);
            }
        }

        private void DeviceConnect(object sender, DeviceEventArgs args)
        {
            _logger.File(LogTag, "DeviceConnected event fired");

            _connectionChangeCallback?.Invoke(args.Device, EnumBleConnectionState.RfModeConnected);
        }

        private void DeviceDisconnect(object sender, DeviceEventArgs args)
        {
            _logger.File(LogTag, "DeviceDisconnected event fired");
            _connectionChangeCallback?.Invoke(args.Device, EnumBleConnectionState.RfModeDisconnected);
        }

        /// <summary>
        /// A lost connection reports the same RfModeDisconnected as a normal disconnect, so the
        /// listener cannot tell the two apart.
        /// </summary>
        private void DeviceConnectionLoss(object sender, DeviceErrorEventArgs args)
        {
            _logger.Log(LogTag, "DeviceConnectionLost event fired");
            _connectionChangeCallback?.Invoke(args.Device, EnumBleConnectionState.RfModeDisconnected);
        }

        /// <summary>
        /// Receives updates for every characteristic subscribed through StartNotify and passes the
        /// characteristic Id, the owning device's Id and the current value to the callback found by
        /// Id. Only the three caught exception types are logged and swallowed; other exceptions
        /// propagate to the event source.
        /// </summary>
        private void CharacValueUpdated(object sender, CharacteristicUpdatedEventArgs args)
        {
            try
            {
                _logger.Log(LogTag, "Characteristic value updated");
                ICharacteristic characteristic = args.Characteristic;
                string characteristicId = args.Characteristic.Id.ToString();

                Action<string, string, byte[]> nofiyCallback;
                // On a miss, TryGetValue leaves nofiyCallback null, so the ?.Invoke below skips
                // updates for characteristics without a registered callback.
                _notificationDictionary.TryGetValue(Guid.Parse(characteristicId), out nofiyCallback);

                nofiyCallback?.Invoke(characteristic.Id.ToString(), args.Characteristic.Service.Device.Id.ToString(), characteristic.Value);
            }
            catch (ArgumentNullException exception)
            {
                _logger.File(LogTag, "ArgumentNullException occured in CharacValueUpdated() " + exception);
            }
            catch (FormatException exception)
            {
                _logger.File(LogTag, "FormatException occured in CharacValueUpdated() " + exception);
            }
            catch (OverflowException exception)
            {
                _logger.File(LogTag, "OverflowException occured in CharacValueUpdated() " + exception);
            }

        }
    }
}
