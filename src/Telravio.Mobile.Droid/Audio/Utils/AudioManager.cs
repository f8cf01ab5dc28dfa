/*
 * Lazily fetches the system audio service on first access and caches it for the headset and volume
 * checks. The class name shadows Android.Media.AudioManager, so the fully qualified name is needed
 * here.
 */
using Android.App;
using Android.Content;
using Android.Media;

namespace Telravio.Mobile.Droid.Audio.Utils
{
    public static class AudioManager
    {
        private static Android.Media.AudioManager _audioManager;

        public static Android.Media.AudioManager Instance
        {
            get
            {
                if(_audioManager == null) {
                    _audioManager = (Android.Media.AudioManager)Application.Context.GetSystemService(Context.AudioService);
                }
                return _audioManager;
            }
        }
    }
}
