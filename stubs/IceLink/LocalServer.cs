// Not part of the SDK: the local stand-in for the WebSync server the video SDK signals through, and for the remote
// side of a call (the audiologist), which can't be had here. Hosts and tests use it to drive a call:
//   LocalServer.AddRemotePeer("/" + sessionId)   a remote peer waits in the conference (the app's join then finds a user)
//   LocalServer.RemotePeerWaits = true           (or GALNENIX_ICELINK_REMOTE_PEER=1) one waits in every conference joined
//   peer.SendOffer() / the peer's automatic offer (on a user joining) and answer (on an offer)  -> link up
//   peer.Leave()       the remote hangs up: its links close (Closed) and it leaves the conference
//   peer.DropLinks()   the remote's network breaks: its links fail (Failed); it stays in the conference
//   LocalServer.SimulateStreamFailure(), LocalServer.Reachable = false   the app's own link to the server breaks
//   LocalServer.Publications, OnPublish, OnActivity   what was sent (e.g. IcelinkVideoComponent's {"callState":"join"} metadata)
// Every request is queued and delivered in order, on the thread that made it (when none is delivering yet), so when a
// call from outside returns, all it set off has happened; Flush() waits for deliveries running on another thread.
using System;
using System.Collections.Generic;
using System.Threading;
using FM.WebSync;
using FM.WebSync.Chat;
using FM.IceLink;

namespace IceLinkStandIn
{
    /// <summary>A message published through the local server.</summary>
    public class Publication
    {
        public Publication(string channel, string dataJson, string tag, Guid publisherClientId, bool fromSimulatedPeer)
        {
            Channel = channel;
            DataJson = dataJson;
            Tag = tag;
            PublisherClientId = publisherClientId;
            FromSimulatedPeer = fromSimulatedPeer;
            Timestamp = DateTime.UtcNow;
        }

        public string Channel { get; private set; }

        public string DataJson { get; private set; }

        public string Tag { get; private set; }

        public Guid PublisherClientId { get; private set; }

        public bool FromSimulatedPeer { get; private set; }

        public DateTime Timestamp { get; private set; }

        public override string ToString()
        {
            return Channel + (Tag == null ? "" : " [" + Tag + "]") + " " + DataJson;
        }
    }

    public static class LocalServer
    {
        /// <summary>Nickname under which the IceLink WebSync extension (FM.IceLink.WebSync4) joins chats.</summary>
        public const string IceLinkNickname = "fm.icelink.websync";

        private const string InstanceChannelPrefix = "/fm.icelink.websync.instance";
        private const string UserIdRecordKey = "fm.chat.userId";
        private const string UserNicknameRecordKey = "fm.chat.userNickname";

        private static readonly object _QueueLock = new object();
        private static readonly Queue<Action> _Queue = new Queue<Action>();
        private static bool _Draining;

        private static readonly object _StateLock = new object();
        private static readonly List<Client> _Clients = new List<Client>();
        private static readonly List<Publication> _Publications = new List<Publication>();
        private static readonly List<RemotePeer> _Peers = new List<RemotePeer>();
        private static readonly List<Connection> _Connections = new List<Connection>();

        static LocalServer()
        {
            Reachable = true;
            RemotePeerWaits = RemotePeerWaitsByDefault();
        }

