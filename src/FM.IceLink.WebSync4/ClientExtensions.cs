/*
 * Drives peer-connection signalling over a WebSync chat subscription. Joining subscribes the
 * client to the conference channel and to a private instance channel named after its InstanceId,
 * and the chat join, leave and receive callbacks drive connection setup. Connections come from the
 * caller's OnRemoteClient callback and are tracked in a per-join State, stored on the client as a
 * dynamic value keyed by the conference channel. Offers, answers and candidates are published as
 * JSON to the target peer's instance channel and routed back by tag. Renegotiation walks
 * connections recursively and parks those not yet ready until state-change handlers finish them.
 */
using System;
using System.Collections.Generic;

namespace FM.IceLink.WebSync4
{
    /// <summary>
    /// Represents the extensions for the WebSync client.
    /// </summary>
    public static class ClientExtensions
    {
        private const string JoinLeaveTag = "fm.icelink.websync";
        /// <summary>
        /// Nickname every instance joins under; the receive, user-join and user-leave handlers
        /// compare a remote user's nickname with it to tell peers running this signalling apart
        /// from other chat users.
        /// </summary>
        private const string UserNickname = "fm.icelink.websync";
        private const string UserIdKey = "fm.chat.userId";
        private const string UserNicknameKey = "fm.chat.userNickname";
        /// <summary>
        /// Publish tag on offer and answer JSON; the receive handler sends messages carrying it to
        /// ReceiveRemoteDescription.
        /// </summary>
        private const string OfferAnswerTag = "fm.icelink.websync.offeranswer";
        /// <summary>
        /// Publish tag on candidate JSON; the receive handler sends messages carrying it to
        /// ReceiveRemoteCandidate.
        /// </summary>
        private const string CandidateTag = "fm.icelink.websync.candidate";
        /// <summary>
        /// Dynamic-value key on a Connection holding the peer's user id, set when the caller's
        /// callback returns a connection; local candidates are not sent and renegotiation is
        /// rejected while it is unset.
        /// </summary>
        private const string RemoteUserId = "fm.icelink.remoteUserId";
        /// <summary>
        /// Dynamic-value key holding PendingRenegotiationProperties while a requested renegotiation
        /// waits for the connection to become ready; null means nothing is waiting.
        /// </summary>
        private const string PendingRenegotiationPromise = "fm.icelink.pendingRenegotiationPromise";
        /// <summary>
        /// Dynamic-value key whose presence, with any non-null value, lets ReconnectRemoteClient
        /// rebuild the connection; it is removed before each close this code starts and when a
        /// connection reaches Closed or Failed.
        /// </summary>
        private const string Retriable = "fm.icelink.retriableConnection";

		/// <summary>
		/// Static, so one lock serves every client and conference in the process; it keeps the
		/// stream-failure teardown and ReconnectRemoteClient from interleaving, so a reconnect
		/// cannot read Retriable while the teardown is clearing it.
		/// </summary>
		private static Object _ConnectionRetryLock = new Object();

        /// <summary>
        /// Builds the private channel a peer listens on: fixed prefix, then the conference channel,
        /// then a slash and the instance id. For conference "/conf" and id "abc" the result is
        /// "/fm.icelink.websync.instance/conf/abc"; no separator is added before the conference
        /// channel, so its own leading slash provides one. Publishing to another peer's id here
        /// addresses that peer alone.
        /// </summary>
        private static String GetInstanceChannel(String conferenceChannel, String clientId)
        {
            return "/fm.icelink.websync.instance"
                + conferenceChannel
                + "/" + clientId;
        }

        ///
        /// <summary>
        /// Joins the conference.
        /// </summary>
        /// <returns>The conference.</returns>
        /// <param name="client">WebSync client.</param>
        /// <param name="args">Arguments.</param>
        public static FM.WebSync.Client JoinConference(this FM.WebSync.Client client, JoinConferenceArgs args)
        {
            // Only the channel is checked; it is the key for the join state, so an empty one is
            // refused before anything is subscribed.
            if (String.IsNullOrEmpty(args.ConferenceChannel))
            {
                throw new Exception("Conference channel cannot be null.");
            }

            // A new State per join; the join args passed into ConnectionCollection come back as
            // Connections.JoinArgs, which later supply the OnRemoteClient callback and the channel
            // for renegotiation and reconnects.
            var state = new State()
            {
                Connections = new ConnectionCollection(args),
                UnlinkExistingOnUserJoin = args.UnlinkExistingOnUserJoin,
                UnlinkOnUserLeave = args.UnlinkOnUserLeave
            };

            // The handler reads the state stored at failure time rather than the one built above,
            // so it acts on whatever join is current for this channel and does nothing once the
            // channel was left or the join failed.
            client.OnStreamFailure += e =>
            {
            	lock (_ConnectionRetryLock)
            	{
	                var existingState = client.GetDynamicValue(args.ConferenceChannel) as State;
	                if (existingState != null)
	                {
	                	// Once this WebSync client encounters a stream failure, it will try forever
	                	// to get back online. Marking its connections as un-retriable will prevent
	                	// further retries on those connections.
	                    foreach (var existingConnection in existingState.Connections.Values)
	                    {
	                        // Removing the marker before Close means anything reacting to the
	                        // close, including a call to ReconnectRemoteClient, finds the
	                        // connection non-retriable.
	                        existingConnection.UnsetDynamicValue(Retriable);
	                        existingConnection.Close();
	                    }
	                }
            	}
            };

            return DoJoinConference(
                client,
                args,
                state);
        }

        ///
        /// <summary>
        /// Renegotiate a given connection.
        /// </summary>
        /// <returns>Empty Future.</returns>
        /// <param name="client">WebSync client.</param>
        /// <param name="conferenceChannel">Conference channel.</param>
        /// <param name="connection">Connection.</param>
        public static Future<Object> Renegotiate(this FM.WebSync.Client client, String conferenceChannel, Connection connection)
        {
            // The promise carries every later failure, but an empty channel throws synchronously
            // instead of rejecting it.
            var promise = new Promise<Object>();

            if (String.IsNullOrEmpty(conferenceChannel))
            {
                throw new Exception("Conference channel cannot be null.");
            }

            // Cast with as, so a stored value that is not a State counts the same as not joined.
            var state = client.GetDynamicValue(conferenceChannel) as State;
            // A missing state means the channel is not joined; the returned promise is rejected.
            DoRenegotiateConference(client, state, promise, new Connection[] { connection });

            // Settles with null once each collected offer has been published, or with an error.
            return promise;
        }

