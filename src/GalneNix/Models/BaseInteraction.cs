/*
 * Base for interactions read from JSON, holding a type string and a creation date kept as text;
 * DateUtils parses that text with US culture each time CreateDate is read.
 */
using System;
using Telravio.Core.Utils;
using GalneNix.Services;
using Newtonsoft.Json;

namespace GalneNix.Models
{
	[JsonObject(MemberSerialization = MemberSerialization.OptIn)]
    [JsonConverter(typeof(JsonPathConverter))]
	public class BaseInteraction : BaseModel
	{
		[JsonProperty("interactionType")]
		public string InteractionType { get; set; }

		[JsonProperty("createDate")]
		public string CreateDateText { get; set; }

		public DateTime? CreateDate
		{
            get { return DateUtils.ParseWithUSCulture(CreateDateText); }
		}
	}
}
