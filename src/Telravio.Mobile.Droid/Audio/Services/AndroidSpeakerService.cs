/*
 * Tracks the Android speaker state, meaning headset plugged in or out plus music volume, and
 * publishes changes to subscribers. The constructor registers a volume observer and seeds a status
 * snapshot from the current headset and volume readings. The headset receiver wired up by
 * AudioBootstrapper and the volume observer then call back into it. Each callback first stores an
 * updated snapshot, then raises the event with a status that describes only what changed.
 */
using System;
using Android.App;
using Android.OS;
using Android.Provider;
using Android.Views;
using Telravio.Mobile.Audio.Builder;
using Telravio.Mobile.Audio.Models;
using Telravio.Mobile.Audio.Services;
using Telravio.Mobile.Audio.Types;
using Telravio.Mobile.Droid.Audio.Models;
using Foundation.Core.BusinessLayer.Configuration;

namespace Telravio.Mobile.Droid.Audio.Services
{
    public class AndroidSpeakerService : IPlatformSpeakerStatusNotifier
    {
        /// <summary>
        /// Each constructor call overwrites this, so it holds the most recently created instance.
        /// AudioBootstrapper reads it to avoid creating a second one.
        /// </summary>
        public static AndroidSpeakerService SingletonInstance { get; private set; }

        private event EventHandler<SpeakerStatus> SpeakerStatusChanged;

        private SpeakerStatus _currentSpeakerStatus;

        public AndroidSpeakerService()
        {
            SingletonInstance = this;
            // Observing all of Settings.System, including descendants, means the observer fires on
            // any system setting change, not only volume changes. It rereads the music volume each
            // time.
            Application.Context.ContentResolver.RegisterContentObserver(
                Settings.System.ContentUri,
                true,
                new VolumeChangeObserver(new Handler())
                {
                    VolumeChangedCallback = OnVolumeChangedCallback
                });

            var volume = CreateVolumeFromPlatformVolume(VolumeChangeObserver.GetVolumeInPercentage());

            var speakerStatusChange = HeadsetPluggedBroadcastReceiver.IsHeadsetConnected()
                ? SpeakerStatusChange.HeadphonePluggedIn
                : SpeakerStatusChange.HeadphonePluggedOut;

            // The snapshot that RegisterForSpeakerStatusChanged returns; each change updates it.
            _currentSpeakerStatus = new SpeakerStatusBuilder()
                .WithPlatform(EnumPlatform.Android)
                .WithStatusChange(speakerStatusChange)
                .WithVolume(volume)
                .Build();
        }

        public SpeakerStatus RegisterForSpeakerStatusChanged(EventHandler<SpeakerStatus> handler)
        {
            // Removing first keeps a handler that registers twice from being invoked twice;
            // removing a handler that is not subscribed does nothing.
            SpeakerStatusChanged -= handler;
            SpeakerStatusChanged += handler;
            return _currentSpeakerStatus;
        }

        private void OnVolumeChangedCallback(double volumeFromPlatform)
        {
            var volumeAsPercentage = CreateVolumeFromPlatformVolume(volumeFromPlatform);

            var speakerStatus = new SpeakerStatusBuilder()
                .WithPlatform(EnumPlatform.Android)
                .WithStatusChange(SpeakerStatusChange.Volume)
                .WithVolume(volumeAsPercentage)
                .Build();

            // The snapshot keeps the last headset status as its change kind and takes the new
            // volume, while the raised status is marked as a Volume change.
            _currentSpeakerStatus = new SpeakerStatusBuilder().WithPlatform(EnumPlatform.Android).WithStatusChange(_currentSpeakerStatus.StatusChange).WithVolume(volumeAsPercentage).Build();
            OnSpeakerStatusChanged(speakerStatus);
        }

        private static Volume CreateVolumeFromPlatformVolume(double volumeFromPlatform)
        {
            return new VolumeBuilder().WithValue(volumeFromPlatform).Build();
        }

        public void OnHeadsetPluggedChangedCallback(bool headsetConnected)
        {
            var speakerStatusChange = headsetConnected
                ? SpeakerStatusChange.HeadphonePluggedIn
                : SpeakerStatusChange.HeadphonePluggedOut;

            // The raised status carries no volume; the snapshot below keeps the previous volume
            // alongside the new plug state.
            var speakerStatus = new SpeakerStatusBuilder()
                .WithPlatform(EnumPlatform.Android)
                .WithStatusChange(speakerStatusChange)
                .Build();

            _currentSpeakerStatus = new SpeakerStatusBuilder().WithPlatform(EnumPlatform.Android).WithStatusChange(speakerStatusChange).WithVolume(_currentSpeakerStatus.Volume).Build();
            OnSpeakerStatusChanged(speakerStatus);
        }

        private void OnSpeakerStatusChanged(SpeakerStatus speakerStatus)
        {
            SpeakerStatusChanged?.Invoke(this, speakerStatus);
        }
    }
}
