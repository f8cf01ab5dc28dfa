// Stand-in for the video SDK's peer connection (FM.IceLink Connection, ConnectionCollection,
// SessionDescription, Candidate, ConnectionState, SignallingState) and the call set-up types IcelinkVideoComponent builds it from
// (Stream, AudioStream, VideoStream, LocalMedia, RemoteMedia, IceServer, DtlsCertificate, License, AecContext).
// There is no network: a Connection runs the offer/answer state machine for real and goes Connected ("link up")
// once offer and answer are both set; Close() takes it to Closed ("link down"). The remote side is whoever sends the
// other description: another Connection, or a RemotePeer of IceLinkStandIn.LocalServer, which can also close or
// fail the link from its side.
using System;
using System.Collections.Generic;
using System.Text;
using System.Text.Json;
using IceLinkStandIn;

namespace FM.IceLink
{
    public enum ConnectionState
    {
        New,
        Initializing,
        Connecting,
        Connected,
        Failing,
        Failed,
        Closing,
        Closed
    }

    public enum SignallingState
    {
        New,
        HaveLocalOffer,
        HaveRemoteOffer,
        Stable,
        Closed
    }

    public enum StreamType
    {
        Audio,
        Video,
        Application
    }

    public class SessionDescription
    {
        /// <summary>Offer or answer.</summary>
        public bool IsOffer { get; set; }

        /// <summary>Fixed for the life of the connection that made it (a new id means a new session: a reconnect).</summary>
        public long SessionId { get; set; }

        /// <summary>Grows with each description the connection makes.</summary>
        public long SessionVersion { get; set; }

        /// <summary>The maker's tie-breaker, for settling offers made by both sides at once.</summary>
        public string TieBreaker { get; set; }

        /// <summary>SDP text.</summary>
        public string Sdp { get; set; }

        public string ToJson()
        {
            using (var stream = new System.IO.MemoryStream())
            {
                using (var writer = new Utf8JsonWriter(stream))
                {
                    writer.WriteStartObject();
                    writer.WriteString("type", IsOffer ? "offer" : "answer");
                    writer.WriteString("sdp", Sdp);
                    writer.WriteNumber("sessionId", SessionId);
                    writer.WriteNumber("sessionVersion", SessionVersion);
                    if (TieBreaker == null)
                    {
                        writer.WriteNull("tieBreaker");
                    }
                    else
                    {
                        writer.WriteString("tieBreaker", TieBreaker);
                    }
                    writer.WriteEndObject();
                }
                return Encoding.UTF8.GetString(stream.ToArray());
            }
        }

        /// <summary>Null when the text is not a session description.</summary>
        public static SessionDescription FromJson(string json)
        {
            try
            {
                using (var document = JsonDocument.Parse(json))
                {
                    var root = document.RootElement;
                    JsonElement type;
                    if (root.ValueKind != JsonValueKind.Object || !root.TryGetProperty("type", out type) || type.ValueKind != JsonValueKind.String)
                    {
                        return null;
                    }
                    var typeName = type.GetString();
                    if (typeName != "offer" && typeName != "answer")
                    {
                        return null;
                    }
                    var description = new SessionDescription { IsOffer = typeName == "offer" };
                    JsonElement value;
                    if (root.TryGetProperty("sdp", out value) && value.ValueKind == JsonValueKind.String)
                    {
                        description.Sdp = value.GetString();
                    }
                    if (root.TryGetProperty("sessionId", out value) && value.ValueKind == JsonValueKind.Number)
                    {
                        description.SessionId = value.GetInt64();
                    }
                    if (root.TryGetProperty("sessionVersion", out value) && value.ValueKind == JsonValueKind.Number)
                    {
                        description.SessionVersion = value.GetInt64();
                    }
                    if (root.TryGetProperty("tieBreaker", out value) && value.ValueKind == JsonValueKind.String)
                    {
                        description.TieBreaker = value.GetString();
                    }
                    return description;
                }
            }
            catch (Exception)
            {
                return null;
            }
        }
    }

    public class Candidate
    {
        /// <summary>The a=candidate text.</summary>
        public string Sdp { get; set; }

        public int SdpMediaIndex { get; set; }

        /// <summary>Set by whoever already sent it (not part of the JSON).</summary>
        public bool Dispatched { get; set; }

