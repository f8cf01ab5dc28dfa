/*
 * Chat state holding the message list and a pending unsent interaction, serialized alongside the
 * inherited Id.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace GalneNix.Models
{
	public class ChatData : SerializableBase
	{
		[JsonProperty("NotYetSentChatInteraction")]
		public ChatInteraction NotYetSentChatInteraction { get; set; }

		[JsonProperty("chatMessages")]
		public List<ChatInteraction> ChatMessages { get; set; }
	}
}
