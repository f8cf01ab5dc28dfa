/*
 * Holds device information strings; the model number is kept per side, left and right, while each
 * other value is a single string.
 */
namespace BluetoothLE.Core.BusinessLayer.DBManager
{
    public interface IDeviceInformationManager
    {
        string DeviceName { get; set; }
        string ManufacturerName { get; set; }
        string ModelNumberLeft { get; set; }
        string ModelNumberRight { get; set; }
        string HardwareRevision { get; set; }
        string FirmwareRevision { get; set; }
        string SoftwareRevision { get; set; }
        string SerialNumber { get; set; }
    }
}