        /// <summary>
        /// Validates the state and starts the recursive walk at index 0, which settles the promise
        /// once the last connection has been visited or an exception stops it.
        /// </summary>
        private static void DoRenegotiateConference(FM.WebSync.Client client, State state, Promise<Object> promise, Connection[] connections)
        {
            if (state != null)
            {
                if (state.Connections == null)
                {
                    promise.Reject(new Exception("No connections exist. Cannot renegotiate"));

                    return;
                }

                // Taken from the stored join args, so offers go out under the channel the
                // connection was joined on.
                var channel = state.Connections.JoinArgs.ConferenceChannel;

                // One future per connection that was offered or parked as pending; connections
                // neither Connected nor Connecting add none, so they do not hold up the result.
                var individualPromises = new List<Future<SessionDescription>>();

                // A null element is not caught here; it throws inside RenegotiateConnection and
                // rejects the promise there.
                if (connections.Length == 0)
                {
                    promise.Reject(new Exception("No connections exist. Cannot renegotiate"));
                    return;
                }

                RenegotiateConnection(0, client, channel, promise, connections, individualPromises);
            }
            else
            {
                promise.Reject(new Exception("Conference channel is not joined. Cannot renegotiate"));
            }
        }

        // Chain-implementation using recursion for iterative async
        // processing.

        private static void ResolveNextConnection(int processed,
                                                  FM.WebSync.Client client,
                                                  String channel,
                                                  Promise<Object> promise,
                                                  Connection[] connections,
                                                  List<Future<SessionDescription>> individualPromises)
        {
            // processed is the index just handled; incrementing it picks the next one. For two
            // connections: index 0, then 1, then 2 reaches the end.
            processed++;

            if (processed >= connections.Length)
            {
                // Waits for immediate offers and parked renegotiations together; the descriptions
                // are discarded and the caller only learns success or the error All reports.
                PromiseBase<SessionDescription>.All(individualPromises.ToArray())
                    .Then((descriptions) =>
                    {
                        promise.Resolve(null);
                    })
                    .Fail((err) =>
                    {
                        promise.Reject(err);
                    });

                return;
            }

            // Each step is a nested synchronous call, so stack depth grows with the number of
            // connections visited, re-visits included.
            RenegotiateConnection(processed, client, channel, promise, connections, individualPromises);
        }

        /// <summary>
        /// Parks a renegotiation: the promise, client and channel are stored on the connection so
        /// ProcessReadyForRenegotiation can send the offer from a state-change event, and the
        /// promise joins the aggregate so the overall result waits for it.
        /// </summary>
        private static void PreparePendingRenegotiationPromise(Connection connection,
                                                               FM.WebSync.Client client,
                                                               String channel,
                                                               List<Future<SessionDescription>> individualPromises,
                                                               int processed)
        {
            var pending = new Promise<SessionDescription>();
            // A connection holds at most one pending entry; a second call replaces the first.
            connection.SetDynamicValue(PendingRenegotiationPromise, new PendingRenegotiationProperties(pending, client, channel));

            individualPromises.Add(pending);
        }

        /// <summary>
        /// Handles one connection and hands on to ResolveNextConnection: Connected and Stable sends
        /// an offer now, Connected but mid-negotiation or still Connecting is parked until ready,
        /// and any other state adds nothing.
        /// </summary>
        private static void RenegotiateConnection(int processed,
                                                  FM.WebSync.Client client,
                                                  String channel,
                                                  Promise<Object> promise,
                                                  Connection[] connections,
                                                  List<Future<SessionDescription>> individualPromises)
        {
            try
            {
                // ResolveNextConnection stops before processed passes the last index, so this read
                // stays in range.
                var connection = connections[processed];

                if (connection.State == ConnectionState.Connected)
                {
                    if (connection.SignallingState == SignallingState.Stable)
                    {
                        // Dropping any parked entry stops a later Stable or Connected event from
                        // sending a second offer for this request.
                        connection.SetDynamicValue(PendingRenegotiationPromise, null);

                        var remoteUserId = connection.GetDynamicValue(RemoteUserId) as String;

                        if (remoteUserId != null)
                        {
                            // The returned promise resolves once the offer is published to the
                            // peer's instance channel.
                            individualPromises.Add(CreateAndSendOffer(connection, client, channel, remoteUserId));
                        }
                        else
                        {
                            // An already-rejected future makes the aggregate fail rather than wait
                            // on something nothing will settle.
                            var rejected = new Promise<SessionDescription>();
                            rejected.Reject(new Exception("Remote User ID is not set for connection on renegotiation. Cannot signal."));
                            individualPromises.Add(rejected);
                        }
                    }
                    else
                    {
                        // Connection is not stable. Set it to be processed later.
                        PreparePendingRenegotiationPromise(connection, client, channel, individualPromises, processed);

                        // Now that we've deferred renegotiation, safe-check the SignallingState
                        // is still the state we expect it to be. This is to avoid a possible
                        // race condition if the SignallingState has changed since we started
                        // deferring promise set-up.
                        if (connection.SignallingState == SignallingState.Stable)
                        {
                            // Signalling state changed since we started deferring pending renegotiation up -
                            // it is ready for renegotiation now. Since we presumably missed that state change
                            // and did not invoke the negotiation callback, we're going to decrement the
                            // counter to process this connection again and renegotiate appropriately on the
                            // next pass.
                            connection.SetDynamicValue(PendingRenegotiationPromise, null);
                            // Stepping back one means ResolveNextConnection's increment lands on
                            // this same index again. On that pass the connection is Stable, so it
                            // takes the immediate-offer branch. The pending promise just added to
                            // individualPromises is taken out again, as nothing would resolve it.
                            individualPromises.RemoveAt(individualPromises.Count - 1);
                            processed--;
                        }
                    }
                }
                else if (connection.State == ConnectionState.Connecting)
                {
                    // Connection state not yet connected but still connecting. Set the promise to be
                    // processed later.
                    PreparePendingRenegotiationPromise(connection, client, channel, individualPromises, processed);

                    // And once again safe-check the state...
                    if (connection.State == ConnectionState.Connected)
                    {
                        // ...and you guessed it, we might be a little late on setting up the pending promise.
                        // Decrement the counter to process this connection again on the next pass.
                        connection.SetDynamicValue(PendingRenegotiationPromise, null);
                        // Same re-visit as in the Stable case above: the index is processed again
                        // as Connected, and the pending promise just queued is taken out again.
                        individualPromises.RemoveAt(individualPromises.Count - 1);
                        // If the signalling state is not Stable on that second pass, the
                        // connection is parked again, this time under the Stable wait.
                        processed--;
                    }
                }
                // else the connection must not be in an operational state.
                // Resolve this promise regardless so we don't hang everything.

                ResolveNextConnection(
                    processed,
                    client,
                    channel,
                    promise,
                    connections,
                    individualPromises);
            }
            catch (Exception ex)
            {
                // Any exception stops the walk and rejects the overall promise; the innermost
                // frame catches it, so outer frames return normally.
                promise.Reject(ex);
            }
        }

