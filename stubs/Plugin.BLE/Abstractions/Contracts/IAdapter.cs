// Stand-in for Plugin.BLE's IAdapter: scanning for, connecting to and disconnecting from LE devices.
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Plugin.BLE.Abstractions.EventArgs;

namespace Plugin.BLE.Abstractions.Contracts
{
    public interface IAdapter
    {
        /// <summary>Milliseconds a scan runs before ScanTimeoutElapsed.</summary>
        int ScanTimeout { get; set; }

        IList<IDevice> ConnectedDevices { get; }

        event EventHandler ScanTimeoutElapsed;
        event EventHandler<DeviceEventArgs> DeviceDiscovered;
        event EventHandler<DeviceEventArgs> DeviceConnected;
        event EventHandler<DeviceEventArgs> DeviceDisconnected;
        event EventHandler<DeviceErrorEventArgs> DeviceConnectionLost;

        /// <summary>Completes when the scan ends: on ScanTimeout, on StopScanningForDevicesAsync or on cancellation.</summary>
        Task StartScanningForDevicesAsync(Guid[] serviceUuids = null, Func<IDevice, bool> deviceFilter = null, bool allowDuplicatesKey = false, CancellationToken cancellationToken = default);

        Task StopScanningForDevicesAsync();

        Task ConnectToDeviceAsync(IDevice device, ConnectParameters connectParameters = default, CancellationToken cancellationToken = default);

        Task DisconnectDeviceAsync(IDevice device);

        /// <summary>Devices connected or paired with the phone, optionally only those with one of the given GATT services.</summary>
        List<IDevice> GetSystemConnectedOrPairedDevices(Guid[] services = null);
    }
}
