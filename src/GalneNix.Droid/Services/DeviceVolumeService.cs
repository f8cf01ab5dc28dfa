/*
 * Reads and sets the phone's ring-stream volume as a fraction from 0 to 1, and reports whether
 * audio goes to the built-in speaker. Both use one AudioManager, fetched on first use.
 */
using Android.App;
using Android.Content;
using Android.Media;
using GalneNix.Droid.Services;
using GalneNix.Services;

namespace GalneNix.Droid.Services
{
    public class DeviceVolumeService : IDeviceVolumeService
    {
        private AudioManager _audioManager;
        private const Stream StreamDefaultValue = Stream.Music;
        private const Stream StreamRing = Stream.Ring;
        private const double MinimalSoundValue = 0.01;

        /// <summary>
        /// The manager is fetched from the application context on the first access and then reused.
        /// </summary>
        AudioManager AudioManager
        {
            get
            {
                if (_audioManager == null)
                {
                    _audioManager = (AudioManager)Application.Context.GetSystemService(Context.AudioService);
                }
                return _audioManager;
            }
        }

        /// <summary>
        /// The volume is the current ring level divided by the maximum. For example, a level of 3
        /// out of 7 reads as about 0.43.
        /// </summary>
        public double DeviceVolume
        {
            get
            {
                var max = AudioManager.GetStreamMaxVolume(StreamRing);
                var current = AudioManager.GetStreamVolume(StreamRing);
                var volume = (double)current / (double)max;
                return volume;
            }
            set
            {
                // Values at or below 0.01 are ignored, so this setter cannot mute the ring stream.
                // Otherwise the level is truncated: 0.5 with a maximum of 7 gives (int)3.5 = 3.
                if(value > MinimalSoundValue)
                {
                    var max = AudioManager.GetStreamMaxVolume(StreamRing);
                    AudioManager.SetStreamVolume(StreamRing, (int)(value * (double)max), VolumeNotificationFlags.ShowUi);
                }
            }
        }

        /// <summary>
        /// Check the current output from device to speaker or not
        /// </summary>
        public bool IsPlayedFromSpeaker()
        {
            if (AudioManager == null)
            {
                return false;
            }

            // Output counts as speaker only when neither Bluetooth A2DP audio nor a wired headset
            // is on.
            return !AudioManager.BluetoothA2dpOn && !AudioManager.WiredHeadsetOn;
        }
    }
}
