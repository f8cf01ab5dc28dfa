using System.Collections.Generic;
using FM.WebSync;

namespace FM.IceLink.WebSync4
{
	/// <summary>
	/// Represents a peer that is currently connected.
	/// </summary>
	public class PeerClient
	{
		internal State State
		{
			get;
			private set;
		}

		/// <summary>
		/// The instance id of the peer.
		/// </summary>
		public string InstanceId
		{
			// Settable after creation, so it may change after the peer is built.
			get;
			set;
		}

		/// <summary>
		/// The collection of bound records. These are typically user records.
		/// </summary>
		public Dictionary<string, Record> BoundRecords
		{
			get;
			set;
		}

		/// <summary>
		/// Creates a peer instance.
		/// </summary>
		/// <param name="instanceId">The instance id of the peer.</param>
		/// <param name="boundRecords">The collection of bound records. These are typically user records.</param>
		public PeerClient(string instanceId, Dictionary<string, Record> boundRecords)
			: this(instanceId, boundRecords, null)
		{

		}
		/// <summary>
		/// Stores the given values as they are; the records dictionary is held by reference, not
		/// copied.
		/// </summary>
		internal PeerClient(string instanceId, Dictionary<string, Record> boundRecords, State state)
		{
			InstanceId = instanceId;
			BoundRecords = boundRecords;
			// The public constructor passes null here, so State is null unless set internally.
			State = state;
		}
	}
}
