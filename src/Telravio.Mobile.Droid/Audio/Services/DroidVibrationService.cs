/*
 * Starts and stops a repeating vibration on the system vibrator obtained at construction.
 */
using Android.Content;
using Android.OS;
using Telravio.Mobile.Audio.Services;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace Telravio.Mobile.Droid.Audio.Services
{
    public class DroidVibrationService : IPlatformVibrationService
    {
        Vibrator vibrator;
        /// <summary>
        /// Durations in milliseconds, alternating off and on: wait 0, vibrate 1000, pause 300.
        /// StartVibration repeats from index 0, so this 1.3 s cycle loops until StopVibration
        /// cancels it.
        /// </summary>
        long[] pattern = new long[] { 0, 1000, 300 };

        public DroidVibrationService()
        {
            vibrator = (Vibrator)Forms.Context.GetSystemService(Context.VibratorService);
        }

        public void StartVibration()
        {
            vibrator.Vibrate(pattern, 0);
        }

        public void StopVibration()
        {
            vibrator.Cancel();
        }
    }
}
