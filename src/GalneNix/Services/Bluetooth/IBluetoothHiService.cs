namespace GalneNix.Services.Bluetooth
{
    using GalneNix.Models.Bluetooth;

    using Plugin.BLE.Abstractions.Contracts;

    /// <summary>
    /// Defines read availabilities for Hearing Instruments with Bluetooth offline.
    /// </summary>
    public interface IBluetoothHiService
    {
        /// <summary>
        /// Gets the ear side of the hearing instrument.
        /// </summary>
        /// <param name="deviceToBeReadFrom">
        /// The device to be read from.
        /// </param>
        /// <returns>
        /// The <see cref="GetEarSideResult"/>.
        /// </returns>
        System.Threading.Tasks.Task<GetEarSideResult> GetEarSideFor(IDevice deviceToBeReadFrom);
    }
}
