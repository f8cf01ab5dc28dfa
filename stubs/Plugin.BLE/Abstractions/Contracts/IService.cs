// Stand-in for Plugin.BLE's IService: one GATT service of a device.
using System;
using System.Threading.Tasks;

namespace Plugin.BLE.Abstractions.Contracts
{
    public interface IService
    {
        Guid Id { get; }
        IDevice Device { get; }

        /// <summary>The characteristic with this id, or null when the service has none.</summary>
        Task<ICharacteristic> GetCharacteristicAsync(Guid id);
    }
}
