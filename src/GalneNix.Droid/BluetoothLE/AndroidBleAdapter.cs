using Android.Bluetooth;
using BluetoothLE.Core.BusinessLayer.Communication;
using Plugin.BLE.Abstractions.Contracts;

namespace BluetoothLE.Droid.DataLayer
{
    /// <summary>
    /// Bonding of a Bluetooth LE device through the Android device behind the plugin's device
    /// (IDevice.NativeDevice). The end of a bonding started by CreateBond comes by the BOND_STATE_CHANGED broadcast.
    /// </summary>
    public class AndroidBleAdapter : IAndroidBleAdapter
    {
        public bool IsBleDeviceBonded(IDevice device)
        {
            var nativeDevice = device?.NativeDevice as BluetoothDevice;
            return nativeDevice != null && nativeDevice.BondState == Bond.Bonded;
        }

        public bool CreateBond(IDevice device)
        {
            var nativeDevice = device?.NativeDevice as BluetoothDevice;
            return nativeDevice != null && nativeDevice.CreateBond();
        }
    }
}
