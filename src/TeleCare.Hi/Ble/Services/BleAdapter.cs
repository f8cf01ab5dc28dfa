/*
 * Wraps the shared Plugin.BLE adapter for hearing instruments: it reports Bluetooth state, lists
 * devices the system knows, connects, finds services and characteristics, and reads, writes and
 * subscribes to them. The adapter and Bluetooth objects are static, so every instance shares them
 * and their event subscriptions. Connection changes reach a single callback set by
 * RegisterConnectionState, which hooks adapter events at once or when Bluetooth turns on.
 * Characteristic notifications all pass through one handler, which looks up the callback that
 * StartNotify stored for each characteristic id and StopNotify removes. Most library exceptions
 * are rewrapped in a plain Exception that keeps the original as inner exception.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Plugin.BLE;
using Plugin.BLE.Abstractions;
using Plugin.BLE.Abstractions.Contracts;
using Plugin.BLE.Abstractions.EventArgs;
using Plugin.BLE.Abstractions.Exceptions;
using TeleCare.Hi.Types;
using Plugin.BLE.Abstractions.Extensions;
using TeleCare.Hi.Services;
using Telravio.Core.Logging;
using ArgumentException = System.ArgumentException;

namespace TeleCare.Hi.Ble.Services
{
    public class BleAdapter : IBleAdapter
    {
        /// <summary>
        /// Static, so all BleAdapter instances share this adapter and every handler attached to its
        /// events; the scan timeout set in GetDevicesAndroid also stays on it.
        /// </summary>
        private static readonly IAdapter _adapter = CrossBluetoothLE.Current.Adapter;
        private static readonly IBluetoothLE _bluetoothLe = CrossBluetoothLE.Current;
        /// <summary>
        /// Scan timeout in milliseconds, handed to the adapter before a scan in GetDevicesAndroid.
        /// </summary>
        private const int HiScanDuration = 5000;
        private const string LogTag = "BleAdapter";
        /// <summary>
        /// Hex text with two digits per byte; FilterTaltalinHi turns it into the bytes expected at
        /// the start of manufacturer data.
        /// </summary>
        private const string TaltalinCompanyIdentifier = "0295";
        /// <summary>
        /// The single receiver of connection and Bluetooth state changes; while it is null, the
        /// handlers' ?. calls do nothing.
        /// </summary>
        private Action<IDevice, EnumBleConnectionState> _connectionChangeCallback;
        /// <summary>
        /// Maps a characteristic id to the callback for its notifications; StartNotify adds
        /// entries, StopNotify removes them and CharacValueUpdated reads them.
        /// </summary>
        private readonly Dictionary<Guid, Action<string, string, byte[]>>
            _notificationDictionary = new Dictionary<Guid, Action<string, string, byte[]>>();

        /// <summary>
        /// Get ble state
        /// </summary>
        /// <returns> returns true if Ble is ON else false</returns>
        public bool GetBleState()
        {
            var bleEnabled = true;

            // Any state other than On, including turning on, unknown or unauthorized, counts as
            // disabled.
            if (_bluetoothLe.State != BluetoothState.On)
            {
                bleEnabled = false;
            }
            return bleEnabled;
        }

        /// <summary>
        /// Checks if device is connected to Central/Smartphne/Tablet
        /// </summary>
        /// <param name="device"></param>
        /// <returns></returns>
        public bool IsDeviceConnected(IDevice device)
        {
            return device.State == DeviceState.Connected;
        }

        /// <summary>
        /// Get the connected or paired hearing instruments
        /// </summary>
        /// <param name="guids"></param>
        /// <returns></returns>
        public async Task<IList<IDevice>> GetDevices(Guid[] guids = null)
        {
            IList<IDevice> devices = new List<IDevice>();
            // Always takes the iOS path whatever the platform; guids is passed on, but
            // GetDevicesIos queries its own fixed service id instead.
            devices = await GetDevicesIos(guids);
            return devices;
        }

        /// <summary>
        /// Get connected or paired devices in Android
        /// </summary>
        public List<IDevice> GetPairedDevicesAndroid()
        {
            // Called with no service filter, so every device the system reports as connected or
            // paired is returned.
            return _adapter.GetSystemConnectedOrPairedDevices();
        }
        
        /// <summary>
        /// Connect to hearing instrument
        /// </summary>
        /// <param name="device"></param>
        /// <returns></returns>
        public async Task<bool> Connect(IDevice device) {
            try {
                await _adapter.ConnectToDeviceAsync(device);
                // Success is judged from the device state after the await, not from the call
                // itself; a DeviceConnectionException is rewrapped, and other exceptions pass
                // through unchanged.
                return device.State == DeviceState.Connected;
            } catch (DeviceConnectionException ex) {
                throw new Exception("DeviceConnectionException occured in Connect() ", ex);
            }
        }

        /// <summary>
        /// Disconnect from hearing instrument
        /// </summary>
        /// <param name="device"></param>
        /// <returns></returns>
        public async void Disconnect(IDevice device)
        {
            // Because the method is async void, callers cannot await completion or observe errors,
            // so failures are only logged.
            try {
                await _adapter.DisconnectDeviceAsync(device);
            } catch (Exception ex) {
                Log.Message("Exception occured in Disconnect() " + ex);
            }
        }

        /// <summary>
        /// Get service 
        /// </summary>
        /// <param name="connectedDevice"></param>
        /// <param name="serviceUuid"></param>
        /// <returns></returns>
        public async Task<IService> GetService(IDevice connectedDevice, string serviceUuid)
        {
            // Returns null without querying when the device is not connected; an unparsable
            // serviceUuid throws FormatException from Guid.Parse, which is not caught here.
            if (connectedDevice.State != DeviceState.Connected) return null;
            var service = await connectedDevice.GetServiceAsync(Guid.Parse(serviceUuid));
            return service;
        }

        /// <summary>
        /// Get characteristic
        /// </summary>
        /// <param name="service"></param>
        /// <param name="characteristicUuid"></param>
        /// <returns></returns>
        public async Task<ICharacteristic> GetCharacteristic(IService service, string characteristicUuid)
        {
            // A null service, such as the one GetService returns for a disconnected device, yields
            // null, so the two calls can be chained.
            if (service == null) return null;
            var characteristic = await service.GetCharacteristicAsync(Guid.Parse(characteristicUuid));
            return characteristic;
        }

        /// <summary>
        /// Read value from channel
        /// </summary>
        /// <param name="characteristic"></param>
        /// <returns></returns>
        public async Task<byte[]> Read(ICharacteristic characteristic)
        {
            var data = new byte[] { };
            try {
                // A null characteristic returns the empty array rather than null; the braces below
                // form a plain block, not a conditional.
                if (characteristic == null) return data;
                {
                    Log.Message("read characteristic : " + characteristic.Id);
                    data = await characteristic.ReadAsync();
                    Log.Message("Read data: " + characteristic.StringValue);
                }
            }
            catch (InvalidOperationException ex) {
                throw new Exception("InvalidOperationException occured in Read() ", ex);
            } catch (CharacteristicReadException ex) {
                throw new Exception("CharacteristicReadException occured in Read() ", ex);
            }
            return data;
        }

        /// <summary>
        /// Write value to channel
        /// </summary>
        /// <param name="characteristic"></param>
        /// <param name="dataBytes"></param>
        /// <returns></returns>
        public async Task<bool> Write(ICharacteristic characteristic, byte[] dataBytes)
        {
            bool result;
            try {
                // The && short-circuits, so a null characteristic gives false without any write,
                // and the failure message is still logged.
                result = characteristic != null && await characteristic.WriteAsync(dataBytes);
                Log.Message(result ? "Data written successfully" : "Write data to characteristic failed");
            } catch (InvalidOperationException ex) {
                throw new Exception("InvalidOperationException occured in Write() ", ex);
            } catch (ArgumentNullException ex) {
                throw new Exception("ArgumentNullException occured in Write() ", ex);
            }
            return result;
        }

        /// <summary>
        /// Start updates from characteristic
        /// </summary>
        /// <param name="characteristic"></param>
        /// <param name="callback"></param>
        /// <returns></returns>
        public async Task<bool> StartNotify(ICharacteristic characteristic, Action<string, string, byte[]> callback)
        {
            try {
                // Any earlier subscription is removed first, so each characteristic keeps a single
                // ValueUpdated subscription however often StartNotify is called.
                characteristic.ValueUpdated -= CharacValueUpdated;
                // The event is hooked before updates start, but the callback is stored only after
                // the await, so a value arriving in between finds no entry and is not passed on.
                characteristic.ValueUpdated += CharacValueUpdated;
                await characteristic.StartUpdatesAsync();
                // An existing entry is kept, so a later call with a different callback for the
                // same characteristic still uses the first one; a null callback is never stored.
                if (!_notificationDictionary.ContainsKey(characteristic.Id) && callback != null)
                    _notificationDictionary.Add(characteristic.Id, callback);
                Log.Message("Subcsribed for updates");
            } catch (ArgumentNullException ex) {
                throw new Exception("ArgumentNullException occured in StartNotify() ", ex);
            } catch (ArgumentException ex) {
                throw new Exception("ArgumentException occured in StartNotify() ", ex);
            } catch (InvalidOperationException ex) {
                throw new Exception("InvalidOperationException occured in StartNotify() ", ex);
            } catch (Exception ex) {
                throw new Exception("Exception occured in StartNotify() ", ex);
            }
            // Returns true on every path that does not throw.
            return true;
        }

        /// <summary>
        /// Stop updates from characteristic
        /// </summary>
        /// <param name="characteristic"></param>
        public void StopNotify(ICharacteristic characteristic)
        {
            try {
                if (characteristic != null) {
                    // StopUpdatesAsync is not awaited, so the entry is removed without waiting for
                    // updates to stop; the ValueUpdated subscription remains, but
                    // CharacValueUpdated then finds no callback.
                    characteristic.StopUpdatesAsync();
                    _notificationDictionary.Remove(characteristic.Id);
                    Log.Message("Unsubcsribed for updates : " + characteristic.Id);
                }
            } catch (ArgumentNullException ex) {
                throw new Exception("ArgumentNullException occured in StopNotify() ", ex);
            } catch (Exception ex) {
                throw new Exception("Exception occured in StopNotify() ", ex);
            }
        }

        /// <summary>
        /// Register callback for bluetooth and hearing instrument state change
        /// </summary>
        /// <param name="callback"></param>
        public void RegisterConnectionState(Action<IDevice, EnumBleConnectionState> callback) {
            // Replaces any earlier callback.
            _connectionChangeCallback = callback;
            // Added without removing first, so each call adds another StateChanged subscription
            // and the handler runs once for each.
            _bluetoothLe.StateChanged += BluetoothLeStateChanged;
            // Device events are hooked here when Bluetooth is on at registration time. If it is
            // off, they are hooked when Bluetooth turns on.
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
        /// Unregister callback
        /// </summary>
        public void UnRegisterConnectionState()
        {
            // Clearing the callback first means any event still delivered finds nothing to call;
            // each -= removes only one subscription of its handler.
            _connectionChangeCallback = null;
            _bluetoothLe.StateChanged -= BluetoothLeStateChanged;
            _adapter.DeviceConnected -= DeviceConnect;
            _adapter.DeviceDisconnected -= DeviceDisconnect;
            _adapter.DeviceConnectionLost -= DeviceConnectionLoss;
        }

        /// <summary>
        /// Returns the list of connected devices
        /// </summary>
        /// <returns></returns>
        public IList<IDevice> GetConnectedDevices() {
            return _adapter.ConnectedDevices;
        }

        /// <summary>
        /// Ignores guids and queries by one fixed service id; it contains no await, so it completes
        /// synchronously.
        /// </summary>
        private async Task<IList<IDevice>> GetDevicesIos(Guid[] guids)
        {
            IList<IDevice> devices = new List<IDevice>();
            try {
                var taltalinGuid = Guid.Parse("8B821572-0F0C-40BB-B422-3770FA72A864");
                devices = _adapter.GetSystemConnectedOrPairedDevices(new[] { taltalinGuid });
            } catch (ArgumentNullException ex) {
                throw new Exception("ArgumentNullException occured in GetDevicesIos() ", ex);
            } catch (FormatException ex) {
                throw new Exception("FormatException occured in GetDevicesIos() ", ex);
            }
            return devices;
        }

        /// <summary>
        /// Start scanning in Android
        /// </summary>
        /// <param name="guids"></param>
        /// <returns></returns>
        private async Task<IList<IDevice>> GetDevicesAndroid(Guid[] guids)
        {
            // Scans for ScanTimeout milliseconds and collects devices whose manufacturer data
            // begins with the identifier bytes.
            IList<IDevice> devices = new List<IDevice>();
            try {
                // Set on the shared adapter, so later scans elsewhere also run for 5000 ms unless
                // they change it.
                _adapter.ScanTimeout = HiScanDuration;
                // These lambdas are added on every call and removed once the scan has finished, so
                // repeated scans do not pile up handlers on the shared adapter.
                EventHandler scanTimeoutHandler = (sender, e) => { _adapter.StopScanningForDevicesAsync(); };

                // A device is added once for each matching record in each discovery event, so the
                // list can hold the same device more than once.
                EventHandler<DeviceEventArgs> deviceDiscoveredHandler = (s, args) => {
                    foreach (var advertismentRecord in args.Device.AdvertisementRecords) {
                        // Compares the enum name of the record type as text.
                        if (advertismentRecord.Type.ToString().Equals("ManufacturerSpecificData") &&
                            FilterTaltalinHi(advertismentRecord.Data)) { 
                            devices.Add(args.Device);
                        }
                    }
                    Log.Message("Discovered: " + args.Device.Name);
                };
                _adapter.ScanTimeoutElapsed += scanTimeoutHandler;
                _adapter.DeviceDiscovered += deviceDiscoveredHandler;
                try {
                    // Completes when the scan ends, so the list is finished by the time it is
                    // returned.
                    await _adapter.StartScanningForDevicesAsync();
                } finally {
                    _adapter.ScanTimeoutElapsed -= scanTimeoutHandler;
                    _adapter.DeviceDiscovered -= deviceDiscoveredHandler;
                }
            } catch (NotSupportedException ex) {
                throw new Exception("NotSupportedException occured in GetDevicesAndroid() ", ex);
            }
            return devices;
        }

        private bool FilterTaltalinHi(byte[] advertismentData)
        {
            try
            {
                // Takes even indexes 0 and 2 and parses two hex digits at each: "0295" gives
                // {0x02, 0x95}.
                var arrayByte = Enumerable.Range(0, TaltalinCompanyIdentifier.Length)
                    .Where(x => x % 2 == 0)
                    .Select(x => Convert.ToByte(TaltalinCompanyIdentifier.Substring(x, 2), 16))
                    .ToArray();
                // Swaps the two bytes, giving {0x95, 0x02}; only indexes 0 and 1 are swapped, so
                // the constant must stay four hex digits.
                var temp = arrayByte[0];
                arrayByte[0] = arrayByte[1];
                arrayByte[1] = temp;
                // Compares against the first bytes of the advertisement data and stops at the
                // first mismatch: {0x95, 0x02, ...} passes, while {0x02, 0x95, ...} fails.
                for (var i = 0; i < arrayByte.Length; i++)
                {
                    if (advertismentData[i] == arrayByte[i])
                    {
                        continue;
                    }
                    return false;
                }
                return true;
            }
            catch (ArgumentNullException argumentNullEx)
            {
                throw new Exception("ArgumentNullException occured in FilterTaltalinHi() ", argumentNullEx);
            }
            catch (ArgumentOutOfRangeException argumentOutOfRangeEx)
            {
                throw new Exception("ArgumentOutOfRangeException occured in FilterTaltalinHi() ", argumentOutOfRangeEx);
            }
            catch (FormatException formatEx)
            {
                throw new Exception("FormatException occured in FilterTaltalinHi() ", formatEx);
            }
            catch (OverflowException overflowEx)
            {
                throw new Exception("OverflowException occured in FilterTaltalinHi() ", overflowEx);
            }
        }

        private void BluetoothLeStateChanged(object sender, BluetoothStateChangedArgs args)
        {
            Log.Message("BluetoothLeStateChanged event fired");
            // Device events are re-hooked on every turn-on without piling up, because
            // SubscribeToDeviceConnectionEvents removes old handlers first; the callback gets a
            // null device for these adapter-wide changes.
            if (args.NewState == BluetoothState.On) {
                SubscribeToDeviceConnectionEvents();
                _connectionChangeCallback?.Invoke(null, EnumBleConnectionState.BluetoothTurnedOn);
                return;
            }

            // Transitional states such as turning on or off are ignored, and device events stay
            // hooked while Bluetooth is off.
            if (args.NewState == BluetoothState.Off) _connectionChangeCallback?.Invoke(null, EnumBleConnectionState.BluetoothTurnedOff);
        }

        private void DeviceConnect(object sender, DeviceEventArgs args)
        {
            Log.Message("DeviceConnected event fired");
            _connectionChangeCallback?.Invoke(args.Device, EnumBleConnectionState.RfModeConnected);
        }

        private void DeviceDisconnect(object sender, DeviceEventArgs args)
        {
            Log.Message("DeviceDisconnected event fired");
            _connectionChangeCallback?.Invoke(args.Device, EnumBleConnectionState.RfModeDisconnected);
        }

        private void DeviceConnectionLoss(object sender, DeviceErrorEventArgs args)
        {
            Log.Message("DeviceConnectionLost event fired");
            // A lost connection is reported exactly like a normal disconnect.
            _connectionChangeCallback?.Invoke(args.Device, EnumBleConnectionState.RfModeDisconnected);
        }

        /// <summary>
        /// Callback for when characteristic value is updated
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        private void CharacValueUpdated(object sender, CharacteristicUpdatedEventArgs args) {
            try {
                Log.Message("Characteristic value updated");
                var charac = args.Characteristic;
                // The round trip through upper-case text yields the same Guid, since Guid parsing
                // ignores case.
                var key = args.Characteristic.Id.ToString();
                key = key.ToUpper();
                var guid = new Guid(key);
                _notificationDictionary.TryGetValue(guid, out Action<string, string, byte[]> handler);
                // Passes the characteristic id, the owning device id and the current value; if no
                // callback is stored, nothing happens, and exceptions from the callback other than
                // the three caught types escape to the event raiser.
                if (handler != null) handler.Invoke(charac.Id.ToString(), args.Characteristic.Service.Device.Id.ToString(), charac.Value);
            } catch (ArgumentNullException ex) {
                Log.Message("ArgumentNullException occured in CharacValueUpdated() " + ex);
            } catch (FormatException ex) {
                Log.Message("FormatException occured in CharacValueUpdated() " + ex);
            } catch (OverflowException ex) {
                Log.Message("OverflowException occured in CharacValueUpdated() " + ex);
            }
        }
    }
}
