/*
 * A chat message interaction with text, a user recipient, an employee sender and a read time.
 */
using System;
using Telravio.Core.Utils;
using GalneNix.Services;
using Newtonsoft.Json;

namespace GalneNix.Models
{
	[JsonObject(MemberSerialization = MemberSerialization.OptIn)]
	public class ChatInteraction : BaseInteraction
	{
		[JsonProperty("text")]
		public string Text { get; set; }

		[JsonProperty("recipient")]
		public User Recipient { get; set; }

		[JsonProperty("sender")]
		public Employee Sender { get; set; }

		/// <summary>
		/// Has no JsonProperty, so under OptIn it is never read from or written to JSON and must be
		/// set in code.
		/// </summary>
		public bool IsIncoming { get; set; }

		[JsonProperty("readOn")]
		public string ReadOnText { get; set; }

        /// <summary>
        /// Parsed on each read with DateUtils.ParseDate, not the US-culture parser that CreateDate
        /// uses.
        /// </summary>
        public DateTime? ReadOnDate { get { return DateUtils.ParseDate(ReadOnText); } }

		public string SenderImageViewUrl
		{
			get { return Sender != null && Sender.Avatar != null ? Sender.Avatar.Url : null; }
		}

        public static readonly string SerializationKeyForLocalValueStore = "LastChatInteractionWhenOffline";
	}
}
