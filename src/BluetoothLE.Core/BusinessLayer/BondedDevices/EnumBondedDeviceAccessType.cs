/*
 * Access and Clear codes; the enum is int-backed, unlike the byte-backed EnumBondedDeviceType.
 */
namespace BluetoothLE.Core.BusinessLayer.BondedDevices
{
    public enum EnumBondedDeviceAccessType
    {
        Access=0x01,
        Clear = 0x02
    }
}
