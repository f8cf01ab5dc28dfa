using BluetoothLE.Core.BusinessLayer.DataStructures;

namespace BluetoothLE.Core.DataAccessLayer
{
    /// <summary>
    /// Storage of the device information record.
    /// </summary>
    public interface IDeviceInformationRepository
    {
        DeviceInformation GetDeviceInformation(int id);

        /// <summary>
        /// With defaultItem true an existing record is kept. Returns the number of rows written.
        /// </summary>
        int SaveDeviceInformation(DeviceInformation item, bool defaultItem = false);
    }
}
