using System.Collections.Generic;
using System.Threading.Tasks;
using BluetoothLE.Core.BusinessLayer.Communication;
using BluetoothLE.Core.BusinessLayer.Utilities;
using Foundation.Core.BusinessLayer.Configuration;
using Plugin.BLE.Abstractions.Contracts;

namespace BluetoothLE.Core.BusinessLayer.PairingManager
{
    /// <summary>
    /// Android pairing: scan for aids, bond to the chosen entry, and find the bonded aids again.
    /// </summary>
    public interface IAndroidPairingManager
    {
        /// <summary>
        /// The system-paired devices whose ids are the stored addresses of the side, or null when their
        /// number does not fit the pairing (binaural or monaural).
        /// </summary>
        IList<IDevice> GetDevicesToBeConnected(EnumEarSide earSide = EnumEarSide.BOTH);

        Task<IList<DiscoveredHi>> GetDiscoveredDevices();

        /// <summary>
        /// Bonds to and pairs the entry of the last GetDiscoveredDevices list.
        /// </summary>
        Task<EnumBlePairingStatus> Pair(int selectedDiscoveredDeviceId);

        Task<EnumBlePairingStatus> Repair();

        Task Unpair();
    }
}
