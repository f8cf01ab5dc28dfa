
/*
 * Plain record of one bonded device: its address bytes, handle and device type.
 */
namespace BluetoothLE.Core.BusinessLayer.BondedDevices
{
    public class BondedDevice
    {
        public byte[] DeviceAddress;
        public byte DeviceHandle;
        public EnumBondedDeviceType DeviceType;
    }
}
