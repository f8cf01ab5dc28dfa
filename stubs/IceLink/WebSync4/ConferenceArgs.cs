// Stand-in for the argument classes of the video SDK's WebSync extension that FM.IceLink.WebSync4
// uses but does not hold: JoinConferenceArgs, LeaveConferenceArgs and their success/failure/receive args.
// Compiled with FM.IceLink.WebSync4, not into the IceLink stand-in: they name its PeerClient and set internal fields from it.
using System;
using FM.WebSync;
using FM.WebSync.Chat;

namespace FM.IceLink.WebSync4
{
    public class JoinConferenceArgs : BaseInputArgs
    {
        public JoinConferenceArgs(string conferenceChannel)
        {
            ConferenceChannel = conferenceChannel;
            UnlinkExistingOnUserJoin = true;
            UnlinkOnUserLeave = true;
        }

        /// <summary>The conference's channel, e.g. "/" + session id.</summary>
        public string ConferenceChannel { get; set; }

        /// <summary>A user joining again gets a new connection (the old one is closed). Default true.</summary>
        public bool UnlinkExistingOnUserJoin { get; set; }

        /// <summary>A user leaving closes the connection to it. Default true.</summary>
        public bool UnlinkOnUserLeave { get; set; }

        /// <summary>Makes the connection to a remote client (null: none is made).</summary>
        public Func<PeerClient, Connection> OnRemoteClient { get; set; }

        public Action<JoinConferenceSuccessArgs> OnSuccess { get; set; }

        public Action<JoinConferenceFailureArgs> OnFailure { get; set; }

        /// <summary>Messages on the conference channel, and others that are not signalling.</summary>
        public Action<JoinConferenceReceiveArgs> OnReceive { get; set; }
    }

    public class LeaveConferenceArgs : BaseInputArgs
    {
        public LeaveConferenceArgs(string conferenceChannel)
        {
            ConferenceChannel = conferenceChannel;
            UnlinkAllOnSuccess = true;
        }

        public string ConferenceChannel { get; set; }

        /// <summary>Closes every connection of the conference once left. Default true.</summary>
        public bool UnlinkAllOnSuccess { get; set; }

        public Action<LeaveConferenceSuccessArgs> OnSuccess { get; set; }

        public Action<LeaveConferenceFailureArgs> OnFailure { get; set; }
    }

    public class JoinConferenceSuccessArgs : BaseSuccessArgs
    {
        internal string _ConferenceChannel;
        internal ChatUser[] _Users;

        public string ConferenceChannel
        {
            get { return _ConferenceChannel; }
        }

        /// <summary>The other users already in the conference.</summary>
        public ChatUser[] Users
        {
            get { return _Users ?? new ChatUser[0]; }
        }
    }

    public class JoinConferenceFailureArgs : BaseFailureArgs
    {
        internal string _ConferenceChannel;

        public string ConferenceChannel
        {
            get { return _ConferenceChannel; }
        }
    }

    public class JoinConferenceReceiveArgs : SubscribeReceiveArgs
    {
        internal PeerClient _PublishingPeer;

        public JoinConferenceReceiveArgs(string channel, string dataJson, byte[] dataBytes, ConnectionType connectionType, int reconnectAfter)
            : base(channel, dataJson, dataBytes, connectionType, reconnectAfter)
        {
        }

        public PeerClient PublishingPeer
        {
            get { return _PublishingPeer; }
        }
    }

    public class LeaveConferenceSuccessArgs : BaseSuccessArgs
    {
        internal string _ConferenceChannel;

        public string ConferenceChannel
        {
            get { return _ConferenceChannel; }
        }
    }

    public class LeaveConferenceFailureArgs : BaseFailureArgs
    {
        internal string _ConferenceChannel;

        public string ConferenceChannel
        {
            get { return _ConferenceChannel; }
        }
    }
}