        public string ToJson()
        {
            using (var stream = new System.IO.MemoryStream())
            {
                using (var writer = new Utf8JsonWriter(stream))
                {
                    writer.WriteStartObject();
                    writer.WriteString("candidate", Sdp);
                    writer.WriteNumber("sdpMLineIndex", SdpMediaIndex);
                    writer.WriteEndObject();
                }
                return Encoding.UTF8.GetString(stream.ToArray());
            }
        }

        /// <summary>Null when the text is not a candidate.</summary>
        public static Candidate FromJson(string json)
        {
            try
            {
                using (var document = JsonDocument.Parse(json))
                {
                    var root = document.RootElement;
                    JsonElement value;
                    if (root.ValueKind != JsonValueKind.Object || !root.TryGetProperty("candidate", out value) || value.ValueKind != JsonValueKind.String)
                    {
                        return null;
                    }
                    var candidate = new Candidate { Sdp = value.GetString() };
                    if (root.TryGetProperty("sdpMLineIndex", out value) && value.ValueKind == JsonValueKind.Number)
                    {
                        candidate.SdpMediaIndex = value.GetInt32();
                    }
                    return candidate;
                }
            }
            catch (Exception)
            {
                return null;
            }
        }
    }

    public static class License
    {
        public static string Key { get; private set; }

        /// <summary>Records the key; nothing checks it.</summary>
        public static void SetKey(string key)
        {
            Key = key;
        }
    }

    public class DtlsCertificate
    {
        private DtlsCertificate(string fingerprint)
        {
            Fingerprint = fingerprint;
        }

        /// <summary>SHA-256 style fingerprint text (random: there is no DTLS here).</summary>
        public string Fingerprint { get; private set; }

        public static DtlsCertificate GenerateCertificate()
        {
            // The fingerprint is built from a GUID's 16 bytes, so it has 16 colon-separated hex
            // pairs, where a real SHA-256 fingerprint has 32.
            var bytes = Guid.NewGuid().ToByteArray();
            var parts = new List<string>();
            foreach (var b in bytes)
            {
                parts.Add(b.ToString("X2"));
            }
            return new DtlsCertificate(string.Join(":", parts));
        }
    }

    public class IceServer
    {
        public IceServer(string url)
            : this(url, null, null)
        {
        }

        public IceServer(string url, string username, string password)
        {
            Url = url;
            Username = username;
            Password = password;
        }

        public string Url { get; private set; }

        public string Username { get; private set; }

        public string Password { get; private set; }
    }

    /// <summary>Acoustic echo cancellation context shared by local and remote media (no processing here).</summary>
    public class AecContext
    {
    }

    public class MediaTrack
    {
        public bool Muted { get; set; }

        public bool Disabled { get; internal set; }
    }

    public class AudioTrack : MediaTrack
    {
    }

    public class VideoTrack : MediaTrack
    {
    }

    /// <summary>What local and remote media share: an audio and a video track.</summary>
    public abstract class TrackMedia
    {
        protected TrackMedia(bool disableAudio, bool disableVideo)
        {
            Id = Guid.NewGuid().ToString("N");
            AudioTrack = new AudioTrack { Disabled = disableAudio };
            VideoTrack = new VideoTrack { Disabled = disableVideo };
        }

        public string Id { get; private set; }

        public AudioTrack AudioTrack { get; private set; }

        public VideoTrack VideoTrack { get; private set; }

        /// <summary>Same as AudioTrack.Muted.</summary>
        public bool AudioMuted
        {
            get { return AudioTrack.Muted; }
            set { AudioTrack.Muted = value; }
        }

        /// <summary>Same as VideoTrack.Muted.</summary>
        public bool VideoMuted
        {
            get { return VideoTrack.Muted; }
            set { VideoTrack.Muted = value; }
        }
    }

    /// <summary>Base of the camera/microphone media (the platform class adds the capture and its view).</summary>
    public class LocalMedia : TrackMedia
    {
        public LocalMedia()
            : this(false, false)
        {
        }

        public LocalMedia(bool disableAudio, bool disableVideo)
            : base(disableAudio, disableVideo)
        {
        }

        public bool IsStarted { get; private set; }

        /// <summary>Starts capture; resolves with this media.</summary>
        public virtual Future<LocalMedia> Start()
        {
            IsStarted = true;
            var promise = new Promise<LocalMedia>();
            promise.Resolve(this);
            return promise;
        }

        /// <summary>Stops capture; resolves with this media.</summary>
        public virtual Future<LocalMedia> Stop()
        {
            IsStarted = false;
            var promise = new Promise<LocalMedia>();
            promise.Resolve(this);
            return promise;
        }
    }

