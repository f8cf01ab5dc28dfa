// Stand-in for the FM.WebSync 4 client (FM.WebSync, FM.WebSync.Chat; FM.WebSync.Subscribers is named only),
// the signalling channel the video calls use. A Client reaches no server: every client in the process talks to the
// in-memory IceLinkStandIn.LocalServer, which does what the server does: connect, bind records, publish to channel
// subscribers, chat join/leave with user-join/user-leave notices. Callbacks run in order on the thread that made
// the request (or, when another thread is already delivering, on that thread); see LocalServer.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using IceLinkStandIn;

namespace FM.WebSync
{
    public enum ConnectionType
    {
        Unknown,
        WebSocket,
        LongPolling
    }

    /// <summary>Named values the caller attaches, plus extensions carried along with a request.</summary>
    public class Extensible : FM.IceLink.Dynamic
    {
        private readonly Dictionary<string, string> _Extensions = new Dictionary<string, string>();

        public string[] ExtensionNames
        {
            get { return new List<string>(_Extensions.Keys).ToArray(); }
        }

        public string GetExtensionValueJson(string name)
        {
            string value;
            return _Extensions.TryGetValue(name, out value) ? value : null;
        }

        public void SetExtensionValueJson(string name, string valueJson)
        {
            _Extensions[name] = valueJson;
        }

        /// <summary>Copies the other object's extensions onto this one.</summary>
        public void CopyExtensions(Extensible extensible)
        {
            if (extensible == null)
            {
                return;
            }
            foreach (var pair in extensible._Extensions)
            {
                _Extensions[pair.Key] = pair.Value;
            }
        }
    }

    public abstract class BaseInputArgs : Extensible
    {
        /// <summary>Overrides the client's URL for this request (the local server ignores it).</summary>
        public string RequestUrl { get; set; }

        public bool Synchronous { get; set; }

        /// <summary>Milliseconds; 0 for the client's default.</summary>
        public int RequestTimeout { get; set; }
    }

    public abstract class BaseOutputArgs : Extensible
    {
        public Client Client { get; set; }

        public DateTime? Timestamp { get; set; }
    }

    public class BaseSuccessArgs : BaseOutputArgs
    {
    }

    public class BaseFailureArgs : BaseOutputArgs
    {
        public Exception Exception { get; set; }

        public string ErrorMessage
        {
            get { return Exception == null ? null : Exception.Message; }
        }

        public bool Retry { get; set; }
    }

    public class BaseReceiveArgs : BaseOutputArgs
    {
        public BaseReceiveArgs(string dataJson, byte[] dataBytes, ConnectionType connectionType, int reconnectAfter)
        {
            DataJson = dataJson;
            DataBytes = dataBytes;
            ConnectionType = connectionType;
            ReconnectAfter = reconnectAfter;
        }

        public string DataJson { get; private set; }

        public byte[] DataBytes { get; private set; }

        public bool IsBinary
        {
            get { return DataBytes != null; }
        }

        public ConnectionType ConnectionType { get; private set; }

        public int ReconnectAfter { get; private set; }

        public string Tag { get; set; }
    }

    /// <summary>A client as others see it: its ids and bound records.</summary>
    public class SubscribedClient
    {
        public SubscribedClient(Guid clientId, Guid instanceId, Dictionary<string, Record> boundRecords)
        {
            ClientId = clientId;
            InstanceId = instanceId;
            BoundRecords = boundRecords ?? new Dictionary<string, Record>();
        }

        public Guid ClientId { get; private set; }

        public Guid InstanceId { get; private set; }

        public Dictionary<string, Record> BoundRecords { get; private set; }
    }

    public class SubscribeReceiveArgs : BaseReceiveArgs
    {
        public SubscribeReceiveArgs(string channel, string dataJson, byte[] dataBytes, ConnectionType connectionType, int reconnectAfter)
            : base(dataJson, dataBytes, connectionType, reconnectAfter)
        {
            Channel = channel;
        }

        public string Channel { get; private set; }

        /// <summary>The publisher (null when unknown).</summary>
        public SubscribedClient PublishingClient { get; set; }
    }

    /// <summary>A key and a JSON value bound to a client and shown to the clients it meets.</summary>
    public class Record
    {
        public Record(string key)
            : this(key, null, false)
        {
        }

        public Record(string key, string valueJson)
            : this(key, valueJson, false)
        {
        }

        public Record(string key, string valueJson, bool isPrivate)
        {
            Key = key;
            ValueJson = valueJson;
            Private = isPrivate;
        }

        public string Key { get; set; }

        public string ValueJson { get; set; }

        public bool Private { get; set; }
    }

