/*
 * Opens the operating system's Bluetooth settings and returns nothing.
 */
namespace GalneNix.Services
{
    public interface IOSSettingsService
    {
        void OpenBluetoothSettings();
    }
}
