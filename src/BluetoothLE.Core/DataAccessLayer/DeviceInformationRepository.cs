using BluetoothLE.Core.BusinessLayer.DataStructures;
using BluetoothLE.Core.DataLayer;

namespace BluetoothLE.Core.DataAccessLayer
    {
    /// <summary>
    /// Repository for DeviceInformation entity
    /// </summary>
    public class DeviceInformationRepository : IDeviceInformationRepository
        {
        /// <summary>
        /// A shared connection that also backs the Fb4H repository.
        /// </summary>
        private readonly BleDataBase _database;

        /// <summary>
        /// Constructor with required storage database
        /// </summary>
        /// <param name="database"></param>
        public DeviceInformationRepository(BleDataBase database)
            {
            _database = database;
            }

        #region IDeviceInformationRepository members

        /// <summary>
        /// Return one exist record from storage
        /// </summary>
        /// <param name="id"></param>
        /// <returns>DeviceInformation</returns>
        public DeviceInformation GetDeviceInformation(int id)
            {
            return _database.GetDeviceInformation(id);
            }

        /// <summary>
        /// Save DeviceInformation into storage
        /// </summary>
        /// <param name="item"></param>
        /// <returns>int</returns>
        public int SaveDeviceInformation(DeviceInformation item, bool defaultItem = false)
            {
            // Passes defaultItem through only when it is true. Either call reaches the same
            // database method, so a default save never overwrites an existing device row.
            return defaultItem ? _database.SaveDeviceInformation(item, defaultItem) : _database.SaveDeviceInformation(item);
            }

        #endregion

        }
    }
