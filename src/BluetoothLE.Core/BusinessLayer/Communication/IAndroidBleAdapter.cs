using Plugin.BLE.Abstractions.Contracts;

namespace BluetoothLE.Core.BusinessLayer.Communication
{
    /// <summary>
    /// Android bonding of a Bluetooth LE device.
    /// </summary>
    public interface IAndroidBleAdapter
    {
        bool IsBleDeviceBonded(IDevice device);

        /// <summary>
        /// Starts bonding; false when it could not be started. The result comes by broadcast.
        /// </summary>
        bool CreateBond(IDevice device);
    }
}
