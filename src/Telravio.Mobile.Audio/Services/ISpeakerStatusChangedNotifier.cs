/*
 * Contract offering speaker-status notifications to app code; registering a handler also returns
 * the last recorded status.
 */
using System;
using Telravio.Mobile.Audio.Models;
using Foundation.Core.BusinessLayer.Configuration;

namespace Telravio.Mobile.Audio.Services
{
    public interface ISpeakerStatusChangedNotifier
    {
        SpeakerStatus RegisterForSpeakerStatusChanged(EventHandler<SpeakerStatus> handler);
    }

}
