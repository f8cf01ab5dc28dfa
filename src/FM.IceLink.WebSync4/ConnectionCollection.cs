/*
 * Keeps connections in the base collection plus a lock-guarded map from each connection's remote
 * user id to that connection, so a peer's connection can be found by user id. Adding a connection
 * records it in the map and forwards its local candidates through this collection's
 * OnLocalCandidate event. Removing it unhooks the forwarding, drops its map entry and closes it if
 * still live.
 */
using System.Collections.Generic;

namespace FM.IceLink.WebSync4
{
	internal class ConnectionCollection : FM.IceLink.ConnectionCollection
	{
		#region Fields

		internal const string RemoteUserId = "fm.icelink.remoteUserId";

		public JoinConferenceArgs JoinArgs
		{
			get;
			private set;
		}

		#endregion

		#region Events

		public event Action2<Connection, Candidate> OnLocalCandidate;

		#endregion

		#region Constructors

		public ConnectionCollection(JoinConferenceArgs joinArgs)
		{
			JoinArgs = joinArgs;
		}

		#endregion

		#region Methods

		private Dictionary<string, Connection> _LookupByRemoteUserId = new Dictionary<string, Connection>();

		private object _LookupByRemoteUserIdLock = new object();

		protected override void AddSuccess(Connection value)
		{
			base.AddSuccess(value);

			lock (_LookupByRemoteUserIdLock)
			{
				// A later connection with the same remote user id overwrites the earlier entry, so
				// lookups return the most recently added one.
				_LookupByRemoteUserId[value.GetDynamicValue(RemoteUserId) as string] = value;
			}

			// This subscription is undone in RemoveSuccess, so removed connections stop feeding
			// the collection's event.
			value.OnLocalCandidate += ProcessLocalCandidate;
		}

		protected override void RemoveSuccess(Connection value)
		{
			base.RemoveSuccess(value);

			value.OnLocalCandidate -= ProcessLocalCandidate;

			// A connection without a remote description counts as session -1.
			long removeSessionId = (value.RemoteDescription != null) ? value.RemoteDescription.SessionId : -1;
			lock (_LookupByRemoteUserIdLock)
			{
				string remoteUserId = value.GetDynamicValue(RemoteUserId) as string;
				Connection storedValue = null;
				if (_LookupByRemoteUserId.TryGetValue(remoteUserId, out storedValue))
				{
					if (storedValue != null)
					{
						long storedSessionId = (storedValue.RemoteDescription != null) ? storedValue.RemoteDescription.SessionId : -1;
						// Only drop the lookup entry if it still points at this connection; a newer
						// connection for the same user must stay findable.
						if (object.ReferenceEquals(storedValue, value))
						{
							_LookupByRemoteUserId.Remove(remoteUserId);
						}
					}
				}
			}

			// Removal also ends any connection not already closing, closed, failing or failed.
			if (value.State != ConnectionState.Closing && value.State != ConnectionState.Closed
				&& value.State != ConnectionState.Failing && value.State != ConnectionState.Failed)
			{
				value.Close();
			}
		}

		private void ProcessLocalCandidate(Connection connection, Candidate localCandidate)
		{
			// Copying the delegate first means an unsubscribe between the null check and the call
			// cannot leave it null.
			var handler = OnLocalCandidate;
			if (handler != null)
			{
				handler(connection, localCandidate);
			}
		}

		public Connection GetByRemoteUserId(string remoteUserId)
		{
			Connection value = null;
			lock (_LookupByRemoteUserIdLock)
			{
				if (_LookupByRemoteUserId.TryGetValue(remoteUserId, out value)) return value;
			}
			// No connection is stored for this user id.
			return null;
		}

		public bool TryGetByRemoteUserId(string remoteUserId, out Connection connection)
		{
			lock (_LookupByRemoteUserIdLock)
			{
				return _LookupByRemoteUserId.TryGetValue(remoteUserId, out connection);
			}
		}

		#endregion
	}
}
