/*
 * Declares how bonded devices are discovered, listed and cleared, with bonding info registered per
 * hearing-instrument IDevice.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Plugin.BLE.Abstractions.Contracts;

namespace BluetoothLE.Core.BusinessLayer.BondedDevices
{
    public interface IBondingService
    {
        void StartBondedDeviceDiscovery();
        IList<BondedDevice> GetAllBondedDevices();
        void ClearAllBondedDevice();
        void ClearBondedDevice(BondedDevice device);
        /// <summary>
        /// Register and unregister are done per hearing-instrument device.
        /// </summary>
        Task<bool> RegisterBondedDeviceInfo(IDevice hi);
        /// <summary>
        /// Returns a Task with no result, unlike RegisterBondedDeviceInfo, so a failed unregister
        /// can only show up as a faulted task.
        /// </summary>
        Task UnregisterBondedDeviceInfo(IDevice hi);
    }
}
