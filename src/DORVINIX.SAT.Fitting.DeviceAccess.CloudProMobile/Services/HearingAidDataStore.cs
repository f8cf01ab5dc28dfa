/*
 * Finds the hearing aids that the operating system reports as connected or paired for one BLE
 * service. It connects and initializes each one with retries and keeps the ready aids in
 * ListOfConnectedDevices, where they are used for lookup by side, session end, shutdown and
 * signal-strength reads. InitWithOperatingSystemDevices is the entry point: it checks Bluetooth,
 * stores the options, tears down any earlier session through CleanupAndShutdown and re-subscribes
 * the adapter event handlers. It then passes each found device to ConnectAndInitWithRetry, which
 * calls ConnectIfNeededWithTimeout before initializing. Failures are not thrown to the caller;
 * they come back as false and leave a reason in CloudProHiConnectionError.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Plugin.BLE.Abstractions.Contracts;
using DORVINIX.SAT.Fitting.DeviceAccess.CloudProMobile.Contracts;
using DORVINIX.SAT.Fitting.DeviceAccess.CloudProMobile.Models;
using DORVINIX.SAT.Fitting.DeviceAccess.CloudProMobile.Options;
using DORVINIX.SAT.FittingApps.FitAppBaseContracts;
using MvvmCross.Platform;

namespace DORVINIX.SAT.Fitting.DeviceAccess.CloudProMobile.Services
{

    public class HearingAidDataStore : IHearingAidDataStore
    {
        private readonly IBluetoothLE _bluetoothLe;
        private readonly IAdapter _adapter;
        private readonly ILogger _logger;
        private CloudProgrammerOptions _options;
        /// <summary>
        /// Holds the reason for the last failure. It starts as Init, is reset to Init each time an
        /// init gets past the Bluetooth check, and is overwritten by whichever step fails last, so
        /// a caller reads it after a false result.
        /// </summary>
        public CloudProErrorCode CloudProHiConnectionError { get; private set; } = CloudProErrorCode.Init;

        /// <summary>
        /// Holds the aids that finished Init in the current session; CleanupAndShutdown empties it,
        /// and the public setter lets callers replace the list.
        /// </summary>
        public List<IHearingAid> ListOfConnectedDevices { get; set; }

        public HearingAidDataStore(ILogger logger, IBluetoothLE bluetoothLe)
        {
            _logger = logger;
            _bluetoothLe = bluetoothLe;
            _adapter = _bluetoothLe.Adapter;
            ListOfConnectedDevices = new List<IHearingAid>();
        }

        public IHearingAid GetSpecificSide(Side side)
        {
            // Returns the first aid whose Side matches, or null when none does, e.g. when only the
            // left aid connected and Side.Right is asked for.
            return ListOfConnectedDevices.FirstOrDefault(v => v.Side == side);
        }

        public async Task<bool> InitWithOperatingSystemDevices(CloudProgrammerOptions options)
        {
            // When Bluetooth is unavailable or off, the method returns before storing the options
            // or cleaning up, so any aids from an earlier session stay in the list and the
            // handlers stay subscribed.
            if (!_bluetoothLe.IsAvailable || !_bluetoothLe.IsOn)
            {
                CloudProHiConnectionError = CloudProErrorCode.BluetoothNotActive;
                return false;
            }

            _options = options;
            CloudProHiConnectionError = CloudProErrorCode.Init;
            // Cleanup runs before subscribing: it clears the list and removes the three handlers,
            // so a repeated init neither keeps stale aids nor attaches each handler twice; in C#,
            // removing a handler that is not attached does nothing.
            await CleanupAndShutdown();
            SubscribeToBleAdapterEvents();
            try
            {
                // Only devices the OS already knows as connected or paired and that expose the
                // programming service GUID are returned; no scan is done here.
                var devices = _adapter.GetSystemConnectedOrPairedDevices(new[] { TaltalinProgrammingService.TaltalinProgrammingServiceGuid });

                if (!CheckHearingAidsCompatibility(devices)) return false;

                _logger.LogLocalAndAnalytics(new LogMessage($"Found {devices.Count} compatible device(s) paired with OS"),
                    methodName: nameof(InitWithOperatingSystemDevices));

                foreach (var device in devices)
                {
                    // Devices are handled one after another; a device that fails all attempts does
                    // not stop the loop, and its false result is not read here but shows up only
                    // in the count check below.
                    await ConnectAndInitWithRetry(device);
                }

                // Success means every found device ended up in the list and at least one did.
                // Example: two devices are found and one initializes, so the counts 2 and 1 differ
                // and false is returned while the one ready aid stays in the list.
                var result = devices.Count == ListOfConnectedDevices.Count && ListOfConnectedDevices.Count > 0;
                _logger.LogLocalAndAnalytics(result ?
                        new LogMessage("Successfully connected to all hearing aids")
                        : new LogMessage("No hearing aids found or error while connection", LogMessageType.Error),
                    methodName: nameof(InitWithOperatingSystemDevices));
                return result;
            }
            catch (Exception exc)
            {
                // Any exception from the lookup or the connect loop is reported as
                // HearingAidConnect, replacing a more specific code set earlier.
                CloudProHiConnectionError = CloudProErrorCode.HearingAidConnect;
                _logger.LogLocalAndAnalytics(new LogMessage(exc.Message, LogMessageType.Error),
                    properties: new Dictionary<string, string> { { "Handled Exception type", exc.GetType().ToString() } }, methodName: nameof(InitWithOperatingSystemDevices));
                return false;
            }
        }

        private bool CheckHearingAidsCompatibility(System.Collections.ICollection devices)
        {
            // One or two devices pass; zero or more than two go on to work out which error code to
            // set.
            if (devices.Count > 0 && devices.Count <= 2) return true;
            
            // A second lookup uses another service GUID; any device found there sets
            // IncompatibleDeviceFW5, whatever the first count was.
            var oldFW5Devices =
                _adapter.GetSystemConnectedOrPairedDevices(new[] { Guid.Parse("8b82105d-0f0c-40bb-b422-3770fa72a864") });
            if (oldFW5Devices.Any())
            {
                _logger.LogLocalAndAnalytics(new LogMessage($"InitWithOperatingSystemDevices: {oldFW5Devices.Count} old FW5 devices found.", LogMessageType.Error),
                    methodName: nameof(CheckHearingAidsCompatibility));
                CloudProHiConnectionError = CloudProErrorCode.IncompatibleDeviceFW5;
            }
            else
            {
                _logger.LogLocalAndAnalytics(new LogMessage($"InitWithOperatingSystemDevices: {devices.Count} devices found.", "Should be one or two devices", LogMessageType.Error),
                    methodName: nameof(CheckHearingAidsCompatibility));
                // Example: 0 devices and none on the second GUID gives DeviceNotThere; 3 devices
                // and none on the second GUID gives NotThereIncompatible.
                CloudProHiConnectionError = devices.Count == 0 ? CloudProErrorCode.DeviceNotThere : CloudProErrorCode.NotThereIncompatible;
            }
            return false;
        }

        private async Task<bool> ConnectAndInitWithRetry(IDevice device)
        {
            // The option is the total number of attempts, not the number of extra retries. With 3
            // the loop runs attempts 1, 2 and 3 and stops early on the first success; with 0 or
            // less no attempt is made and the device is reported as failed.
            var numberOfInitsTotal = _options.HearingAidConnectAndInitRetryCount;
            var initCounter = 1;
            var successful = false;            

            var stopwatch = new System.Diagnostics.Stopwatch();
            // The stopwatch is started once for all attempts, so on a later attempt the logged
            // connect time includes the time spent on earlier failed attempts, and the init time
            // is the remainder.
            stopwatch.Restart();
            TimeSpan timeToConnect = new TimeSpan();
            while (!successful && initCounter <= numberOfInitsTotal)
            {
                // Substring(24, 12) takes the last 12 hex digits of the device Id in the default
                // 36-character GUID format, used as a short tag in each log line.
                _logger.LogLocalAndAnalytics(new LogMessage($"Start Connect & Init. ({initCounter}/{numberOfInitsTotal}) [{device.Id.ToString().Substring(24, 12)}]"), methodName: nameof(ConnectAndInitWithRetry));

                IHearingAid newHearingAidInstance = null;
                
                if (await ConnectIfNeededWithTimeout(device))
                {
                    timeToConnect = stopwatch.Elapsed;
                    // A fresh IHearingAid is resolved from the MvvmCross container on every
                    // attempt whose connect succeeds; an instance whose Init fails is dropped.
                    newHearingAidInstance = Mvx.Resolve<IHearingAid>();
                    if (await newHearingAidInstance.Init(device, _options))
                    {
                        _logger.Log(new LogMessage(timeToConnect, MessageCode.HiConnectedStatistics));
                        _logger.Log(new LogMessage(stopwatch.Elapsed - timeToConnect, MessageCode.HiInitializedStatistics));
                        // == on interface references compares identity, so this only skips adding
                        // the very same instance twice.
                        if (!ListOfConnectedDevices.Any(v => v == newHearingAidInstance))
                        {
                            ListOfConnectedDevices.Add(newHearingAidInstance);
                        }
                        successful = true;
                    }
                }

                _logger.LogLocalAndAnalytics(new LogMessage($"End Connect & Init. ({initCounter}/{numberOfInitsTotal}) [{device.Id.ToString().Substring(24, 12)}]"), methodName: nameof(ConnectAndInitWithRetry));

                initCounter++;
            }

            stopwatch.Stop();

            if (successful) return true;

            // Sets the shared error code even though other devices in the same init may have
            // succeeded.
            CloudProHiConnectionError = CloudProErrorCode.HearingAidConnect;
            _logger.LogLocalAndAnalytics(new LogMessage($"InitWithOperatingSystemDevices: Could not init device {device.Name}", LogMessageType.Error), methodName: nameof(ConnectAndInitWithRetry));
            return false;
        }

        /// <returns>True, if the reestablishing was positive.</returns>
        public async Task<bool> ReestablishConnection()
        {
            _logger.Log(new LogMessage("ReestablishConnection called"));

            // Reruns the full init with the options kept from the last
            // InitWithOperatingSystemDevices call, so the aids connected now are first shut down,
            // disconnected and removed before the OS devices are connected again.
            var result = await InitWithOperatingSystemDevices(_options);
            if (result)
            {
                _logger.LogLocalAndAnalytics(new LogMessage("ReestablishConnection successfull"), methodName: nameof(ReestablishConnection));
            }
            else
            {
                _logger.LogLocalAndAnalytics(new LogMessage("ReestablishConnection error", LogMessageType.Error), methodName: nameof(ReestablishConnection));
            }
            return result;
        }

        private async Task<bool> ConnectIfNeededWithTimeout(IDevice device)
        {
            // An already connected device is accepted without a new connect call or timeout.
            if (device.State == Plugin.BLE.Abstractions.DeviceState.Connected)
            {
                return true;
            }
            try
            {
                // The token source cancels after BluetoothConnectionTimeout; disposing it at the
                // end of the using block frees its timer.
                using (var cancellationTokenSource = new System.Threading.CancellationTokenSource(_options.BluetoothConnectionTimeout))
                {
                    _logger.LogLocalAndAnalytics(new LogMessage($"Connecting ... [{device.Id.ToString().Substring(24, 12)}]"), methodName: nameof(ConnectIfNeededWithTimeout));
                    await _adapter.ConnectToDeviceAsync(device, cancellationToken: cancellationTokenSource.Token);
                    _logger.Log(new LogMessage($"Device is {device.State}. [{device.Id.ToString().Substring(24, 12)}]"));
                }
            }
            catch (Exception exc)
            {
                // Connect errors, including cancellation on timeout, are only logged; the state
                // check below decides the outcome.
                _logger.LogLocalAndAnalytics(new LogMessage($"Error while connecting to HI [{device.Id.ToString().Substring(24, 12)}]: ", LogMessageType.Error),
                    new Dictionary<string, string> { { "Handled Exception type", exc.GetType().ToString() }, { "Exception message", exc.Message } },
                    nameof(ConnectIfNeededWithTimeout));
            }

            // The result is the device state after the attempt, so a device that reached Connected
            // despite an exception still counts as connected.
            return device.State == Plugin.BLE.Abstractions.DeviceState.Connected;
        }

        private void SubscribeToBleAdapterEvents()
        {
            _adapter.DeviceConnected += OnDeviceConnected;
            _adapter.DeviceDisconnected += OnDeviceDisconnected;
            _adapter.DeviceConnectionLost += OnDeviceConnectionLost;
        }

        private void UnsubscribeFromBleAdapterEvents()
        {
            _adapter.DeviceConnected -= OnDeviceConnected;
            _adapter.DeviceDisconnected -= OnDeviceDisconnected;
            _adapter.DeviceConnectionLost -= OnDeviceConnectionLost;
        }

        /// <summary>
        /// The three adapter handlers only log; they change neither the list nor the error code, so
        /// a lost aid stays in ListOfConnectedDevices until the next cleanup.
        /// </summary>
        private void OnDeviceConnectionLost(object sender, Plugin.BLE.Abstractions.EventArgs.DeviceErrorEventArgs e)
        {
            _logger.LogLocalAndAnalytics(new LogMessage($"OnDeviceConnectionLost. [{e.Device.Id.ToString().Substring(24, 12)}]"), methodName: nameof(OnDeviceConnectionLost));
        }
        private void OnDeviceDisconnected(object sender, Plugin.BLE.Abstractions.EventArgs.DeviceEventArgs e)
        {
            _logger.LogLocalAndAnalytics(new LogMessage($"OnDeviceDisconnected. [{e.Device.Id.ToString().Substring(24, 12)}]"), methodName: nameof(OnDeviceDisconnected));
        }
        private void OnDeviceConnected(object sender, Plugin.BLE.Abstractions.EventArgs.DeviceEventArgs e)
        {
            _logger.LogLocalAndAnalytics(new LogMessage($"OnDeviceConnected. [{e.Device.Id.ToString().Substring(24, 12)}]"), methodName: nameof(OnDeviceConnected));
        }

        public async Task EndFittingSession()
        {
            _logger.Log(new LogMessage("EndFittingSession called."));

            var allStopped = true;
            // An exception for one aid is logged and the loop goes on with the next aid.
            foreach (var hearingAid in ListOfConnectedDevices)
            {
                try
                {
                    await hearingAid.ProgrammingService.StopProgrammingMode();
                }
                catch (Exception exc)
                {
                    _logger.LogLocalAndAnalytics(new LogMessage("Exception when calling stop programming mode", exc.Message, LogMessageType.Error),
                        properties: new Dictionary<string, string> { { "Handled Exception type", exc.GetType().ToString() } }, methodName: nameof(EndFittingSession));
                    allStopped = false;
                }
            }
            // The success line is logged only when every aid stopped; aids are neither
            // disconnected nor removed from the list here.
            if (!allStopped) return;

            _logger.Log(new LogMessage("EndFittingSession successful."));
        }

        public async Task<bool> CleanupAndShutdown()
        {
            _logger.LogLocalAndAnalytics(new LogMessage("Terminate DataStore."), methodName: nameof(CleanupAndShutdown));

            // Each aid is shut down and then disconnected, each step in its own try, so one
            // failing aid does not stop the others.
            foreach (var hearingAid in ListOfConnectedDevices)
            {
                // Aids without a ProgrammingService skip the shutdown call but are still
                // disconnected.
                if (hearingAid.ProgrammingService != null)
                {
                    // An exception from ShutdownAndCleanup is logged, so the disconnect, the list
                    // clear and the unsubscribe still run.
                    try
                    {
                        await hearingAid.ProgrammingService.ShutdownAndCleanup();
                    }
                    catch (Exception exc)
                    {
                        _logger.LogLocalAndAnalytics(new LogMessage($"ProgrammingService.ShutdownAndCleanup failed: {exc}"),
                            properties: new Dictionary<string, string> { { "Handled Exception type", exc.GetType().ToString() } }, methodName: nameof(CleanupAndShutdown));
                    }
                }

                try
                {
                    await _adapter.DisconnectDeviceAsync(hearingAid.BleDevice);
                }
                catch (Exception exc)
                {
                    _logger.LogLocalAndAnalytics(new LogMessage($"adapter.DisconnectDeviceAsync failed: {exc}"),
                        properties: new Dictionary<string, string> { { "Handled Exception type", exc.GetType().ToString() } }, methodName: nameof(CleanupAndShutdown));
                }
            }

            // Computed before the list is cleared; an empty list gives true, so calling cleanup
            // with no aids reports success.
            var allDisconnected = ListOfConnectedDevices.TrueForAll(v => v.BleDevice.State != Plugin.BLE.Abstractions.DeviceState.Connected);

            ListOfConnectedDevices.Clear();
            
            // Handlers are removed even when some aid failed to disconnect.
            UnsubscribeFromBleAdapterEvents();
            return allDisconnected;
        }

        public async Task<int> GetRssiOfConnectedDevice(Side side)
        {
            try
            {
                var hearingAid = GetSpecificSide(side);
                // A reading is taken only when an aid of that side is in the list and its device
                // is connected.
                if (hearingAid != null && hearingAid.BleDevice.State == Plugin.BLE.Abstractions.DeviceState.Connected)
                {
                    return await hearingAid.TaltalinBleService.GetRssiOfDevice(hearingAid.BleDevice);
                }
                // -1000 is returned both when no connected aid of that side exists and when the
                // read throws, so callers cannot tell these cases apart by value.
                return -1000;
            }
            catch (Exception exc)
            {
                _logger.Log(new LogMessage(exc.Message, LogMessageType.Error));
                return -1000;
            }
        }
    }
}
