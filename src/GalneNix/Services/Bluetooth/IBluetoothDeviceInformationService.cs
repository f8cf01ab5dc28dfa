namespace GalneNix.Services.Bluetooth
{
    using Plugin.BLE.Abstractions.Contracts;

    using System.Threading.Tasks;

    /// <summary>
    /// Interface for offline reading of device information service characteristics.
    /// </summary>
    public interface IBluetoothDeviceInformationService
    {
        /// <summary>
        /// Gets the firmware version.
        /// </summary>
        /// <param name="deviceToReadFrom">The device to read the characteristic from.</param>
        /// <returns>The firmware version string. Or an empty string if the read was not successful.</returns>
        Task<string> GetFirmwareVersion(IDevice deviceToReadFrom);
    }
}
