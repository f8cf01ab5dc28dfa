namespace BluetoothLE.Core.BusinessLayer.DataStructures
{
    /// <summary>
    /// The Device Information Service strings of the paired hearing aids; BleDataBase keeps one row.
    /// </summary>
    public class DeviceInformation
    {
        [PrimaryKey]
        public int Id { get; set; }

        public string DeviceName { get; set; }

        public string ManufacturerName { get; set; }

        public string ModelNumberLeft { get; set; }

        public string ModelNumberRight { get; set; }

        public string HardwareRevision { get; set; }

        public string FirmwareRevision { get; set; }

        public string SoftwareRevision { get; set; }

        public string SerialNumber { get; set; }
    }
}