    /// <summary>Base of the remote peer's media (the platform class adds the playback and its view).</summary>
    public class RemoteMedia : TrackMedia
    {
        public RemoteMedia()
            : this(false, false)
        {
        }

        public RemoteMedia(bool disableAudio, bool disableVideo)
            : base(disableAudio, disableVideo)
        {
        }
    }

    public abstract class Stream
    {
        protected Stream(StreamType type, LocalMedia localMedia, RemoteMedia remoteMedia)
        {
            Id = Guid.NewGuid().ToString("N");
            Type = type;
            LocalMedia = localMedia;
            RemoteMedia = remoteMedia;
        }

        public string Id { get; private set; }

        public StreamType Type { get; private set; }

        public LocalMedia LocalMedia { get; private set; }

        public RemoteMedia RemoteMedia { get; private set; }
    }

    public class AudioStream : Stream
    {
        public AudioStream(LocalMedia localMedia, RemoteMedia remoteMedia)
            : base(StreamType.Audio, localMedia, remoteMedia)
        {
        }
    }

    public class VideoStream : Stream
    {
        public VideoStream(LocalMedia localMedia, RemoteMedia remoteMedia)
            : base(StreamType.Video, localMedia, remoteMedia)
        {
        }
    }

    public class Connection : Dynamic
    {
        private static readonly Random _Random = new Random();
        private readonly object _Lock = new object();
        private readonly List<Candidate> _RemoteCandidates = new List<Candidate>();
        private long _SessionVersion;
        private bool _CandidateSent;

        public Connection()
            : this(new Stream[0])
        {
        }

        public Connection(Stream[] streams)
        {
            Id = Guid.NewGuid().ToString("N");
            Streams = streams ?? new Stream[0];
            TieBreaker = Guid.NewGuid().ToString();
            lock (_Random)
            {
                SessionId = (long)(_Random.NextDouble() * long.MaxValue / 2) + 1;
            }
            State = ConnectionState.New;
            SignallingState = SignallingState.New;
            IceServers = new IceServer[0];
        }

        public string Id { get; private set; }

        public Stream[] Streams { get; private set; }

        /// <summary>The session id of every description this connection makes.</summary>
        public long SessionId { get; private set; }

        public string TieBreaker { get; set; }

        public ConnectionState State { get; private set; }

        public SignallingState SignallingState { get; private set; }

        public SessionDescription LocalDescription { get; private set; }

        public SessionDescription RemoteDescription { get; private set; }

        public Candidate[] RemoteCandidates
        {
            get { lock (_Lock) { return _RemoteCandidates.ToArray(); } }
        }

        /// <summary>
        /// Nothing in this stub reads IceServers, whereas real ICE would use the listed STUN and
        /// TURN servers to gather reflexive and relayed candidates besides host ones.
        /// </summary>
        public IceServer[] IceServers { get; set; }

        public DtlsCertificate LocalDtlsCertificate { get; set; }

        /// <summary>Why the connection failed (null unless Failed).</summary>
        public Exception Error { get; private set; }

        /// <summary>True when Closed came from the remote side.</summary>
        public bool ClosedByRemote { get; private set; }

        public event Action1<Connection> OnStateChange;

        public event Action1<Connection> OnSignallingStateChange;

        public event Action2<Connection, Candidate> OnLocalCandidate;

        public Future<SessionDescription> CreateOffer()
        {
            return CreateDescription(true);
        }

        public Future<SessionDescription> CreateAnswer()
        {
            return CreateDescription(false);
        }

        private Future<SessionDescription> CreateDescription(bool offer)
        {
            var promise = new Promise<SessionDescription>();
            SessionDescription description = null;
            string error = null;
            lock (_Lock)
            {
                if (IsEnded)
                {
                    error = "Connection is " + State + ".";
                }
                else if (!offer && SignallingState != SignallingState.HaveRemoteOffer)
                {
                    error = "Cannot create an answer in signalling state " + SignallingState + ".";
                }
                else if (offer && SignallingState == SignallingState.HaveRemoteOffer)
                {
                    error = "Cannot create an offer in signalling state " + SignallingState + ".";
                }
                else
                {
                    _SessionVersion++;
                    description = new SessionDescription
                    {
                        IsOffer = offer,
                        SessionId = SessionId,
                        SessionVersion = _SessionVersion,
                        TieBreaker = TieBreaker,
                        Sdp = BuildSdp()
                    };
                }
            }
            if (description == null)
            {
                promise.Reject(new Exception(error));
            }
            else
            {
                promise.Resolve(description);
            }
            return promise;
        }