        /// <summary>
        /// Runs from both the Stable signalling event and the Connected state event hooked in
        /// GetAndCacheConnection; whichever fires first with an entry present takes it, and the
        /// other then finds null and does nothing.
        /// </summary>
        private static void ProcessReadyForRenegotiation(Connection connection)
        {
            var pending = connection.GetDynamicValue(PendingRenegotiationPromise);

            if (pending != null)
            {
                var pendingProperties = (PendingRenegotiationProperties)pending;
                // Cleared before the offer goes out, so a second event during sending cannot start
                // a duplicate.
                connection.SetDynamicValue(PendingRenegotiationPromise, null);

                var remoteUserId = connection.GetDynamicValue(RemoteUserId) as String;

                if (remoteUserId != null)
                {
                    // Passing the parked promise makes the aggregate in ResolveNextConnection
                    // complete when this offer is published.
                    CreateAndSendOffer(
                        connection,
                        pendingProperties.Client,
                        pendingProperties.Channel,
                        remoteUserId,
                        pendingProperties.PendingPromise);
                }
                else
                {
                    // Rejecting keeps the aggregate from waiting on a connection that cannot
                    // signal.
                    pendingProperties.PendingPromise.Reject(new Exception("Remote User ID is not set for connection on renegotiation. Cannot signal."));
                }
            }
        }

