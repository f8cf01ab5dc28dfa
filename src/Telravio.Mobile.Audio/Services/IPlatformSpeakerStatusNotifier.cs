/*
 * Contract through which platform code accepts a speaker-status handler and returns the status at
 * registration.
 */
using System;
using Telravio.Mobile.Audio.Models;

namespace Telravio.Mobile.Audio.Services
{
    public interface IPlatformSpeakerStatusNotifier
    {
        SpeakerStatus RegisterForSpeakerStatusChanged(EventHandler<SpeakerStatus> handler);
    }
}
