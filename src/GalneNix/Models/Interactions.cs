/*
 * Collects a response's embedded satisfaction, chat and setting interaction lists under the
 * "_embedded" keys.
 */
using System.Collections.Generic;
using GalneNix.Services;
using Newtonsoft.Json;

namespace GalneNix.Models
{
	[JsonObject(MemberSerialization = MemberSerialization.OptIn)]
    [JsonConverter(typeof(JsonPathConverter))]
	public class Interactions : BaseModel
	{
		/// <summary>
		/// Each list stays null when its key is absent, so callers must check it before iterating.
		/// </summary>
		[JsonProperty("_embedded.satisfactionInteractionHals")]
		[JsonConverter(typeof(JsonPathConverter))]
		public List<SatisfactionInteraction> SatisfactionInteractions { get; set; }

		[JsonProperty("_embedded.chatMessageHals")]
		[JsonConverter(typeof(JsonPathConverter))]
		public List<ChatInteraction> ChatMessages { get; set; }

		[JsonProperty("_embedded.settingInteractionHals")]
		[JsonConverter(typeof(JsonPathConverter))]
		public List<SettingInteraction> SettingInteractions { get; set; }
	}
}
