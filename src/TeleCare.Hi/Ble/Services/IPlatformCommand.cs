/*
 * Exposes a read-only BleCommand for the Bluetooth LE side.
 */
using TeleCare.Hi.Models;

namespace TeleCare.Hi.Ble.Services
{
    public interface IPlatformCommand
    {
        BleCommand BluetoothLe { get; }
    }
}
