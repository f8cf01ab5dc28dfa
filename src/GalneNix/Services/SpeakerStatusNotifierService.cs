/*
 * Translates the platform audio layer's speaker events into the hearing-instrument speaker status
 * type and rebroadcasts them to registered handlers. The constructor subscribes to the platform
 * notifier and seeds the cached status from the status the notifier returns. Each platform event
 * then updates the cache and raises the event. The headphone state is kept separately, so a
 * volume-only change can rebuild the cached status with the last known plug state while
 * subscribers still receive a DeviceVolumeChanged status.
 */
using System;
using TeleCare.Hi.Types;

namespace GalneNix.Services
{
    public class SpeakerStatusNotifierService : TeleCare.Hi.Services.ISpeakerStatusChangedNotifier
    {
        /// <summary>
        /// Set in the constructor and updated on each handled platform event, so every caller of
        /// RegisterForSpeakerStatusChanged gets the latest headphone state and volume.
        /// </summary>
        private TeleCare.Hi.Models.SpeakerStatus _currentSpeakerStatus;

        /// <summary>
        /// Holds the last plug state seen. It is only ever HeadphonePluggedIn or
        /// HeadphoneUnplugged, never DeviceVolumeChanged, so the cached status always describes the
        /// headphone.
        /// </summary>
        private TeleCare.Hi.Types.SpeakerStatusChange _currentHeadphoneStatus;

        private event EventHandler<TeleCare.Hi.Models.SpeakerStatus> SpeakerStatusChange;


        public SpeakerStatusNotifierService( Telravio.Mobile.Audio.Services.IPlatformSpeakerStatusNotifier platformSpeakerStatusNotifier )
        {
            // save & return initial speaker status
            Telravio.Mobile.Audio.Models.SpeakerStatus platformSpeakerStatus = platformSpeakerStatusNotifier.RegisterForSpeakerStatusChanged( OnPlatformSpeakerStatusChanged );

            // Any initial platform status other than HeadphonePluggedIn, including a volume
            // change, is treated as unplugged here.
            var speakerStatusChange = platformSpeakerStatus.StatusChange.Equals( Telravio.Mobile.Audio.Types.SpeakerStatusChange.HeadphonePluggedIn ) ? TeleCare.Hi.Types.SpeakerStatusChange.HeadphonePluggedIn : TeleCare.Hi.Types.SpeakerStatusChange.HeadphoneUnplugged;
            _currentHeadphoneStatus = speakerStatusChange;

            _currentSpeakerStatus = new TeleCare.Hi.Builder.SpeakerStatusBuilder()
                .WithStatusChange( speakerStatusChange )
                .WithCurrentVolume( platformSpeakerStatus.Volume.Value )
                .Build();
        }

        private void OnPlatformSpeakerStatusChanged( object sender, Telravio.Mobile.Audio.Models.SpeakerStatus platformSpeakerStatus )
        {
            // Platform status changes not listed below are ignored: the cache is not updated and
            // no event is raised.
            switch ( platformSpeakerStatus.StatusChange )
            {
                case Telravio.Mobile.Audio.Types.SpeakerStatusChange.DeviceVolumeChanged:
                    HandleVolumeChanged( platformSpeakerStatus );
                    break;
                case Telravio.Mobile.Audio.Types.SpeakerStatusChange.HeadphonePluggedIn:
                    HandleHeadphonePluggedInChanged( platformSpeakerStatus );
                    break;
                case Telravio.Mobile.Audio.Types.SpeakerStatusChange.HeadphoneUnplugged:
                    HandleHeadphonePluggedOutChanged( platformSpeakerStatus );
                    break;
            }
        }

        private void HandleVolumeChanged( Telravio.Mobile.Audio.Models.SpeakerStatus platformSpeakerStatus )
        {
            // Subscribers get a status marked DeviceVolumeChanged, while the cache keeps the plug
            // state. For example, with headphones plugged in and the volume moving to 8, the event
            // says DeviceVolumeChanged with 8 and the cache says HeadphonePluggedIn with 8.
            var speakerStatus = new TeleCare.Hi.Builder.SpeakerStatusBuilder()
                .WithStatusChange( TeleCare.Hi.Types.SpeakerStatusChange.DeviceVolumeChanged )
                .WithCurrentVolume( platformSpeakerStatus.Volume.Value )
                .Build();

            _currentSpeakerStatus = new TeleCare.Hi.Builder.SpeakerStatusBuilder()
                .WithStatusChange( _currentHeadphoneStatus )
                .WithCurrentVolume( platformSpeakerStatus.Volume.Value )
                .Build();

            OnSpeakerStatusChange( speakerStatus );
        }

        private void HandleHeadphonePluggedInChanged( Telravio.Mobile.Audio.Models.SpeakerStatus platformSpeakerStatus )
        {
            var speakerStatus = new TeleCare.Hi.Builder.SpeakerStatusBuilder()
               .WithStatusChange( TeleCare.Hi.Types.SpeakerStatusChange.HeadphonePluggedIn )
               .WithCurrentVolume( platformSpeakerStatus.Volume.Value )
               .Build();

            // Here the event status and the cache are the same object, because the plug state is
            // itself the change being reported.
            _currentHeadphoneStatus = TeleCare.Hi.Types.SpeakerStatusChange.HeadphonePluggedIn;
            _currentSpeakerStatus = speakerStatus;
            OnSpeakerStatusChange( speakerStatus );
        }

        private void HandleHeadphonePluggedOutChanged( Telravio.Mobile.Audio.Models.SpeakerStatus platformSpeakerStatus )
        {
            var speakerStatus = new TeleCare.Hi.Builder.SpeakerStatusBuilder()
               .WithStatusChange( TeleCare.Hi.Types.SpeakerStatusChange.HeadphoneUnplugged )
               .WithCurrentVolume( platformSpeakerStatus.Volume.Value )
               .Build();

            _currentHeadphoneStatus = TeleCare.Hi.Types.SpeakerStatusChange.HeadphoneUnplugged;
            _currentSpeakerStatus = speakerStatus;
            OnSpeakerStatusChange( speakerStatus );
        }

        /// <summary>
        /// Returns the current status so a caller can start from a known state before the next
        /// event arrives.
        /// </summary>
        public TeleCare.Hi.Models.SpeakerStatus RegisterForSpeakerStatusChanged( EventHandler<TeleCare.Hi.Models.SpeakerStatus> handler )
        {
            //backup: add should not be added multiple times
            SpeakerStatusChange -= handler;
            SpeakerStatusChange += handler;

            // After a volume change the cache carries the plug state rather than
            // DeviceVolumeChanged, so a new registrant never sees a volume-change marker.
            return _currentSpeakerStatus;
        }

        private void OnSpeakerStatusChange( TeleCare.Hi.Models.SpeakerStatus speakerStatus )
        {
            // With no registered handlers the event is not raised, and the status is only cached.
            SpeakerStatusChange?.Invoke( this, speakerStatus );
        }

    }
}
