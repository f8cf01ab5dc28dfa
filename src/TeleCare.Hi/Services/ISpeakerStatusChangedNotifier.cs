/*
 * Subscribes a handler to speaker status changes and also returns a SpeakerStatus.
 */
using System;
using TeleCare.Hi.Models;

namespace TeleCare.Hi.Services
{
    public interface ISpeakerStatusChangedNotifier
    {
        SpeakerStatus RegisterForSpeakerStatusChanged(EventHandler<SpeakerStatus> handler);
    }
}