        private static bool RemotePeerWaitsByDefault()
        {
            var peer = Environment.GetEnvironmentVariable("GALNENIX_ICELINK_REMOTE_PEER");
            return peer == "1" || string.Equals(peer, "true", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>When false, connect, bind, publish, join and leave fail as if the server could not be reached.</summary>
        public static bool Reachable { get; set; }

        /// <summary>When true, a remote peer is already waiting in every conference the app joins (none waits by default).</summary>
        public static bool RemotePeerWaits { get; set; }

        /// <summary>Name the automatic remote peers bind as their "name" record.</summary>
        public static string RemotePeerName = "Audiologist";

        /// <summary>Raised with every message published (after it was recorded).</summary>
        public static event Action<Publication> OnPublish;

        /// <summary>Raised with a line of text for each thing the server does (connect, join, leave, publish, link up/down).</summary>
        public static event Action<string> OnActivity;

        /// <summary>Raised with every remote peer added.</summary>
        public static event Action<RemotePeer> OnRemotePeer;

        public static Publication[] Publications
        {
            get { lock (_StateLock) { return _Publications.ToArray(); } }
        }

        public static Client[] Clients
        {
            get { lock (_StateLock) { return _Clients.ToArray(); } }
        }

        public static RemotePeer[] RemotePeers
        {
            get { lock (_StateLock) { return _Peers.ToArray(); } }
        }

        /// <summary>The chat users in a channel.</summary>
        public static ChatUser[] UsersIn(string channel)
        {
            var users = new List<ChatUser>();
            foreach (var client in Clients)
            {
                lock (client.Subscriptions)
                {
                    ChatSubscription subscription;
                    if (client.Subscriptions.TryGetValue(channel, out subscription))
                    {
                        users.Add(subscription.User);
                    }
                }
            }
            return users.ToArray();
        }

        /// <summary>The channel FM.IceLink.WebSync4 gives a conference member for offers, answers and candidates sent to it.</summary>
        public static string GetInstanceChannel(string conferenceChannel, string userId)
        {
            return InstanceChannelPrefix + conferenceChannel + "/" + userId;
        }

        /// <summary>Adds a remote peer to the conference channel (e.g. "/" + session id); it joins at once.</summary>
        public static RemotePeer AddRemotePeer(string conferenceChannel, string name = null)
        {
            var peer = new RemotePeer(conferenceChannel, name ?? RemotePeerName);
            lock (_StateLock)
            {
                _Peers.Add(peer);
            }
            var handler = OnRemotePeer;
            if (handler != null)
            {
                handler(peer);
            }
            peer.Start();
            return peer;
        }

        /// <summary>Raises OnStreamFailure on every connected client of the app (not on the remote peers').</summary>
        public static void SimulateStreamFailure()
        {
            Post(() =>
            {
                foreach (var client in Clients)
                {
                    if (!client.IsSimulatedPeer)
                    {
                        Activity("stream failure " + client.ClientId);
                        client.RaiseStreamFailure(new Exception("Stream to the WebSync server failed."));
                    }
                }
            });
        }

        /// <summary>Waits until nothing is queued or being delivered; false on timeout.</summary>
        public static bool Flush(TimeSpan timeout)
        {
            var deadline = DateTime.UtcNow + timeout;
            while (true)
            {
                lock (_QueueLock)
                {
                    if (!_Draining && _Queue.Count == 0)
                    {
                        return true;
                    }
                }
                if (DateTime.UtcNow > deadline)
                {
                    return false;
                }
                Thread.Sleep(5);
            }
        }

        /// <summary>Disconnects every client, forgets peers, publications and links, and restores the defaults (for tests).</summary>
        public static void Reset()
        {
            Post(() =>
            {
                foreach (var client in Clients)
                {
                    DoDisconnect(client, false);
                }
                lock (_StateLock)
                {
                    _Clients.Clear();
                    _Publications.Clear();
                    _Peers.Clear();
                    _Connections.Clear();
                }
            });
            Reachable = true;
            RemotePeerWaits = RemotePeerWaitsByDefault();
        }

        // ---- delivery queue ----

        /// <summary>Queues the action; delivers the queue now unless a delivery is already running.</summary>
        internal static void Post(Action action)
        {
            lock (_QueueLock)
            {
                _Queue.Enqueue(action);
                if (_Draining)
                {
                    return;
                }
                _Draining = true;
            }
            while (true)
            {
                Action next;
                lock (_QueueLock)
                {
                    if (_Queue.Count == 0)
                    {
                        _Draining = false;
                        return;
                    }
                    next = _Queue.Dequeue();
                }
                try
                {
                    next();
                }
                catch (Exception ex)
                {
                    Unhandled.LogException(ex, "WebSync callback");
                }
            }
        }

        private static void Activity(string text)
        {
            Log.Debug("LocalServer: " + text);
            var handler = OnActivity;
            if (handler != null)
            {
                handler(text);
            }
        }

        private static Exception CheckReachable(Client client, bool needConnected)
        {
            if (!Reachable)
            {
                return new Exception("The WebSync server at " + client.RequestUrl + " cannot be reached.");
            }
            if (needConnected && !client.IsConnected)
            {
                return new Exception("The client is not connected.");
            }
            return null;
        }

        // ---- requests ----

        internal static void Connect(Client client, ConnectArgs args, System.Threading.Tasks.TaskCompletionSource<ConnectSuccessArgs> completion)
        {
            Post(() =>
            {
                var error = CheckReachable(client, false);
                if (error != null)
                {
                    var failure = new ConnectFailureArgs { Client = client, Exception = error, Timestamp = DateTime.UtcNow, DynamicProperties = args.DynamicProperties };
                    if (args.OnFailure != null)
                    {
                        args.OnFailure(failure);
                    }
                    if (completion != null)
                    {
                        completion.TrySetException(error);
                    }
                    return;
                }
                if (!client.IsConnected)
                {
                    // Here the client makes its own id when its connect request is handled, where
                    // a real WebSync server assigns the client id and returns it in the connect
                    // response. A second Connect on a client that is already connected keeps its
                    // id and succeeds again without adding it to the client list twice.
                    client.ClientId = Guid.NewGuid();
                    client.IsConnected = true;
                    lock (_StateLock)
                    {
                        _Clients.Add(client);
                    }
                    Activity("connect " + client.ClientId + " (" + client.RequestUrl + ")");
                }
                Succeed(args.OnSuccess, new ConnectSuccessArgs { Client = client, Timestamp = DateTime.UtcNow, DynamicProperties = args.DynamicProperties }, completion);
            });
        }

        // Hands the success to the request's handler, then completes the awaited task (even if the handler throws).
        private static void Succeed<T>(Action<T> onSuccess, T success, System.Threading.Tasks.TaskCompletionSource<T> completion)
        {
            try
            {
                if (onSuccess != null)
                {
                    onSuccess(success);
                }
            }
            finally
            {
                if (completion != null)
                {
                    completion.TrySetResult(success);
                }
            }
        }

        internal static void Disconnect(Client client)
        {
            Post(() => DoDisconnect(client, true));
        }

        private static void DoDisconnect(Client client, bool notify)
        {
            if (!client.IsConnected)
            {
                return;
            }
            var channels = client.SubscribedChannels;
            var notices = RemoveSubscriptions(client, channels);
            if (notify)
            {
                foreach (var notice in notices)
                {
                    Post(notice);
                }
            }
            lock (client.Subscriptions)
            {
                client.Subscriptions.Clear();
            }
            client.IsConnected = false;
            lock (_StateLock)
            {
                _Clients.Remove(client);
            }
            Activity("disconnect " + client.ClientId);
        }

        internal static void Bind(Client client, BindArgs args)
        {
            Post(() =>
            {
                var error = CheckReachable(client, true);
                if (error != null)
                {
                    if (args.OnFailure != null)
                    {
                        args.OnFailure(new BindFailureArgs { Client = client, Exception = error, Timestamp = DateTime.UtcNow });
                    }
                    return;
                }
                lock (client.Records)
                {
                    foreach (var record in args.Records)
                    {
                        client.Records[record.Key] = record;
                    }
                }
                if (args.OnSuccess != null)
                {
                    args.OnSuccess(new BindSuccessArgs { Client = client, Timestamp = DateTime.UtcNow, DynamicProperties = args.DynamicProperties });
                }
            });
        }

        internal static void Publish(Client client, PublishArgs args, System.Threading.Tasks.TaskCompletionSource<PublishSuccessArgs> completion)
        {
            Post(() =>
            {
                var error = CheckReachable(client, true);
                if (error != null)
                {
                    if (args.OnFailure != null)
                    {
                        args.OnFailure(new PublishFailureArgs { Client = client, Channel = args.Channel, Exception = error, Timestamp = DateTime.UtcNow });
                    }
                    if (completion != null)
                    {
                        completion.TrySetException(error);
                    }
                    return;
                }
                var publication = new Publication(args.Channel, args.DataJson, args.Tag, client.ClientId, client.IsSimulatedPeer);
                lock (_StateLock)
                {
                    _Publications.Add(publication);
                }
                Activity("publish " + publication);
                var onPublish = OnPublish;
                if (onPublish != null)
                {
                    onPublish(publication);
                }
                var publisher = new SubscribedClient(client.ClientId, client.InstanceId, client.BoundRecords);
                var publishingUser = ChatUserOf(client);
                foreach (var subscriber in Clients)
                {
                    ChatSubscription subscription;
                    lock (subscriber.Subscriptions)
                    {
                        if (!subscriber.Subscriptions.TryGetValue(args.Channel, out subscription))
                        {
                            continue;
                        }
                    }
                    var receiver = subscriber;
                    Post(() =>
                    {
                        if (subscription.Args.OnReceive == null)
                        {
                            return;
                        }
                        var receive = new JoinReceiveArgs(args.Channel, args.DataJson, null, ConnectionType.WebSocket, 0)
                        {
                            Tag = args.Tag,
                            PublishingClient = publisher,
                            PublishingUser = publishingUser,
                            Client = receiver,
                            Timestamp = DateTime.UtcNow
                        };
                        subscription.Args.OnReceive(receive);
                    });
                }
                Succeed(args.OnSuccess, new PublishSuccessArgs { Client = client, Channel = args.Channel, Timestamp = DateTime.UtcNow, DynamicProperties = args.DynamicProperties }, completion);
            });
        }

        /// <summary>The chat user a client's bound chat records make (null when it never joined a chat).</summary>
        private static ChatUser ChatUserOf(Client client)
        {
            var records = client.BoundRecords;
            Record userId;
            if (!records.TryGetValue(UserIdRecordKey, out userId))
            {
                return null;
            }
            Record nickname;
            records.TryGetValue(UserNicknameRecordKey, out nickname);
            return new ChatUser(JsonSerializer.DeserializeString(userId.ValueJson), nickname == null ? null : JsonSerializer.DeserializeString(nickname.ValueJson), records);
        }

        internal static void Join(Client client, JoinArgs args)
        {
            // A real server never adds members on its own. Here, when RemotePeerWaits is set and
            // an app client joins under the IceLink nickname, the join first adds a remote peer to
            // the first channel. This is skipped if any user with that nickname is already there,
            // or if the channel is an instance channel. The peer's connect, bind and join are
            // posted ahead of this join's delivery, so the app's JoinSuccessArgs.Users already
            // lists the peer. The peer then gets an OnUserJoin for the app and sends its offer.
            if (RemotePeerWaits && !client.IsSimulatedPeer && args.UserNickname == IceLinkNickname && args.Channels.Length > 0)
            {
                var conference = args.Channels[0];
                var waiting = false;
                foreach (var user in UsersIn(conference))
                {
                    waiting |= user.UserNickname == IceLinkNickname;
                }
                if (!waiting && !conference.StartsWith(InstanceChannelPrefix, StringComparison.Ordinal))
                {
                    AddRemotePeer(conference);
                }
            }
            Post(() =>
            {
                var error = CheckReachable(client, true);
                if (error != null)
                {
                    if (args.OnFailure != null)
                    {
                        args.OnFailure(new JoinFailureArgs { Client = client, Channels = args.Channels, Exception = error, Timestamp = DateTime.UtcNow, DynamicProperties = args.DynamicProperties });
                    }
                    return;
                }
                lock (client.Records)
                {
                    client.Records[UserIdRecordKey] = new Record(UserIdRecordKey, JsonSerializer.SerializeString(args.UserId));
                    client.Records[UserNicknameRecordKey] = new Record(UserNicknameRecordKey, JsonSerializer.SerializeString(args.UserNickname));
                }
                var user = new ChatUser(args.UserId, args.UserNickname, client.BoundRecords);

                var others = new List<ChatUser>();
                var otherClients = new List<Client>();
                foreach (var channel in args.Channels)
                {
                    foreach (var other in Clients)
                    {
                        if (other == client || otherClients.Contains(other))
                        {
                            continue;
                        }
                        lock (other.Subscriptions)
                        {
                            ChatSubscription subscription;
                            if (other.Subscriptions.TryGetValue(channel, out subscription))
                            {
                                others.Add(subscription.User);
                                otherClients.Add(other);
                            }
                        }
                    }
                }
                lock (client.Subscriptions)
                {
                    foreach (var channel in args.Channels)
                    {
                        client.Subscriptions[channel] = new ChatSubscription(channel, args, user);
                    }
                }
                Activity("join " + string.Join(", ", args.Channels) + " as " + args.UserNickname + " " + args.UserId);
                if (args.OnSuccess != null)
                {
                    args.OnSuccess(new JoinSuccessArgs { Client = client, Channels = args.Channels, Users = others.ToArray(), Timestamp = DateTime.UtcNow, DynamicProperties = args.DynamicProperties });
                }
                foreach (var channel in args.Channels)
                {
                    NotifyMembers(client, channel, subscription => subscription.Args.OnUserJoin == null ? (Action)null : () =>
                        subscription.Args.OnUserJoin(new UserJoinArgs { Channel = channel, JoinedUser = user, Timestamp = DateTime.UtcNow }));
                }
            });
        }

        internal static void Leave(Client client, LeaveArgs args)
        {
            Post(() =>
            {
                var error = CheckReachable(client, true);
                if (error != null)
                {
                    if (args.OnFailure != null)
                    {
                        args.OnFailure(new LeaveFailureArgs { Client = client, Channels = args.Channels, Exception = error, Timestamp = DateTime.UtcNow, DynamicProperties = args.DynamicProperties });
                    }
                    return;
                }
                Activity("leave " + string.Join(", ", args.Channels) + " " + client.ClientId);
                var notices = RemoveSubscriptions(client, args.Channels);
                if (args.OnSuccess != null)
                {
                    args.OnSuccess(new LeaveSuccessArgs { Client = client, Channels = args.Channels, Timestamp = DateTime.UtcNow, DynamicProperties = args.DynamicProperties });
                }
                foreach (var notice in notices)
                {
                    Post(notice);
                }
            });
        }

        /// <summary>Removes the client's subscriptions; returns the user-leave notices for the members left behind.</summary>
        private static List<Action> RemoveSubscriptions(Client client, string[] channels)
        {
            var notices = new List<Action>();
            foreach (var channel in channels)
            {
                ChatSubscription left;
                lock (client.Subscriptions)
                {
                    if (!client.Subscriptions.TryGetValue(channel, out left))
                    {
                        continue;
                    }
                    client.Subscriptions.Remove(channel);
                }
                foreach (var member in Clients)
                {
                    if (member == client)
                    {
                        continue;
                    }
                    ChatSubscription subscription;
                    lock (member.Subscriptions)
                    {
                        if (!member.Subscriptions.TryGetValue(channel, out subscription))
                        {
                            continue;
                        }
                    }
                    if (subscription.Args.OnUserLeave != null)
                    {
                        var leftUser = left.User;
                        var memberClient = member;
                        notices.Add(() => subscription.Args.OnUserLeave(new UserLeaveArgs { Channel = channel, LeftUser = leftUser, Client = memberClient, Timestamp = DateTime.UtcNow }));
                    }
                }
            }
            return notices;
        }

        private static void NotifyMembers(Client except, string channel, Func<ChatSubscription, Action> notice)
        {
            foreach (var member in Clients)
            {
                if (member == except)
                {
                    continue;
                }
                ChatSubscription subscription;
                lock (member.Subscriptions)
                {
                    if (!member.Subscriptions.TryGetValue(channel, out subscription))
                    {
                        continue;
                    }
                }
                var action = notice(subscription);
                if (action != null)
                {
                    Post(action);
                }
            }
        }

        // ---- links ----

        /// <summary>Called by a Connection when it gets a remote description.</summary>
        internal static void TrackConnection(Connection connection)
        {
            lock (_StateLock)
            {
                if (!_Connections.Contains(connection))
                {
                    _Connections.Add(connection);
                }
            }
        }

        /// <summary>Called by a Connection when it closed or failed: the remote peer's link with it goes down.</summary>
        internal static void ConnectionEnded(Connection connection)
        {
            lock (_StateLock)
            {
                _Connections.Remove(connection);
            }
            foreach (var peer in RemotePeers)
            {
                peer.LocalConnectionEnded(connection);
            }
        }

        /// <summary>The app's live connections whose remote description came from this session.</summary>
        internal static Connection[] ConnectionsTo(long remoteSessionId)
        {
            var found = new List<Connection>();
            lock (_StateLock)
            {
                foreach (var connection in _Connections)
                {
                    var remote = connection.RemoteDescription;
                    if (remote != null && remote.SessionId == remoteSessionId)
                    {
                        found.Add(connection);
                    }
                }
            }
            return found.ToArray();
        }

        /// <summary>Whether the chat user id is a simulated remote peer's (peers do not link with each other).</summary>
        internal static bool IsRemotePeer(string userId)
        {
            foreach (var peer in RemotePeers)
            {
                if (peer.UserId == userId)
                {
                    return true;
                }
            }
            return false;
        }

        internal static void LinkActivity(string text)
        {
            Activity(text);
        }
    }

    /// <summary>
    /// The remote side of a call: a conference member that speaks FM.IceLink.WebSync4's signalling (offers, answers and candidates on
    /// the instance channels, nickname fm.icelink.websync). With AutoNegotiate (the default) it offers to each IceLink
    /// user that joins after it and answers every offer; a link is up once offer and answer crossed.
    /// </summary>
    public class RemotePeer
    {
        private const string OfferAnswerTag = "fm.icelink.websync.offeranswer";
        private const string CandidateTag = "fm.icelink.websync.candidate";

        private readonly object _Lock = new object();
        private readonly Dictionary<string, long> _Links = new Dictionary<string, long>();
        private readonly HashSet<string> _PendingOffers = new HashSet<string>();
        private readonly List<Publication> _Received = new List<Publication>();
        private long _SessionVersion;

        internal RemotePeer(string conferenceChannel, string name)
        {
            ConferenceChannel = conferenceChannel;
            Name = name;
            AutoNegotiate = true;
            Client = new Client("local://websync") { IsSimulatedPeer = true };
            UserId = Client.InstanceId.ToString();
            SessionId = (long)(new Random().NextDouble() * long.MaxValue / 2) + 1;
            TieBreaker = Guid.NewGuid().ToString();
        }

        public string ConferenceChannel { get; private set; }

        public string Name { get; private set; }

        public Client Client { get; private set; }

        /// <summary>Its chat user id (its client's InstanceId), the id the app's connection knows it by.</summary>
        public string UserId { get; private set; }

        /// <summary>The session id of every description it sends.</summary>
        public long SessionId { get; private set; }

        public string TieBreaker { get; set; }

        /// <summary>Offer to users that join, answer offers (default true).</summary>
        public bool AutoNegotiate { get; set; }

        public bool IsJoined { get; private set; }

        /// <summary>Users it has a link with.</summary>
        public string[] LinkedUserIds
        {
            get { lock (_Lock) { return new List<string>(_Links.Keys).ToArray(); } }
        }

        public bool IsLinked
        {
            get { lock (_Lock) { return _Links.Count > 0; } }
        }

        /// <summary>Everything delivered to it (descriptions, candidates, conference messages).</summary>
        public Publication[] Received
        {
            get { lock (_Lock) { return _Received.ToArray(); } }
        }

        public event Action<RemotePeer, string> OnLinkUp;

        public event Action<RemotePeer, string> OnLinkDown;

        private string InstanceChannel
        {
            get { return LocalServer.GetInstanceChannel(ConferenceChannel, UserId); }
        }

        internal void Start()
        {
            Client.Connect(new ConnectArgs());
            Client.Bind(new BindArgs(new Record("name", JsonSerializer.SerializeString(Name))));
            var joinArgs = new JoinArgs(new[] { ConferenceChannel, InstanceChannel }, LocalServer.IceLinkNickname)
            {
                UserId = UserId,
                UserNickname = LocalServer.IceLinkNickname,
                OnSuccess = e => { IsJoined = true; },
                OnReceive = Receive,
                OnUserJoin = e =>
                {
                    if (AutoNegotiate && e.JoinedUser.UserNickname == LocalServer.IceLinkNickname && e.Channel == ConferenceChannel
                        && !LocalServer.IsRemotePeer(e.JoinedUser.UserId))
                    {
                        SendOffer(e.JoinedUser.UserId);
                    }
                },
                OnUserLeave = e =>
                {
                    if (e.Channel == ConferenceChannel)
                    {
                        LinkDown(e.LeftUser.UserId);
                    }
                }
            };
            Client.Join(joinArgs);
        }

        /// <summary>Sends an offer to the user, or to every IceLink user of the app in the conference when userId is null.</summary>
        public void SendOffer(string userId = null)
        {
            var targets = new List<string>();
            if (userId != null)
            {
                targets.Add(userId);
            }
            else
            {
                foreach (var user in LocalServer.UsersIn(ConferenceChannel))
                {
                    if (user.UserNickname == LocalServer.IceLinkNickname && !LocalServer.IsRemotePeer(user.UserId))
                    {
                        targets.Add(user.UserId);
                    }
                }
            }
            foreach (var target in targets)
            {
                lock (_Lock)
                {
                    _PendingOffers.Add(target);
                }
                SendDescription(target, true);
            }
        }

        /// <summary>Publishes a message as this peer (e.g. on the conference channel or a metadata channel).</summary>
        public void Publish(string channel, string dataJson, string tag = null)
        {
            Client.Publish(new PublishArgs(channel, dataJson, tag));
        }

        /// <summary>The remote hangs up: the app's connections to it close (Closed), then it leaves the conference.</summary>
        public void Leave()
        {
            LocalServer.Post(() =>
            {
                foreach (var connection in LocalServer.ConnectionsTo(SessionId))
                {
                    connection.CloseFromRemote();
                }
                Client.Leave(new LeaveArgs(new[] { ConferenceChannel, InstanceChannel }, LocalServer.IceLinkNickname)
                {
                    OnSuccess = e => { IsJoined = false; }
                });
            });
        }

        /// <summary>The remote's network breaks: the app's connections to it fail (Failed); it stays in the conference.</summary>
        public void DropLinks()
        {
            LocalServer.Post(() =>
            {
                foreach (var connection in LocalServer.ConnectionsTo(SessionId))
                {
                    connection.Fail(new Exception("The link to the remote peer broke."));
                }
            });
        }

        private void SendDescription(string userId, bool offer)
        {
            long version;
            lock (_Lock)
            {
                version = ++_SessionVersion;
            }
            // The SDP holds only an origin line with the session id and version, a session name,
            // one opus audio line and one VP8 video line. It has no ICE credentials and no DTLS
            // fingerprint, which a real WebRTC offer for UDP/TLS/RTP/SAVPF carries, so this
            // description can't be used to set up media.
            var description = new SessionDescription
            {
                IsOffer = offer,
                SessionId = SessionId,
                SessionVersion = version,
                TieBreaker = TieBreaker,
                Sdp = "v=0\r\no=- " + SessionId + " " + version + " IN IP4 127.0.0.1\r\ns=" + Name + "\r\nt=0 0\r\n"
                    + "m=audio 9 UDP/TLS/RTP/SAVPF 111\r\na=rtpmap:111 opus/48000/2\r\na=fmtp:111 useinbandfec=1\r\n"
                    + "m=video 9 UDP/TLS/RTP/SAVPF 96\r\na=rtpmap:96 VP8/90000\r\n"
            };
            Client.Publish(new PublishArgs(LocalServer.GetInstanceChannel(ConferenceChannel, userId), description.ToJson(), OfferAnswerTag));
        }

        private void Receive(JoinReceiveArgs e)
        {
            lock (_Lock)
            {
                _Received.Add(new Publication(e.Channel, e.DataJson, e.Tag, e.PublishingClient == null ? Guid.Empty : e.PublishingClient.ClientId, false));
            }
            if (e.Channel != InstanceChannel || e.PublishingUser == null || e.Tag != OfferAnswerTag)
            {
                return;
            }
            var userId = e.PublishingUser.UserId;
            var description = SessionDescription.FromJson(e.DataJson);
            if (description == null)
            {
                return;
            }
            if (description.IsOffer)
            {
                bool competing;
                lock (_Lock)
                {
                    competing = _PendingOffers.Contains(userId);
                }
                // Both sides offered at once: as in FM.IceLink.WebSync4, the greater tie-breaker keeps its offer and the other answers.
                if (competing && description.TieBreaker != null && TieBreaker.CompareTo(description.TieBreaker) > 0)
                {
                    return;
                }
                if (!AutoNegotiate)
                {
                    return;
                }
                lock (_Lock)
                {
                    _PendingOffers.Remove(userId);
                }
                SendDescription(userId, false);
                LinkUp(userId, description.SessionId);
            }
            else
            {
                bool expected;
                lock (_Lock)
                {
                    expected = _PendingOffers.Remove(userId);
                }
                if (expected)
                {
                    LinkUp(userId, description.SessionId);
                }
            }
        }

        /// <summary>
        /// A link counts as up as soon as one offer and one answer have crossed: on sending the
        /// answer, or on getting the answer to a pending offer. The peer publishes no candidates
        /// and makes no connectivity check, whereas a real IceLink connection connects only after
        /// candidates are exchanged and checked. So no media flows over a link made here.
        /// </summary>
        private void LinkUp(string userId, long remoteSessionId)
        {
            lock (_Lock)
            {
                _Links[userId] = remoteSessionId;
            }
            LocalServer.LinkActivity("link up " + Name + " <-> " + userId);
            var handler = OnLinkUp;
            if (handler != null)
            {
                handler(this, userId);
            }
        }

        private void LinkDown(string userId)
        {
            lock (_Lock)
            {
                if (!_Links.Remove(userId))
                {
                    return;
                }
            }
            LocalServer.LinkActivity("link down " + Name + " <-> " + userId);
            var handler = OnLinkDown;
            if (handler != null)
            {
                handler(this, userId);
            }
        }

        /// <summary>
        /// The link is matched by comparing the session id each link stored from the app's
        /// description with the ended connection's SessionId. If several links share that id, the
        /// last one found in the loop is the one taken down.
        /// </summary>
        internal void LocalConnectionEnded(Connection connection)
        {
            string userId = null;
            lock (_Lock)
            {
                foreach (var link in _Links)
                {
                    if (link.Value == connection.SessionId)
                    {
                        userId = link.Key;
                    }
                }
            }
            if (userId != null)
            {
                LinkDown(userId);
            }
        }
    }
}
