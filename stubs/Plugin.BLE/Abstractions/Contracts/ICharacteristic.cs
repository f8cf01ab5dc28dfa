// Stand-in for Plugin.BLE's ICharacteristic: one GATT characteristic (read, write, notifications).
using System;
using System.Threading;
using System.Threading.Tasks;
using Plugin.BLE.Abstractions.EventArgs;

namespace Plugin.BLE.Abstractions.Contracts
{
    public interface ICharacteristic
    {
        Guid Id { get; }
        byte[] Value { get; }
        string StringValue { get; }
        IService Service { get; }
        CharacteristicWriteType WriteType { get; set; }

        /// <summary>Raised when the device notifies a new value, once StartUpdatesAsync has been called.</summary>
        event EventHandler<CharacteristicUpdatedEventArgs> ValueUpdated;

        Task<byte[]> ReadAsync(CancellationToken cancellationToken = default);
        Task<bool> WriteAsync(byte[] data, CancellationToken cancellationToken = default);
        Task StartUpdatesAsync();
        Task StopUpdatesAsync();
    }
}
