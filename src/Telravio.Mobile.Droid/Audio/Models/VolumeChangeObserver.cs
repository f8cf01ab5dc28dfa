/*
 * Watches content changes and hands the music stream volume to a callback as a fraction of its
 * maximum, which the speaker service turns into a volume status.
 */
using System;
using Android.Database;
using Android.Runtime;
using Telravio.Mobile.Droid.Audio.Utils;

namespace Telravio.Mobile.Droid.Audio.Models
{
    internal class VolumeChangeObserver : ContentObserver
    {
        public Action<double> VolumeChangedCallback { get; set; }

        /// <summary>
        /// Constructor that the Xamarin.Android runtime uses to wrap an existing Java object.
        /// </summary>
        public VolumeChangeObserver(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }

        public VolumeChangeObserver(Android.OS.Handler handler) : base(handler)
        {
        }

        public override void OnChange(bool selfChange)
        {
            base.OnChange(selfChange);

            if(VolumeChangedCallback == null)
            {
                return;
            }
            var volumeValue = GetVolumeInPercentage();

            VolumeChangedCallback.Invoke(volumeValue);
        }

        internal static double GetVolumeInPercentage()
        {
            var mgr = AudioManager.Instance;

            var maxVolume = mgr.GetStreamMaxVolume(Android.Media.Stream.Music);
            var currentVolume = mgr.GetStreamVolume(Android.Media.Stream.Music);
            // The cast to double avoids integer division: a current volume of 7 with a maximum of
            // 15 gives about 0.467, where 7 / 15 in integers would be 0.
            var volumeValue = currentVolume / (double)maxVolume;

            return volumeValue;
        }
    }
}
