/*
 * Plays and stops the device's default ringtone. The constructor looks it up once through
 * RingtoneManager and keeps it for every later play and stop call.
 */
using Android.Media;
using Telravio.Mobile.Audio.Models;
using Telravio.Mobile.Audio.Services;
using Android.Net;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace Telravio.Mobile.Droid.Audio.Services
{
    public class DroidRingtoneService : IPlatformRingtoneService
    {
        private Ringtone _ringtone;

        public DroidRingtoneService()
        {
            // RingtoneType.Ringtone selects the phone ringtone rather than a notification or alarm
            // sound.
            var notification = RingtoneManager.GetDefaultUri(RingtoneType.Ringtone);
            _ringtone = RingtoneManager.GetRingtone(Forms.Context, notification);
        }

        public void PlayRingtone(string ringtoneName, string fileType)
        {
            _ringtone.Play();
        }

        public void StopRingtone()
        {
            _ringtone.Stop();
        }
    }
}