    public class ConnectArgs : BaseInputArgs
    {
        public Action<ConnectSuccessArgs> OnSuccess { get; set; }

        public Action<ConnectFailureArgs> OnFailure { get; set; }
    }

    public class ConnectSuccessArgs : BaseSuccessArgs
    {
    }

    public class ConnectFailureArgs : BaseFailureArgs
    {
    }

    public class PublishArgs : BaseInputArgs
    {
        public PublishArgs(string channel, string dataJson)
            : this(channel, dataJson, null)
        {
        }

        public PublishArgs(string channel, string dataJson, string tag)
        {
            Channel = channel;
            DataJson = dataJson;
            Tag = tag;
        }

        public string Channel { get; set; }

        public string DataJson { get; set; }

        public string Tag { get; set; }

        public Action<PublishSuccessArgs> OnSuccess { get; set; }

        public Action<PublishFailureArgs> OnFailure { get; set; }
    }

    public class PublishSuccessArgs : BaseSuccessArgs
    {
        public string Channel { get; set; }
    }

    public class PublishFailureArgs : BaseFailureArgs
    {
        public string Channel { get; set; }
    }

    public class BindArgs : BaseInputArgs
    {
        public BindArgs(params Record[] records)
        {
            Records = records ?? new Record[0];
        }

        public BindArgs(string key, string valueJson)
            : this(new Record(key, valueJson))
        {
        }

        public Record[] Records { get; set; }

        public Action<BindSuccessArgs> OnSuccess { get; set; }

        public Action<BindFailureArgs> OnFailure { get; set; }
    }

    public class BindSuccessArgs : BaseSuccessArgs
    {
    }

    public class BindFailureArgs : BaseFailureArgs
    {
    }

    public class StreamFailureArgs : BaseOutputArgs
    {
        public Exception Exception { get; set; }

        public bool Retry { get; set; }
    }

    public class Client : FM.IceLink.Dynamic
    {
        private readonly object _Lock = new object();
        internal readonly Dictionary<string, Record> Records = new Dictionary<string, Record>();
        internal readonly Dictionary<string, Chat.ChatSubscription> Subscriptions = new Dictionary<string, Chat.ChatSubscription>();

        public Client(string requestUrl)
        {
            RequestUrl = requestUrl;
            InstanceId = Guid.NewGuid();
            ClientId = Guid.Empty;
        }

        public string RequestUrl { get; set; }

        /// <summary>Made by this client object; fixed for its life.</summary>
        public Guid InstanceId { get; private set; }

        /// <summary>Given by the server on connect (Guid.Empty before).</summary>
        public Guid ClientId { get; internal set; }

        public string DomainName { get; set; }

        public string DomainKeyString { get; set; }

        public bool IsConnected { get; internal set; }

        /// <summary>True for the client of a simulated remote peer (LocalServer.AddRemotePeer).</summary>
        public bool IsSimulatedPeer { get; internal set; }

        public Dictionary<string, Record> BoundRecords
        {
            get { lock (_Lock) { return new Dictionary<string, Record>(Records); } }
        }

        public string[] SubscribedChannels
        {
            get { lock (_Lock) { return new List<string>(Subscriptions.Keys).ToArray(); } }
        }

        /// <summary>Raised when the client's stream to the server breaks (LocalServer.SimulateStreamFailure).</summary>
        public event Action<StreamFailureArgs> OnStreamFailure;

        internal void RaiseStreamFailure(Exception exception)
        {
            var handler = OnStreamFailure;
            if (handler != null)
            {
                handler(new StreamFailureArgs { Client = this, Exception = exception, Retry = true, Timestamp = DateTime.UtcNow });
            }
        }

        public Client Connect(ConnectArgs args)
        {
            LocalServer.Connect(this, args ?? new ConnectArgs(), null);
            return this;
        }

        /// <summary>Completes after OnSuccess ran; faults with the failure's exception after OnFailure ran.</summary>
        public Task<ConnectSuccessArgs> ConnectAsync(ConnectArgs args)
        {
            var completion = new TaskCompletionSource<ConnectSuccessArgs>(TaskCreationOptions.RunContinuationsAsynchronously);
            LocalServer.Connect(this, args ?? new ConnectArgs(), completion);
            return completion.Task;
        }

        /// <summary>Leaves every channel (the others get user-leave notices) and disconnects.</summary>
        public Client Disconnect()
        {
            LocalServer.Disconnect(this);
            return this;
        }

        public Client Publish(PublishArgs args)
        {
            LocalServer.Publish(this, args, null);
            return this;
        }

