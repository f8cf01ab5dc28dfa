/*
 * Manages the VoIP call model: it loads the model from a push payload or from backend
 * configuration, sets it or reads it as a Maybe, and tells video calls from audio calls. Events
 * cover incoming calls, lost connections and ended calls, with notify methods for the last two.
 */
namespace GalneNix.VideoCall.Services
{
    using System;
    using Telravio.Core.Patterns;
    using GalneNix.Enums;
    using GalneNix.Models;
    using GalneNix.Models.Push;
    using System.Threading.Tasks;

    /// <summary>
    /// The IVoIPCallService interface.
    /// </summary>
    public interface IVoIPCallService
    {
        event EventHandler<VoIP> ShowIncomingVoIPEvent;
        event EventHandler OnConnectionLost;
        event EventHandler OnCallEnded;

        bool LoadVOIPModelFromPayload(string payload);

        Maybe<VoIP> GetVoIPModel();

        Task ReceivedIncomingVoIPAsync(string pushPayload, bool shouldShowIncomingView = true);

        bool IsVideoCall();

        bool IsAudioCall();

        void NotifyConnectionLost();

        void NotifyCallEnded();

        Task<VoIP> GetVoipConfigurationFromBackend(VoipCallOrigin origin = VoipCallOrigin.None);

        void SetVoIPModel(VoIP voipConfiguration);
    }
}
