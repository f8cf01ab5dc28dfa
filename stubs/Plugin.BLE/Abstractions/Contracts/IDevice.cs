// Stand-in for Plugin.BLE's IDevice: one LE device (here a hearing aid described in the device file).
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Plugin.BLE.Abstractions.Contracts
{
    public interface IDevice
    {
        Guid Id { get; }
        string Name { get; }
        int Rssi { get; }
        DeviceState State { get; }
        IList<AdvertisementRecord> AdvertisementRecords { get; }

        /// <summary>
        /// The platform's own object for the device (on Android a BluetoothDevice). Here: what the platform stand-in
        /// makes for it (NativeDevices.Factory), else the radio's own device object.
        /// </summary>
        object NativeDevice { get; }

        /// <summary>The GATT service with this id, or null when the device has none (or is not connected).</summary>
        Task<IService> GetServiceAsync(Guid id, CancellationToken cancellationToken = default);

        Task<bool> UpdateRssiAsync();

        /// <summary>Returns the MTU agreed with the device.</summary>
        Task<int> RequestMtuAsync(int requestValue);

        bool UpdateConnectionInterval(ConnectionInterval interval);
    }
}
