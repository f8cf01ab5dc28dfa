using System.Collections.Generic;
using System.Threading.Tasks;
using Plugin.BLE.Abstractions.Contracts;
using TeleCare.Hi.Ble.Models;

namespace TeleCare.Hi.Ble.Services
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
        void UnregisterBondedDeviceInfo(IDevice hi);
    }
}
