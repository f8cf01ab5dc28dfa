/*
 * Relays platform speaker events to app listeners. The constructor subscribes to the platform and
 * seeds a snapshot from the status it returns. Each platform event is then dispatched by kind,
 * folded into that snapshot, and raised again to listeners. The snapshot keeps the last headphone
 * state together with the last volume.
 */
using System;
using Telravio.Mobile.Audio.Builder;
using Telravio.Mobile.Audio.Models;
using Telravio.Mobile.Audio.Types;
using Foundation.Core.BusinessLayer;
using Foundation.Core.BusinessLayer.Configuration;
namespace Telravio.Mobile.Audio.Services
{
    public class SpeakerStatusNotifierService : ISpeakerStatusChangedNotifier
    {
        /// <summary>
        /// StatusChange here is only ever HeadphonePluggedIn or HeadphonePluggedOut, because the
        /// constructor and every handler keep it that way.
        /// </summary>
        private SpeakerStatus _currentSpeakerStatus;

        private event EventHandler<SpeakerStatus> SpeakerStatusChange;
    
        public SpeakerStatusNotifierService(IPlatformSpeakerStatusNotifier platformSpeakerStatusNotifier)
        {
            SpeakerStatus platformSpeakerStatus = platformSpeakerStatusNotifier.RegisterForSpeakerStatusChanged(OnPlatformSpeakerStatusChanged);

            // Any other initial kind, including None or Volume, is recorded as
            // HeadphonePluggedOut.
            Types.SpeakerStatusChange statusChange = Equals(platformSpeakerStatus.StatusChange, Types.SpeakerStatusChange.HeadphonePluggedIn) ? Types.SpeakerStatusChange.HeadphonePluggedIn : Types.SpeakerStatusChange.HeadphonePluggedOut;

            // No platform is set here or in the handlers, so statuses carry the default
            // EnumPlatform.
            _currentSpeakerStatus = new SpeakerStatusBuilder()
                .WithStatusChange(statusChange)
                .WithVolume(platformSpeakerStatus.Volume)
                .Build();
        }

        private void OnPlatformSpeakerStatusChanged(object sender, SpeakerStatus platformSpeakerStatus)
        {
            // None matches no case, so the snapshot is left unchanged and listeners are not
            // notified.
            switch (platformSpeakerStatus.StatusChange)
            {
                case Types.SpeakerStatusChange.Volume:
                    HandleVolumeChanged(platformSpeakerStatus);
                    break;
                case Types.SpeakerStatusChange.HeadphonePluggedIn:
                    HandleHeadphonePluggedInChanged(platformSpeakerStatus);
                    break;
                case Types.SpeakerStatusChange.HeadphonePluggedOut:
                    HandleHeadphonePluggedOutChanged(platformSpeakerStatus);
                    break;
            }
        }

        private void HandleVolumeChanged(SpeakerStatus platformSpeakerStatus)
        {
            SpeakerStatus speakerStatus = new SpeakerStatusBuilder()
                .WithStatusChange(Types.SpeakerStatusChange.Volume)
                .WithVolume(platformSpeakerStatus.Volume)
                .Build();

            // Keeps the headphone state and takes only the new volume. For example, a snapshot of
            // (HeadphonePluggedIn, 0.4) and a Volume event at 0.7 become (HeadphonePluggedIn,
            // 0.7), while listeners get (Volume, 0.7).
            _currentSpeakerStatus = new SpeakerStatusBuilder()
                .WithStatusChange(_currentSpeakerStatus.StatusChange)
                .WithVolume(platformSpeakerStatus.Volume)
                .Build();

            // The snapshot is updated first, so a listener that registers inside its callback
            // already gets the new state.
            OnSpeakerStatusChange(speakerStatus);
        }

        private void HandleHeadphonePluggedInChanged(SpeakerStatus platformSpeakerStatus)
        {
            SpeakerStatus speakerStatus = new SpeakerStatusBuilder()
                .WithStatusChange(Types.SpeakerStatusChange.HeadphonePluggedIn)
                .WithVolume(platformSpeakerStatus.Volume)
                .Build();

            // Headset events carry no volume, so the recorded volume stays.
            _currentSpeakerStatus = new SpeakerStatusBuilder()
                .WithStatusChange(Types.SpeakerStatusChange.HeadphonePluggedIn)
                .WithVolume(_currentSpeakerStatus.Volume)
                .Build();

            OnSpeakerStatusChange(speakerStatus);
        }

        private void HandleHeadphonePluggedOutChanged(SpeakerStatus platformSpeakerStatus)
        {
            SpeakerStatus speakerStatus = new SpeakerStatusBuilder()
                .WithStatusChange(Types.SpeakerStatusChange.HeadphonePluggedOut)
                .WithVolume(platformSpeakerStatus.Volume)
                .Build();

            // The snapshot switches to HeadphonePluggedOut and keeps its recorded volume.
            _currentSpeakerStatus = new SpeakerStatusBuilder()
                .WithStatusChange(Types.SpeakerStatusChange.HeadphonePluggedOut)
                .WithVolume(_currentSpeakerStatus.Volume)
                .Build();

            OnSpeakerStatusChange(speakerStatus);
        }

        public SpeakerStatus RegisterForSpeakerStatusChanged(EventHandler<SpeakerStatus> handler)
        {
            // Removing before adding means a delegate that registers again is called only once per
            // event.
            SpeakerStatusChange-= handler;
            SpeakerStatusChange+= handler;

            // Returns the latest recorded snapshot so a new listener can start from a known
            // state.
            return _currentSpeakerStatus;
        }

        private void OnSpeakerStatusChange(SpeakerStatus speakerStatus)
        {
            // The local copy means the null check and the call see the same delegate even if
            // registration changes the event in between.
            var changeCallback = SpeakerStatusChange;

            if (changeCallback != null)
            {
                changeCallback(this, speakerStatus);
            }
        }
    }
}
