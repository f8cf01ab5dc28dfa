/*
 * Value pairing firmware and Bluetooth id strings; the ": this()" call initialises the struct
 * before the private setters run.
 */
namespace GalneNix.Models.Bluetooth
{
    public struct BluetoothHiDetails
    {
        public string Firmware { get; private set; }

        public string BluetoothId { get; private set; }

        public BluetoothHiDetails(string firmware, string bluetoothId) : this()
        {
            Firmware = firmware;
            BluetoothId = bluetoothId;
        }
    }
}
