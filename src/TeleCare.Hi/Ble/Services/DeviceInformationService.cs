namespace TeleCare.Hi.Ble.Services
{
    /// <summary>
    /// Characteristics of the Device Information Service.
    /// </summary>
    public static class DeviceInformationService
    {
        /// <summary>
        /// Device name string
        /// </summary>
        public const string DeviceNameString = "00002A00-0000-1000-8000-00805F9B34FB";
        /// <summary>
        /// Manufacturer name string
        /// </summary>
        public const string ManufacturerNameString = "00002A29-0000-1000-8000-00805F9B34FB";
        /// <summary>
        /// Model number string
        /// </summary>
        public const string ModelNumberString = "00002A24-0000-1000-8000-00805F9B34FB";
        /// <summary>
        /// Hardware revision string
        /// </summary>
        public const string HardwareRevisionString = "00002A27-0000-1000-8000-00805F9B34FB";
        /// <summary>
        /// Firmware revision string
        /// </summary>
        public const string FirmwareRevisionString = "00002A26-0000-1000-8000-00805F9B34FB";
        /// <summary>
        /// Software revision string
        /// </summary>
        public const string SoftwareRevisionString = "00002A28-0000-1000-8000-00805F9B34FB";
        /// <summary>
        /// Serial number string
        /// </summary>
        public const string SerialNumberString = "00002A25-0000-1000-8000-00805F9B34FB";
    }
}