        /// <summary>
        /// Wires the join in order: the local-candidate hook, the stored state, chat join args for
        /// both channels with their callbacks, then the join request. Exceptions while building
        /// them reach the caller.
        /// </summary>
        private static FM.WebSync.Client DoJoinConference(FM.WebSync.Client client, JoinConferenceArgs args, State state)
        {
            try
            {
                // The instance id serves as both the user id and the instance channel suffix, so
                // the UserId other peers see is exactly the id they publish to.
                var userId = client.InstanceId.ToString();
                var instanceChannel = GetInstanceChannel(args.ConferenceChannel, userId);

                // Candidates are sent only once the connection knows its peer, and ones already
                // marked Dispatched are skipped; they go to the peer's instance channel on this
                // conference.
                state.Connections.OnLocalCandidate += (connection, localCandidate) =>
                {
                    var userIdObject = connection.GetDynamicValue(RemoteUserId);
                    if (userIdObject != null)
                    {
                        if (!localCandidate.Dispatched)
                        {
                            SendLocalCandidate(client, args.ConferenceChannel, (String)userIdObject, localCandidate);
                        }
                    }
                };

                // Stored before joining so the callbacks, Renegotiate and the stream-failure
                // handler can find it as soon as events arrive; the failure callback removes it
                // again.
                client.SetDynamicValue(args.ConferenceChannel, state);
                // One join subscribes to the conference channel and this instance's private
                // channel, under the shared nickname that marks this client as a peer.
                var joinArgs = new WebSync.Chat.JoinArgs(new string[] {
                    args.ConferenceChannel, // conference channel
                    instanceChannel // instance channel
                }, UserNickname)
                {
                    UserId = userId,
                    UserNickname = UserNickname,
                    RequestUrl = args.RequestUrl,
                    Synchronous = args.Synchronous
                };
                // The caller's dynamic properties travel with the join request unchanged.
                joinArgs.DynamicProperties = args.DynamicProperties;

                // Removing the state makes Renegotiate report the channel as not joined and
                // LeaveConference take its no-state path.
                joinArgs.OnFailure = e =>
                {
                    client.UnsetDynamicValue(args.ConferenceChannel);
                    RaiseJoinFailure(args, e, args.ConferenceChannel);
                };

                joinArgs.OnSuccess = e =>
                {
                    // The users list from the join result is passed to the caller's success
                    // callback unchanged.
                    RaiseJoinSuccess(args, e, args.ConferenceChannel, e.Users);
                };

                // Routes each incoming message: anything on the conference channel goes to the
                // caller; on other channels, offers, answers and candidates from peers are
                // consumed here and everything else goes to the caller. A message without
                // publisher details is dropped with an error log.
                joinArgs.OnReceive = e =>
                {
                    try
                    {
                        var publishingUser = e.PublishingUser;
                        if (publishingUser == null)
                        {
                            throw new Exception("Publishing user is null.");
                        }
                        var publishingClient = e.PublishingClient;
                        if (publishingClient == null)
                        {
                            throw new Exception("Publishing client is null.");
                        }

                        var remoteUserId = publishingUser.UserId;
                        var remoteBoundRecords = publishingClient.BoundRecords;

                        // Conference-channel data is application data even when a peer sent it, so
                        // it is never treated as signalling.
                        if (e.Channel == args.ConferenceChannel)
                        {
                            RaiseJoinReceive(
                                args,
                                e,
                                e.Channel,
                                remoteUserId,
                                remoteBoundRecords);
                            return;
                        }
                        else if (publishingUser.UserNickname == UserNickname)
                        {
                            // Only the two signalling tags are handled internally; a peer's
                            // message with any other tag is passed on.
                            if (e.Tag == OfferAnswerTag)
                            {
                                ReceiveRemoteDescription(e, state, remoteUserId, remoteBoundRecords, client, args.ConferenceChannel);
                            }
                            else if (e.Tag == CandidateTag)
                            {
                                ReceiveRemoteCandidate(e, state, remoteUserId, remoteBoundRecords);
                            }
                            else
                            {
                                RaiseJoinReceive(
                                    args,
                                    e,
                                    e.Channel,
                                    remoteUserId,
                                    remoteBoundRecords);
                            }
                            return;
                        }

                        // Reached for non-conference messages from users without the peer
                        // nickname.
                        RaiseJoinReceive(
                            args,
                            e,
                            e.Channel,
                            remoteUserId,
                            remoteBoundRecords);
                    }
                    catch (Exception ex)
                    {
                        // Errors are logged and not rethrown, so one bad message does not
                        // propagate into the chat client's receive path.
                        Log.Error("Unexpected exception in receive handler.", ex);
                    }
                };

                // A member already in the conference makes the offer to each peer that joins,
                // while the newcomer waits. Example: with A present, B joins; A creates a
                // connection and publishes an offer to B's instance channel, and B's receive
                // handler creates its own connection and answers.
                joinArgs.OnUserJoin = e =>
                {
                    try
                    {
                        var remoteUserId = e.JoinedUser.UserId;
                        var remoteBoundRecords = e.JoinedUser.BoundRecords;
                        if (e.JoinedUser.UserNickname == UserNickname)
                        {
                            // With UnlinkExistingOnUserJoin the old connection is closed and
                            // replaced; otherwise the existing one is kept and no offer is sent.
                            Connection connection = state.Connections.GetByRemoteUserId(remoteUserId);
                            if (connection != null)
                            {
                                if (state.UnlinkExistingOnUserJoin)
                                {
                                    // Unset before Close so the closed connection is not
                                    // reconnected.
                                    connection.UnsetDynamicValue(Retriable);
                                    connection.Close();
                                }
                                else
                                {
                                    // Connection already exists - nothing to do
                                    return;
                                }
                            }

                            // The PeerClient carries the state so GetAndCacheConnection can reach
                            // the join args and the collection; a null result means the caller's
                            // callback declined or failed, and no offer is made.
                            connection = GetAndCacheConnection(new PeerClient(remoteUserId, remoteBoundRecords, state));
                            if (connection != null)
                            {
                                CreateAndSendOffer(connection, client, args.ConferenceChannel, remoteUserId);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        Log.Error("Unexpected exception in user-join handler.", ex);
                    }
                };

                // A leaving peer's connection is closed only when UnlinkOnUserLeave is set;
                // otherwise it stays until it closes by itself.
                joinArgs.OnUserLeave = e =>
                {
                    try
                    {
                        var remoteUserId = e.LeftUser.UserId;
                        if (e.LeftUser.UserNickname == UserNickname)
                        {
                            if (state.UnlinkOnUserLeave)
                            {
                                Connection connection = state.Connections.GetByRemoteUserId(remoteUserId);
                                if (connection != null)
                                {
                                    connection.UnsetDynamicValue(Retriable);
                                    connection.Close();
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        Log.Error("Unexpected exception in user-leave handler.", ex);
                    }
                };

                var chatClientArgs = joinArgs;
                // Extension values on the conference args are copied onto the chat join args
                // before joining.
                chatClientArgs.CopyExtensions(args);
                WebSync.Chat.ClientExtensions.Join(client, chatClientArgs);

                // The join outcome reaches the caller through the OnSuccess and OnFailure
                // callbacks, not through the return value.
                return client;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Starts an offer with its own fresh promise; used for joins, reconnects and immediate
        /// renegotiations.
        /// </summary>
        private static Promise<SessionDescription> CreateAndSendOffer(Connection connection, FM.WebSync.Client client, String channel, String userId)
        {
            var promise = new Promise<SessionDescription>();
            return CreateAndSendOffer(connection, client, channel, userId, promise);
        }

        /// <summary>
        /// Creates an offer, sets it as the local description, then publishes it to the peer's
        /// instance channel. The first two failure handlers only log; the promise is rejected only
        /// from the last step's failure handler, and it resolves once publishing succeeds.
        /// </summary>
        private static Promise<SessionDescription> CreateAndSendOffer(Connection connection, FM.WebSync.Client client, String channel, String userId, Promise<SessionDescription> promise)
        {
            connection.CreateOffer()
            .Then(offer => connection.SetLocalDescription(offer), e => Log.Error(String.Format("Could not create local offer: {0}", e.Message), e))
            .Then(localDescription => SendLocalDescription(client, channel, userId, localDescription, new Promise<SessionDescription>()), e => Log.Error(String.Format("Could not set local offer: {0}", e.Message), e))
            .Then(localDescription =>
            {
				// Resolved with null rather than the description; every caller uses it only as a
				// completion signal.
				promise.Resolve(null);
            }, e =>
            {
                Log.Error(String.Format("Could not send local offer: {0}", e.Message), e);
                promise.Reject(e);
            });

            return promise;
        }

        /// <summary>
        /// Publishes a local offer or answer as JSON to the peer's instance channel under the
        /// offer-answer tag. The promise resolves with the description after the publish succeeds,
        /// and is rejected from the failure callback or at once if Publish throws.
        /// </summary>
        private static Future<SessionDescription> SendLocalDescription(FM.WebSync.Client client, String conferenceChannel, String userId, SessionDescription localDescription, Promise<SessionDescription> promise)
        {
            try
            {
                client.Publish(new WebSync.PublishArgs(
                    GetInstanceChannel(conferenceChannel, userId),
                    localDescription.ToJson(),
                    OfferAnswerTag)
                {
                    OnFailure = e =>
                    {
                        Log.Error(String.Format("{0}: Could not publish local description.", conferenceChannel), e.Exception);
                        promise.Reject(e.Exception);
                    },
                    OnSuccess = e =>
                    {
                        promise.Resolve(localDescription);
                    }
                });
            }
            catch (Exception ex)
            {
                Log.Error(String.Format("{0}: Could not publish local description.", conferenceChannel), ex);
                promise.Reject(ex);
            }

            return promise;
        }

        /// <summary>
        /// Candidates are published without waiting for a result; publish failures are only logged,
        /// while a synchronous exception is rethrown into the local-candidate handler.
        /// </summary>
        private static void SendLocalCandidate(FM.WebSync.Client client, String conferenceChannel, String userId, Candidate localCandidate)
        {
            try
            {
                client.Publish(new WebSync.PublishArgs(
                    GetInstanceChannel(conferenceChannel, userId),
                    localCandidate.ToJson(),
                    CandidateTag)
                {
                    OnFailure = e =>
                    {
                        Log.Error(String.Format("{0}: Could not publish local candidate.", conferenceChannel), e.Exception);
                    }
                });
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Applies a peer's offer or answer to that peer's connection and returns whether it was
        /// acted on. Offers may create, replace or ignore a connection depending on session id and
        /// version; answers need an existing connection.
        /// </summary>
        private static Boolean ReceiveRemoteDescription(WebSync.SubscribeReceiveArgs e, State state, String userId, Dictionary<String, WebSync.Record> boundRecords, FM.WebSync.Client client, String conferenceChannel)
        {
            // Unparseable JSON is logged with the raw payload and dropped.
            var remoteDescription = SessionDescription.FromJson(e.DataJson);
            if (remoteDescription == null)
            {
                Log.Error(String.Format("{0}: Could not parse remote description: {1}", userId, e.DataJson));
                return false;
            }

            var connections = state.Connections;
            var connection = connections.GetByRemoteUserId(userId);
            // Offers go through session checks and collision handling; anything else is applied as
            // an answer.
            if (remoteDescription.IsOffer)
            {
                var incomingSessionId = remoteDescription.SessionId;
                var incomingSessionVersion = remoteDescription.SessionVersion;

                var newConnection = connection == null;

                if (!newConnection)
                {
                    // If connection exists, and the session ID is new, this is
                    // a reconnect request. Re-establish the connection.
                    var existingSessionId = connection.RemoteDescription != null ? connection.RemoteDescription.SessionId : -1;
                    // -1 marks a connection with no remote description yet, so neither check below
                    // applies and the offer is applied to it.
                    var existingSessionVersion = connection.RemoteDescription != null ? connection.RemoteDescription.SessionVersion : -1;
                    // Example with a current remote description of id 100, version 2: an offer
                    // with id 200 closes and rebuilds the connection; id 100 with version 2 or
                    // lower is dropped as stale; id 100 with version 3 renegotiates on the
                    // existing connection.
                    if (existingSessionId != -1 && existingSessionId != incomingSessionId)
                    {
                        Log.Debug(String.Format(
                            "Received remote session description with id {0} and version {1}. "
                            + "Current remote description has id {2} and version {3}. "
                            + "This is re-connection request. Shutting down existing connection.",
                            incomingSessionId.ToString(),
                            incomingSessionVersion.ToString(),
                            existingSessionId.ToString(),
                            existingSessionVersion.ToString()));

                        // Marked non-retriable before closing, so the replaced connection is not
                        // reconnected.
                        connection.UnsetDynamicValue(Retriable);
                        connection.Close();
                        connection = null;
                        newConnection = true;
                    }
                    else if (existingSessionVersion != -1 && existingSessionVersion >= incomingSessionVersion)
                    {
                        // Reached only when the session id matches, so this compares versions
                        // within one session.
                        Log.Debug(String.Format(
                            "Received remote SDP description with id {0} and version {1}. "
                            + "Current remote description has id {2} and version {3}. "
                            + "Discarding stale request.",
                            incomingSessionId.ToString(),
                            incomingSessionVersion.ToString(),
                            existingSessionId.ToString(),
                            existingSessionVersion.ToString()));

                        return false;
                    }
                }

                if (newConnection)
                {
                    // A new connection comes from the caller's callback; if it declines, the offer
                    // is not answered.
                    connection = GetAndCacheConnection(new PeerClient(userId, boundRecords, state));
                }

                if (connection != null)
                {
                    // HaveLocalOffer means this side has already sent its own offer and awaits the
                    // answer, so the two offers collide.
                    var competingOffer = connection.SignallingState == SignallingState.HaveLocalOffer;
                    AcceptOfferCreateAnswerAndSend(
                        connection,
                        client,
                        remoteDescription,
                        userId,
                        conferenceChannel,
                        competingOffer,
                        boundRecords,
                        state);
                    return true;
                }
                else
                {
                    return false;
                }
            }
            else
            {
                // An answer for an unknown peer has nothing to complete and is dropped.
                if (connection == null)
                {
                    Log.Error(
                        String.Format("Answer from user {0} received, but connection does not exist: {1}",
                        userId,
                        e.DataJson));
                    return false;
                }

                // Offer/Answer resolved with new remote session
                AcceptAnswer(connection, remoteDescription);
                return true;
            }
        }

        /// <summary>
        /// Decides who answers when both sides sent offers, then answers. Each side compares the
        /// same two tie breakers, so the side whose own tie breaker compares greater keeps its
        /// offer and ignores the incoming one, while the other side closes its connection and
        /// answers on a fresh one.
        /// </summary>
        private static void AcceptOfferCreateAnswerAndSend(Connection connection, FM.WebSync.Client client, SessionDescription remoteDescription, String userId, String channel, Boolean competingOffer, Dictionary<String, WebSync.Record> boundRecords, State state)
        {
            if (competingOffer)
            {
                if (remoteDescription.TieBreaker != null && connection.TieBreaker != null)
                {
                    if (connection.TieBreaker.CompareTo(remoteDescription.TieBreaker) > 0)
                    {
                        Log.Debug("Received competing offer, but won the tie breaker.");
                        // The winner does nothing more; its offer stays outstanding and the peer
                        // answers it.
                        return;
                    }
                    else
                    {
                        Log.Debug("Competing offer detected. Switching to answering role...");

                        // The losing connection is made non-retriable and closed; its Closed
                        // handler removes it from the collection, and a new connection takes the
                        // answering role.
                        connection.UnsetDynamicValue(Retriable);
                        connection.Close();

                        CreateNewConnectionAndSend(userId, boundRecords, state, remoteDescription, client, channel);
                    }
                }
                else
                {
                    // The message only names, for the log, which tie breaker was absent.
                    var msg = "";
                    var remoteTieBreakerNull = remoteDescription.TieBreaker == null;
                    var localTieBreakerNull = connection.TieBreaker == null;
                    if (remoteTieBreakerNull && localTieBreakerNull)
                    {
                        msg = "remote and local tiebreakers are ";
                    }
                    else if (remoteTieBreakerNull)
                    {
                        msg = "remote tiebreaker is ";
                    }
                    else
                    {
                        msg = "local tiebreaker is ";
                    }

                    Log.Error(String.Format("Received competing offer, but {0} null. Cannot resolve conflict. Will assume answering role.", msg));

                    // Without both tie breakers this side yields, just as when it loses the
                    // comparison.
                    connection.UnsetDynamicValue(Retriable);
                    connection.Close();

                    CreateNewConnectionAndSend(userId, boundRecords, state, remoteDescription, client, channel);
                }
            }
            else
            {
                // With no collision the offer is answered on the connection found or created
                // above.
                SetRemoteDescription(connection, remoteDescription, client, channel, userId);
            }
        }

        /// <summary>
        /// Sets the remote offer, creates and sets an answer, then publishes it to the peer; each
        /// step's failure is only logged and nothing is returned, so callers cannot observe the
        /// outcome.
        /// </summary>
        private static void SetRemoteDescription(Connection connection, SessionDescription remoteDescription, FM.WebSync.Client client, String channel, String userId)
        {
            connection.SetRemoteDescription(remoteDescription)
            .Then(offer => connection.CreateAnswer(), e => Log.Error("Could not set remote offer."))
            .Then(answer => connection.SetLocalDescription(answer), e => Log.Error("Could not create local answer.", e))
            .Then(localDescription => SendLocalDescription(client, channel, userId, localDescription, new Promise<SessionDescription>()), e => Log.Error("Could not set local answer.", e));
        }

        /// <summary>
        /// Builds a connection for the answering role after the old one was closed; if the callback
        /// declines, the offer goes unanswered.
        /// </summary>
        private static void CreateNewConnectionAndSend(String userId, Dictionary<String, WebSync.Record> boundRecords, State state, SessionDescription remoteDescription, FM.WebSync.Client client, String channel)
        {
            var connection = GetAndCacheConnection(new PeerClient(userId, boundRecords, state));
            if (connection != null)
            {
                SetRemoteDescription(connection, remoteDescription, client, channel, userId);
            }
        }

        /// <summary>
        /// Completes an exchange this side started; success needs nothing more and failures are
        /// only logged.
        /// </summary>
        private static void AcceptAnswer(Connection connection, SessionDescription remoteDescription)
        {
            connection.SetRemoteDescription(remoteDescription)
            .Then(answer =>
            {
                return;
            }, e => Log.Error("Could not set remote answer.", e));
        }

        /// <summary>
        /// Adds a peer's candidate to that peer's connection. If none exists yet, as when a
        /// candidate arrives before its offer, one is created here; the later offer then finds it
        /// with no remote description and is applied to it.
        /// </summary>
        private static Boolean ReceiveRemoteCandidate(WebSync.SubscribeReceiveArgs e, State state, String userId, Dictionary<String, WebSync.Record> boundRecords)
        {
            var connections = state.Connections;
            var remoteCandidate = Candidate.FromJson(e.DataJson);
            if (remoteCandidate == null)
            {
                Log.Error(String.Format("{0}: Could not parse remote candidate: {1}", userId, e.DataJson));
                return false;
            }

            var connection = connections.GetByRemoteUserId(userId);
            if (connection == null)
            {
                connection = GetAndCacheConnection(new PeerClient(userId, boundRecords, state));
            }

            if (connection != null)
            {
                // Returns true once the add is started; a later failure is only logged.
                connection.AddRemoteCandidate(remoteCandidate)
                    .Fail((ex) =>
                    {
                        Log.Error("Could not add remote candidate.", ex);
                    });

                return true;
            }
            else
            {
                return false;
            }
        }

        ///
        /// <summary>
        /// Leaves the conference.
        /// </summary>
        /// <returns>The conference.</returns>
        /// <param name="client">WebSync client.</param>
        /// <param name="args">Arguments.</param>
        public static FM.WebSync.Client LeaveConference(this FM.WebSync.Client client, LeaveConferenceArgs args)
        {
            // Only the channel is validated; a null client is allowed and treated as not joined.
            if (String.IsNullOrEmpty(args.ConferenceChannel))
            {
                throw new Exception("Conference channel cannot be null.");
            }

            // With a null client or no stored state, DoLeaveConference reports success without
            // contacting the server.
            var state = (client == null) ? null : (client.GetDynamicValue(args.ConferenceChannel) as State);

            return DoLeaveConference(
                client,
                args,
                state);
        }

        private static FM.WebSync.Client DoLeaveConference(FM.WebSync.Client client, LeaveConferenceArgs args, State state)
        {
            try
            {
                // Not joined, or the join failed: success is raised with fresh args, since there
                // is no server response to copy from.
                if (state == null)
                {
                    var successArgs = new FM.WebSync.Chat.LeaveSuccessArgs
                    {
                        Client = client,
                        DynamicProperties = args.DynamicProperties
                    };
                    successArgs.CopyExtensions(args);

                    RaiseLeaveSuccess(
                        args,
                        successArgs,
                        args.ConferenceChannel);

                    return client;
                }

                // Kept on the state because the success callback reads it later.
                state.UnlinkAllOnLeaveSuccess = args.UnlinkAllOnSuccess;

                // Leave builds the instance channel from InstanceId, as join does.
                var userId = client.InstanceId.ToString();
                var instanceChannel = GetInstanceChannel(args.ConferenceChannel, userId);

                // Leaves both channels subscribed by the join, under the same nickname.
                var leaveArgs = new WebSync.Chat.LeaveArgs(new string[] {
                    args.ConferenceChannel, // conference channel
                    instanceChannel // instance channel
                }, UserNickname)
                {
                    RequestUrl = args.RequestUrl,
                    Synchronous = args.Synchronous
                };
                leaveArgs.DynamicProperties = args.DynamicProperties;
                // On failure the state stays stored, so the connections remain tracked and
                // reachable.
                leaveArgs.OnFailure = e =>
                {
                    RaiseLeaveFailure(args, e, args.ConferenceChannel);
                };
                leaveArgs.OnSuccess = e =>
                {
                    // The state is removed first, so Renegotiate and the stream-failure handler no
                    // longer find this channel.
                    client.UnsetDynamicValue(args.ConferenceChannel);

                    if (state.UnlinkAllOnLeaveSuccess)
                    {
                        // Connections are closed only when UnlinkAllOnSuccess was set; each is
                        // marked non-retriable first so none is reconnected.
                        foreach (var connection in state.Connections.Values)
                        {
                            connection.UnsetDynamicValue(Retriable);
                            connection.Close();
                        }
                    }

                    RaiseLeaveSuccess(args, e, args.ConferenceChannel);
                };

                var chatClientArgs = leaveArgs;
                chatClientArgs.CopyExtensions(args);
                WebSync.Chat.ClientExtensions.Leave(client, chatClientArgs);
                return client;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        ///
        /// <summary>
        /// Raises the JoinReceive event.
        /// </summary>
        /// <param name="args">Arguments.</param>
        /// <param name="e">E.</param>
        private static void RaiseJoinReceive(JoinConferenceArgs args, WebSync.BaseReceiveArgs e, String channel, String remoteUserId, Dictionary<String, WebSync.Record> remoteBoundRecords)
        {
            // Wraps the chat receive data in conference receive args with the publisher as a
            // PeerClient; an exception from the caller's callback is rethrown to the receive
            // handler, which logs it.
            try
            {
                if (args.OnReceive != null)
                {
                    var receiveArgs = new JoinConferenceReceiveArgs(channel, e.DataJson, e.DataBytes, e.ConnectionType, e.ReconnectAfter)
                    {
                        _PublishingPeer = new PeerClient(remoteUserId, remoteBoundRecords),
                        Client = e.Client,
                        Timestamp = e.Timestamp,
                        DynamicProperties = e.DynamicProperties
                    };
                    receiveArgs.CopyExtensions(e);
                    args.OnReceive(receiveArgs);
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        ///
        /// <summary>
        /// Raises the JoinSuccess event.
        /// </summary>
        /// <param name="args">Arguments.</param>
        /// <param name="e">E.</param>
        private static void RaiseJoinSuccess(JoinConferenceArgs args, WebSync.BaseSuccessArgs e, String conferenceChannel, WebSync.Chat.ChatUser[] users)
        {
            // Builds success args carrying the channel and joined users; an exception from the
            // caller's callback is logged and kept from the chat client.
            try
            {
                if (args.OnSuccess != null)
                {
                    var successArgs = new JoinConferenceSuccessArgs
                    {
                        _ConferenceChannel = conferenceChannel,
                        _Users = users,
                        Client = e.Client,
                        Timestamp = e.Timestamp,
                        DynamicProperties = e.DynamicProperties
                    };
                    successArgs.CopyExtensions(e);
                    try
                    {
                        args.OnSuccess(successArgs);
                    }
                    catch (Exception ex)
                    {
                        Unhandled.LogException(ex, "Client -> JoinConference -> OnSuccess");
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        ///
        /// <summary>
        /// Raises the FailJoin event.
        /// </summary>
        /// <param name="args">Arguments.</param>
        /// <param name="e">E.</param>
        private static void RaiseJoinFailure(JoinConferenceArgs args, WebSync.BaseFailureArgs e, String conferenceChannel)
        {
            // Forwards the chat join error to the caller; an exception from the caller's callback
            // is logged, not propagated.
            try
            {
                if (args.OnFailure != null)
                {
                    var failureArgs = new JoinConferenceFailureArgs
                    {
                        _ConferenceChannel = conferenceChannel,
                        Client = e.Client,
                        Exception = e.Exception,
                        Timestamp = e.Timestamp,
                        DynamicProperties = e.DynamicProperties
                    };
                    failureArgs.CopyExtensions(e);
                    try
                    {
                        args.OnFailure(failureArgs);
                    }
                    catch (Exception ex)
                    {
                        Unhandled.LogException(ex, "Client -> JoinConference -> OnFailure");
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        ///
        /// <summary>
        /// Raises the LeaveSuccess event.
        /// </summary>
        /// <param name="args">Arguments.</param>
        /// <param name="e">E.</param>
        private static void RaiseLeaveSuccess(LeaveConferenceArgs args, WebSync.BaseSuccessArgs e, String conferenceChannel)
        {
            // Used both for a real leave response and for the no-state shortcut in
            // DoLeaveConference.
            try
            {
                if (args.OnSuccess != null)
                {
                    var successArgs = new LeaveConferenceSuccessArgs
                    {
                        _ConferenceChannel = conferenceChannel,
                        Client = e.Client,
                        Timestamp = e.Timestamp,
                        DynamicProperties = e.DynamicProperties
                    };
                    successArgs.CopyExtensions(e);
                    try
                    {
                        args.OnSuccess(successArgs);
                    }
                    catch (Exception ex)
                    {
                        Unhandled.LogException(ex, "Client -> LeaveConference -> OnSuccess");
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        ///
        /// <summary>
        /// Raises the FailLeave event.
        /// </summary>
        /// <param name="args">Arguments.</param>
        /// <param name="e">E.</param>
        private static void RaiseLeaveFailure(LeaveConferenceArgs args, WebSync.BaseFailureArgs e, String conferenceChannel)
        {
            // Forwards the chat leave error to the caller; an exception from the caller's callback
            // is logged, not propagated.
            try
            {
                if (args.OnFailure != null)
                {
                    var failureArgs = new LeaveConferenceFailureArgs
                    {
                        _ConferenceChannel = conferenceChannel,
                        Client = e.Client,
                        Exception = e.Exception,
                        Timestamp = e.Timestamp,
                        DynamicProperties = e.DynamicProperties
                    };
                    failureArgs.CopyExtensions(e);
                    try
                    {
                        args.OnFailure(failureArgs);
                    }
                    catch (Exception ex)
                    {
                        Unhandled.LogException(ex, "Client -> LeaveConference -> OnFailure");
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

		/// <summary>
		/// Sets up a connection and sends it to a remote client to re-establish
		/// failed communications. This is useful when a given WebSync client
		/// encounters a non-WebScoket failure (and maybe can no longer communicated).
		/// It simply offers an explicit call to do so in lieu of the regular connection
		/// handling to attempt an automatic reconnect.
		/// </summary>
		/// <param name="client">WebSync client calling method - this is not the remote client.</param>
		/// <param name="remoteClient">The remote client to try to reconnect to.</param>
		/// <param name="failedConnection">The failed connection - this must be provided to ensure automatic reconnects for this connection
		/// are turned off. The OnRemoteClient callback function on sets up a new connection, so the caller of
		/// this method must always provide the connection that requires the reconnection.</param>
		public static void ReconnectRemoteClient(this FM.WebSync.Client client, PeerClient remoteClient, Connection failedConnection)
        {
			// Holding the lock keeps the Retriable check and the new offer from overlapping a
			// stream-failure teardown running on another thread.
			lock (_ConnectionRetryLock) 
            {
	            // The GetAndCacheConnection handler removes Retriable when the connection reaches
	            // Closed or Failed, and teardown paths remove it before closing, so this passes
	            // only while neither has happened.
	            if (failedConnection != null && failedConnection.GetDynamicValue(Retriable) != null)
	            {
	                // A peer without state cannot be rebuilt, because the state supplies the join
	                // args and the collection.
	                Connection connection = remoteClient.State != null ? GetAndCacheConnection(remoteClient) : null;
	                if (connection != null)
	                {
	                    if (remoteClient.State != null)
	                    {
	                        // Channel and callback come from the state, and the offer goes to the
	                        // peer's InstanceId, which is its instance channel suffix.
	                        var channel = remoteClient.State.Connections.JoinArgs.ConferenceChannel;
	                        CreateAndSendOffer(connection, client, channel, remoteClient.InstanceId);
	                    }
	                    else
	                    {
	                        Log.Error("Cannot reconnect remote client. Null state.");
	                    }
	                }
	                else
	                {
	                    // This branch is reached when the peer has no state, or OnRemoteClient
	                    // returns null or throws, and not only after a stream failure.
	                    Log.Debug(String.Format("Will not reconnect connection {0} because associated websync client encountered stream failure.", failedConnection.Id));
	                }
	            }
			}
        }

        /// <summary>
        /// Gets a connection from the caller's callback, hooks its events, and adds it to the
        /// state's collection only after both handlers are attached. A declined or failed callback
        /// returns null and caches nothing.
        /// </summary>
        private static Connection GetAndCacheConnection(PeerClient remoteClient)
        {
            var state = remoteClient.State;

            // Raise event/invoke callback to generate connection
            Connection connection = RaiseJoinRemoteClient(
                state.Connections.JoinArgs,
                remoteClient,
                remoteClient.InstanceId);

            // Most likely someone wants to process connections manually - bail out
            if (connection == null)
            {
                return null;
            }

            // Hook-up connection to renegotiate when it is complete and can do so
            connection.OnSignallingStateChange += c =>
            {
                // Stable signalling completes any renegotiation parked while an exchange was in
                // progress.
                if (c.SignallingState == SignallingState.Stable)
                {
                    ProcessReadyForRenegotiation(c);
                }
            };

            connection.OnStateChange += c =>
            {
                // Reaching Connected completes any renegotiation parked while connecting.
                if (c.State == ConnectionState.Connected)
                {
                    ProcessReadyForRenegotiation(c);
                }
                else if (c.State == ConnectionState.Closed || c.State == ConnectionState.Failed)
                {
                    // Closed or failed connections leave the collection and lose the retriable
                    // marker.
                    remoteClient.State.Connections.Remove(c);
                    c.UnsetDynamicValue(Retriable);
                }
            };

            // Cache connection
            state.Connections.Add(connection);

            return connection;
        }

        ///
        /// <summary>
        /// Raises the RemoteClient event.
        /// </summary>
        /// <param name="remoteClient">Remote client.</param>
        private static Connection RaiseJoinRemoteClient(JoinConferenceArgs args, PeerClient remoteClient, String userId)
        {
            // Without OnRemoteClient no connection is made, the same as a declined callback.
            if (args.OnRemoteClient != null)
            {
                Connection connection = null;

                try
                {
                    // An exception from the callback is logged and treated as a decline.
                    connection = args.OnRemoteClient.Invoke(remoteClient);
                }
                catch (Exception ex)
                {
                    Unhandled.LogException(ex, "Client -> JoinConference -> OnRemoteClient");
                }

                // Setup user mapping
                // Set retriable to true.
                if (connection != null)
                {
                    // The peer id enables candidate sending and renegotiation; the marker object
                    // enables reconnects.
                    connection.SetDynamicValue(RemoteUserId, userId);
                    connection.SetDynamicValue(Retriable, new object());
                }

                return connection;
            }

            return null;
        }
    }
}
