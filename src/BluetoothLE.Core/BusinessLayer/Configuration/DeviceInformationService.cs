namespace BluetoothLE.Core.BusinessLayer.Configuration
{

        /// <summary>
        /// <para>
        /// The Device Information Service exposes manufacturer and/or vendor
        ///  information about a device.
        /// </para>
        /// <para>
        /// The Device Information Service is instantiated as a Primary Service.
        /// </para>
        /// </summary>
        public static class DeviceInformationService
        {
            /// <summary>
            /// Manufacturer name string
            /// </summary>
            public const string ManufacturerName = "00002A29-0000-1000-8000-00805F9B34FB";
            /// <summary>
            /// Model number string
            /// </summary>
            public const string ModelNumber = "00002A24-0000-1000-8000-00805F9B34FB";
            /// <summary>
            /// Hardware revision string
            /// </summary>
            public const string HardwareRevision = "00002A27-0000-1000-8000-00805F9B34FB";
            /// <summary>
            /// Firmware revision string
            /// </summary>
            public const string FirmwareRevision = "00002A26-0000-1000-8000-00805F9B34FB";
            /// <summary>
            /// Software revision string
            /// </summary>
            public const string SoftwareRevision = "00002A28-0000-1000-8000-00805F9B34FB";
            /// <summary>
            /// Serial document number string
            /// </summary>
            public const string SerialNumber = "00002A25-0000-1000-8000-00805F9B34FB";

        }
  }