        /// <summary>
        /// The SDP is built from stream types alone: each audio stream gets the same fixed opus
        /// line and each video stream the same fixed VP8 line. Media with a disabled track do not
        /// change it. It also has none of the ICE credential and fingerprint attributes that a
        /// WebRTC session description carries.
        /// </summary>
        private string BuildSdp()
        {
            var sb = new StringBuilder();
            sb.Append("v=0\r\n");
            sb.Append("o=- ").Append(SessionId).Append(' ').Append(_SessionVersion).Append(" IN IP4 127.0.0.1\r\n");
            sb.Append("s=-\r\nt=0 0\r\n");
            foreach (var stream in Streams)
            {
                if (stream.Type == StreamType.Audio)
                {
                    sb.Append("m=audio 9 UDP/TLS/RTP/SAVPF 111\r\na=rtpmap:111 opus/48000/2\r\na=fmtp:111 useinbandfec=1\r\n");
                }
                else if (stream.Type == StreamType.Video)
                {
                    sb.Append("m=video 9 UDP/TLS/RTP/SAVPF 96\r\na=rtpmap:96 VP8/90000\r\n");
                }
            }
            return sb.ToString();
        }

        private bool IsEnded
        {
            get
            {
                return State == ConnectionState.Closing || State == ConnectionState.Closed
                    || State == ConnectionState.Failing || State == ConnectionState.Failed;
            }
        }

        public Future<SessionDescription> SetLocalDescription(SessionDescription localDescription)
        {
            return SetDescription(localDescription, true);
        }

        public Future<SessionDescription> SetRemoteDescription(SessionDescription remoteDescription)
        {
            return SetDescription(remoteDescription, false);
        }

        private Future<SessionDescription> SetDescription(SessionDescription description, bool local)
        {
            var promise = new Promise<SessionDescription>();
            string error = null;
            var signallingChanged = false;
            var startedConnecting = false;
            var completed = false;
            var sendCandidate = false;
            lock (_Lock)
            {
                if (description == null)
                {
                    error = "Session description is null.";
                }
                else if (IsEnded)
                {
                    error = "Connection is " + State + ".";
                }
                else if (description.IsOffer && SignallingState != SignallingState.New && SignallingState != SignallingState.Stable
                    && !(local && SignallingState == SignallingState.HaveLocalOffer)
                    && !(!local && SignallingState == SignallingState.HaveRemoteOffer))
                {
                    error = string.Format("Cannot set a {0} offer in signalling state {1}.", local ? "local" : "remote", SignallingState);
                }
                else if (!description.IsOffer && SignallingState != (local ? SignallingState.HaveRemoteOffer : SignallingState.HaveLocalOffer))
                {
                    error = string.Format("Cannot set a {0} answer in signalling state {1}.", local ? "local" : "remote", SignallingState);
                }
                else
                {
                    if (local)
                    {
                        LocalDescription = description;
                        sendCandidate = !_CandidateSent;
                        _CandidateSent = true;
                    }
                    else
                    {
                        RemoteDescription = description;
                    }
                    var newSignallingState = description.IsOffer
                        ? (local ? SignallingState.HaveLocalOffer : SignallingState.HaveRemoteOffer)
                        : SignallingState.Stable;
                    signallingChanged = newSignallingState != SignallingState;
                    SignallingState = newSignallingState;
                    if (State == ConnectionState.New)
                    {
                        State = ConnectionState.Connecting;
                        startedConnecting = true;
                    }
                    completed = !description.IsOffer;
                }
            }
            if (error != null)
            {
                promise.Reject(new Exception(error));
                return promise;
            }
            if (!local)
            {
                LocalServer.TrackConnection(this);
            }
            if (signallingChanged)
            {
                Raise(OnSignallingStateChange);
            }
            if (startedConnecting)
            {
                Raise(OnStateChange);
            }
            promise.Resolve(description);
            if (sendCandidate)
            {
                // Gathered after the description is out (queued on the local server), as ICE gathering would be.
                LocalServer.Post(() =>
                {
                    // A single loopback host candidate is the only one ever produced, once per
                    // connection, with its port taken from the session id. For example, SessionId
                    // 123456789 gives 123456789 % 10000 = 6789, so port 56789. Real ICE gathering
                    // would give a candidate for each interface and server.
                    var candidate = new Candidate
                    {
                        Sdp = "candidate:1 1 udp 2130706431 127.0.0.1 " + (50000 + (int)(SessionId % 10000)) + " typ host",
                        SdpMediaIndex = 0
                    };
                    var handler = OnLocalCandidate;
                    if (handler != null && !IsEnded)
                    {
                        handler(this, candidate);
                    }
                });
            }
            if (completed)
            {
                // Link up once both descriptions are set, after what is queued on the local server (the description
                // just sent) has been delivered.
                LocalServer.Post(() => SetState(ConnectionState.Connecting, ConnectionState.Connected));
            }
            return promise;
        }

