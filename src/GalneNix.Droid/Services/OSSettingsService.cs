/*
 * The settings screen is started from the application context, which is not an activity, so the
 * intent needs the NewTask flag.
 */
using Android.Content;
using GalneNix.Services;
using AndroidApplication = Android.App.Application;

namespace GalneNix.Droid.Services
{
    /// <summary>
    /// Opens the system's Bluetooth settings screen.
    /// </summary>
    public class OSSettingsService : IOSSettingsService
    {
        public const string ActionBluetoothSettings = "android.settings.BLUETOOTH_SETTINGS";

        public void OpenBluetoothSettings()
        {
            var intent = new Intent(ActionBluetoothSettings);
            intent.AddFlags(ActivityFlags.NewTask);
            AndroidApplication.Context.StartActivity(intent);
        }
    }
}
