using System;
using Android.Content;
using Android.Content.PM;
using Android.Widget;
using TeleCare.VideoCall.Models;

namespace TeleCare.VideoCall
{
    /// <summary>
    /// The Android side of a video call (IcelinkVideoComponent): the call's media, its layout in the call page's
    /// container, mute states, and the permission answer MainActivity and IncomingCallActivity forward.
    /// </summary>
    public interface IVideoCallPlatformSpecifics
    {
        event EventHandler<ClientJoinedArgs> ConnectionStatusChanged;

        event EventHandler<MediaMuteStateChangedArgs> MediaMuteStateChanged;

        object VideoView { get; set; }

        string SessionId { get; set; }

        bool AudioMuted { get; }

        bool VideoMuted { get; }

        bool IsVideoCall { get; }

        void SetUpVideoSystem();

        bool StartCall();

        bool EndCall(bool fromRemote);

        void MuteAudio();

        void UnMuteAudio();

        void ActivateVideo();

        void DeactivateVideo();

        void StartLocalMedia();

        void LeaveConference();

        void SetCurrentVideoContainerView(Context context, RelativeLayout container);

        /// <summary>
        /// The answer to the camera and microphone request; false when the call cannot go on (it was ended).
        /// </summary>
        bool OnPermissionResult(int requestCode, string[] permissions, Permission[] grantResults);
    }
}

namespace TeleCare.VideoCall.Enums
{
    public enum ConnectionStatus
    {
        Connected,
        Disconnected
    }

    public enum MediaType
    {
        Camera,
        Microphone
    }
}

namespace TeleCare.VideoCall.Shared.Enums
{
    /// <summary>
    /// Sent to the peer in lower case ({"callState": "join"}).
    /// </summary>
    public enum CallState
    {
        Join,
        Leave
    }
}

namespace TeleCare.VideoCall.Models
{
    using TeleCare.VideoCall.Enums;

    public class ClientJoinedArgs : EventArgs
    {
        public ConnectionStatus ConnectionStatus { get; set; }
    }

    public class MediaMuteStateChangedArgs : EventArgs
    {
        public MediaType Media { get; set; }

        public bool Muted { get; set; }
    }
}
