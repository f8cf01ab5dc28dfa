using BluetoothLE.Core.BusinessLayer.DataStructures;

namespace BluetoothLE.Core.DataAccessLayer
    {
    /// <summary>
    /// Demo repository with predefined records for demo purpose and to check functioning of TILE without connecting to
    /// a real device.
    /// </summary>
    public class DeviceInformationDemoRepository : IDeviceInformationRepository
        {
        // Pre-defined demo MTC Device information
        private DeviceInformation _devInfo;

        /// <summary>
        /// Constructor initializing with some ON demand predefined device-records, to facilitate Demo version
        /// </summary>
        public DeviceInformationDemoRepository()
            {
            // Fixed demo device so screens can show device details without a real connection.
            _devInfo = new DeviceInformation()
                {
                Id = 0,
                DeviceName = "Taltalin D10",
                ManufacturerName = "Taltalin",
                ModelNumberRight = "D10",
                ModelNumberLeft = "D10",
                HardwareRevision = "1.0",
                FirmwareRevision = "5.0",
                SoftwareRevision = "1.0",
                SerialNumber = "U2547"
                };
            }

        #region IDeviceInformationRepository members

        /// <summary>
        /// Return one exist demo record
        /// </summary>
        /// <param name="id"></param>
        /// <returns>DeviceInformation</returns>
        public DeviceInformation GetDeviceInformation(int id)
            {
            // The id is not used; the single demo record is always returned.
            return _devInfo;
            }

        /// <summary>
        /// Fake method to save DeviceInformation into mock demo device
        /// </summary>
        /// <param name="item"></param>
        /// <returns>int</returns>
        public int SaveDeviceInformation(DeviceInformation item, bool defaultItem = false)
            {
            // Keeps the item in memory only. It always returns 0, which is also the value the
            // database path uses for "nothing written".
            _devInfo = item;
            return 0;
            }

        #endregion

        }
    }
