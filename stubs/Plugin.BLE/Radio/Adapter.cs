// Stand-in for Plugin.BLE's platform Adapter (IAdapter): scans "find" the devices of the device file, connects
// and disconnects change their state and raise the adapter's events as the real radio does.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Plugin.BLE.Abstractions;
using Plugin.BLE.Abstractions.Contracts;
using Plugin.BLE.Abstractions.EventArgs;
using Plugin.BLE.Abstractions.Exceptions;

namespace Plugin.BLE
{
    internal class Adapter : IAdapter
    {
        /// <summary>How long a connection takes to come up, in milliseconds.</summary>
        private const int ConnectDuration = 20;

        private readonly List<Device> _devices;
        private readonly object _scanLock = new object();
        private TaskCompletionSource<bool> _scanStopped;

        public Adapter(List<Device> devices)
        {
            _devices = devices;
            foreach (var device in _devices)
            {
                device.Adapter = this;
            }
        }

        /// <summary>
        /// The default here is 1000 ms, where Plugin.BLE's adapter defaults to 10000 ms.
        /// </summary>
        public int ScanTimeout { get; set; } = 1000;

        public IList<IDevice> ConnectedDevices
        {
            get { return _devices.Where(d => d.State == DeviceState.Connected).Cast<IDevice>().ToList(); }
        }

        public event EventHandler ScanTimeoutElapsed;
        public event EventHandler<DeviceEventArgs> DeviceDiscovered;
        public event EventHandler<DeviceEventArgs> DeviceConnected;
        public event EventHandler<DeviceEventArgs> DeviceDisconnected;
        public event EventHandler<DeviceErrorEventArgs> DeviceConnectionLost;

        internal Device Find(Guid deviceId)
        {
            return _devices.FirstOrDefault(d => d.Id == deviceId);
        }

        public async Task StartScanningForDevicesAsync(Guid[] serviceUuids = null, Func<IDevice, bool> deviceFilter = null, bool allowDuplicatesKey = false, CancellationToken cancellationToken = default)
        {
            var stopped = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
            lock (_scanLock)
            {
                _scanStopped?.TrySetResult(true);
                _scanStopped = stopped;
            }

            // Every device of the file is in range and advertising, so each one is heard once per scan.
            foreach (var device in _devices)
            {
                if (stopped.Task.IsCompleted || cancellationToken.IsCancellationRequested)
                {
                    break;
                }
                if (serviceUuids != null && serviceUuids.Length > 0 && !serviceUuids.Any(device.AdvertisedServices.Contains))
                {
                    continue;
                }
                if (deviceFilter != null && !deviceFilter(device))
                {
                    continue;
                }
                DeviceDiscovered?.Invoke(this, new DeviceEventArgs { Device = device });
            }

            if (!stopped.Task.IsCompleted && !cancellationToken.IsCancellationRequested && ScanTimeout > 0)
            {
                using (var delayEnd = new CancellationTokenSource())
                using (cancellationToken.Register(() => stopped.TrySetResult(true)))
                {
                    await Task.WhenAny(Task.Delay(ScanTimeout, delayEnd.Token), stopped.Task);
                    delayEnd.Cancel();
                }
            }

            bool timedOut = !stopped.Task.IsCompleted && !cancellationToken.IsCancellationRequested;
            lock (_scanLock)
            {
                stopped.TrySetResult(true);
                if (_scanStopped == stopped)
                {
                    _scanStopped = null;
                }
            }
            if (timedOut)
            {
                ScanTimeoutElapsed?.Invoke(this, System.EventArgs.Empty);
            }
        }

        public Task StopScanningForDevicesAsync()
        {
            lock (_scanLock)
            {
                _scanStopped?.TrySetResult(true);
            }
            return Task.CompletedTask;
        }

        public async Task ConnectToDeviceAsync(IDevice device, ConnectParameters connectParameters = default, CancellationToken cancellationToken = default)
        {
            var known = device as Device;
            // A null device gives DeviceConnectionException here, where Plugin.BLE's adapter
            // throws ArgumentNullException.
            if (known == null || !_devices.Contains(known))
            {
                throw new DeviceConnectionException("The adapter does not know the device " + device?.Name + " (" + device?.Id + ")");
            }
            if (known.State == DeviceState.Connected)
            {
                return;
            }

            known.State = DeviceState.Connecting;
            try
            {
                // The link always comes up after the fixed ConnectDuration here, unlike a real
                // radio, where the time depends on the device and the link.
                await Task.Delay(ConnectDuration, cancellationToken);
            }
            catch (TaskCanceledException)
            {
                known.State = DeviceState.Disconnected;
                throw;
            }
            known.State = DeviceState.Connected;
            DeviceConnected?.Invoke(this, new DeviceEventArgs { Device = known });
        }

        public Task DisconnectDeviceAsync(IDevice device)
        {
            var known = device as Device;
            if (known != null && _devices.Contains(known) && known.State != DeviceState.Disconnected)
            {
                known.Drop();
                DeviceDisconnected?.Invoke(this, new DeviceEventArgs { Device = known });
            }
            return Task.CompletedTask;
        }

        public List<IDevice> GetSystemConnectedOrPairedDevices(Guid[] services = null)
        {
            return _devices
                .Where(d => d.State == DeviceState.Connected || d.Paired)
                .Where(d => services == null || services.Length == 0 || services.Any(d.HasService))
                .Cast<IDevice>()
                .ToList();
        }

        /// <summary>The device went away on its own (battery, range): it is disconnected and DeviceConnectionLost is raised.</summary>
        internal bool LoseConnection(Device device)
        {
            if (device.State == DeviceState.Disconnected)
            {
                return false;
            }
            device.Drop();
            DeviceConnectionLost?.Invoke(this, new DeviceErrorEventArgs { Device = device, ErrorMessage = "Connection to " + device.Name + " lost" });
            return true;
        }
    }
}