        public Future<Candidate> AddRemoteCandidate(Candidate remoteCandidate)
        {
            var promise = new Promise<Candidate>();
            lock (_Lock)
            {
                if (!IsEnded && remoteCandidate != null)
                {
                    // The candidate is only stored; no connectivity check is run against it.
                    _RemoteCandidates.Add(remoteCandidate);
                }
            }
            if (remoteCandidate == null)
            {
                promise.Reject(new Exception("Candidate is null."));
            }
            else if (IsEnded)
            {
                promise.Reject(new Exception("Connection is " + State + "."));
            }
            else
            {
                promise.Resolve(remoteCandidate);
            }
            return promise;
        }

        /// <summary>Closing, then Closed (link down). False when already closing, closed or failed.</summary>
        public bool Close()
        {
            return End(false, null);
        }

        /// <summary>The remote side closed the link (used by LocalServer's RemotePeer).</summary>
        internal bool CloseFromRemote()
        {
            return End(false, null, true);
        }

        /// <summary>The link broke (used by LocalServer's RemotePeer): Failing, then Failed.</summary>
        internal bool Fail(Exception error)
        {
            return End(true, error);
        }

        private bool End(bool fail, Exception error, bool byRemote = false)
        {
            lock (_Lock)
            {
                if (IsEnded)
                {
                    return false;
                }
                State = fail ? ConnectionState.Failing : ConnectionState.Closing;
                Error = error;
                ClosedByRemote = byRemote;
            }
            Raise(OnStateChange);
            bool signallingChanged;
            lock (_Lock)
            {
                State = fail ? ConnectionState.Failed : ConnectionState.Closed;
                signallingChanged = SignallingState != SignallingState.Closed;
                SignallingState = SignallingState.Closed;
            }
            LocalServer.ConnectionEnded(this);
            Raise(OnStateChange);
            if (signallingChanged)
            {
                Raise(OnSignallingStateChange);
            }
            return true;
        }

        private void SetState(ConnectionState from, ConnectionState to)
        {
            lock (_Lock)
            {
                if (State != from)
                {
                    return;
                }
                State = to;
            }
            Raise(OnStateChange);
        }

        private void Raise(Action1<Connection> handler)
        {
            if (handler == null)
            {
                return;
            }
            try
            {
                handler(this);
            }
            catch (Exception ex)
            {
                Unhandled.LogException(ex, "Connection -> state change handler");
            }
        }

        public override string ToString()
        {
            return "Connection " + Id + " (" + State + ", " + SignallingState + ")";
        }
    }

    public class ConnectionCollection
    {
        private readonly object _Lock = new object();
        private readonly List<Connection> _Connections = new List<Connection>();

        public Connection[] Values
        {
            get { lock (_Lock) { return _Connections.ToArray(); } }
        }

        public int Count
        {
            get { lock (_Lock) { return _Connections.Count; } }
        }

        /// <summary>False when it is already held.</summary>
        public bool Add(Connection value)
        {
            lock (_Lock)
            {
                if (value == null || _Connections.Contains(value))
                {
                    return false;
                }
                _Connections.Add(value);
            }
            AddSuccess(value);
            return true;
        }

        /// <summary>False when it is not held.</summary>
        public bool Remove(Connection value)
        {
            lock (_Lock)
            {
                if (!_Connections.Remove(value))
                {
                    return false;
                }
            }
            RemoveSuccess(value);
            return true;
        }

        public Connection GetById(string id)
        {
            lock (_Lock)
            {
                return _Connections.Find(c => c.Id == id);
            }
        }

        protected virtual void AddSuccess(Connection value)
        {
        }

        protected virtual void RemoveSuccess(Connection value)
        {
        }
    }
}