        /// <summary>Completes after OnSuccess ran; faults with the failure's exception after OnFailure ran.</summary>
        public Task<PublishSuccessArgs> PublishAsync(PublishArgs args)
        {
            var completion = new TaskCompletionSource<PublishSuccessArgs>(TaskCreationOptions.RunContinuationsAsynchronously);
            LocalServer.Publish(this, args, completion);
            return completion.Task;
        }

        public Client Bind(BindArgs args)
        {
            LocalServer.Bind(this, args);
            return this;
        }
    }
}

namespace FM.WebSync.Chat
{
    public class ChatUser
    {
        public ChatUser(string userId, string userNickname)
            : this(userId, userNickname, null)
        {
        }

        public ChatUser(string userId, string userNickname, Dictionary<string, Record> boundRecords)
        {
            UserId = userId;
            UserNickname = userNickname;
            BoundRecords = boundRecords ?? new Dictionary<string, Record>();
        }

        public string UserId { get; private set; }

        public string UserNickname { get; private set; }

        /// <summary>The records bound to the user's client.</summary>
        public Dictionary<string, Record> BoundRecords { get; private set; }
    }

    public class JoinArgs : BaseInputArgs
    {
        public JoinArgs(string[] channels, string userNickname)
        {
            Channels = channels ?? new string[0];
            UserNickname = userNickname;
        }

        public string[] Channels { get; set; }

        public string UserId { get; set; }

        public string UserNickname { get; set; }

        public Action<JoinSuccessArgs> OnSuccess { get; set; }

        public Action<JoinFailureArgs> OnFailure { get; set; }

        public Action<JoinReceiveArgs> OnReceive { get; set; }

        public Action<UserJoinArgs> OnUserJoin { get; set; }

        public Action<UserLeaveArgs> OnUserLeave { get; set; }
    }

    public class JoinSuccessArgs : BaseSuccessArgs
    {
        public string[] Channels { get; set; }

        /// <summary>The other users already in the channels.</summary>
        public ChatUser[] Users { get; set; }
    }

    public class JoinFailureArgs : BaseFailureArgs
    {
        public string[] Channels { get; set; }
    }

    public class JoinReceiveArgs : SubscribeReceiveArgs
    {
        public JoinReceiveArgs(string channel, string dataJson, byte[] dataBytes, ConnectionType connectionType, int reconnectAfter)
            : base(channel, dataJson, dataBytes, connectionType, reconnectAfter)
        {
        }

        /// <summary>The publisher as a chat user (null when it never joined a chat).</summary>
        public ChatUser PublishingUser { get; set; }
    }

    public class UserJoinArgs : BaseOutputArgs
    {
        public string Channel { get; set; }

        public ChatUser JoinedUser { get; set; }
    }

    public class UserLeaveArgs : BaseOutputArgs
    {
        public string Channel { get; set; }

        public ChatUser LeftUser { get; set; }
    }

    public class LeaveArgs : BaseInputArgs
    {
        public LeaveArgs(string[] channels, string userNickname)
        {
            Channels = channels ?? new string[0];
            UserNickname = userNickname;
        }

        public string[] Channels { get; set; }

        public string UserNickname { get; set; }

        public Action<LeaveSuccessArgs> OnSuccess { get; set; }

        public Action<LeaveFailureArgs> OnFailure { get; set; }
    }

    public class LeaveSuccessArgs : BaseSuccessArgs
    {
        public string[] Channels { get; set; }
    }

    public class LeaveFailureArgs : BaseFailureArgs
    {
        public string[] Channels { get; set; }
    }

    /// <summary>The chat calls of the WebSync client.</summary>
    public static class ClientExtensions
    {
        /// <summary>Subscribes to the channels as a chat user (its id and nickname are bound as records).</summary>
        public static Client Join(this Client client, JoinArgs args)
        {
            LocalServer.Join(client, args);
            return client;
        }

        /// <summary>Leaves the channels; leaving one the client is not in is no error.</summary>
        public static Client Leave(this Client client, LeaveArgs args)
        {
            LocalServer.Leave(client, args);
            return client;
        }
    }

    /// <summary>One channel a client joined as a chat user (server side).</summary>
    internal class ChatSubscription
    {
        public ChatSubscription(string channel, JoinArgs args, ChatUser user)
        {
            Channel = channel;
            Args = args;
            User = user;
        }

        public string Channel { get; private set; }

        public JoinArgs Args { get; private set; }

        public ChatUser User { get; private set; }
    }
}

namespace FM.WebSync.Subscribers
{
    /// <summary>Subscriber-change notices of the WebSync Subscribers extension; the app only imports the namespace.</summary>
    public enum SubscriberChangeType
    {
        Subscribe,
        Unsubscribe
    }
}
