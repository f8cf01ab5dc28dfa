/*
 * Holds the options read from the nested _embedded.options path through JsonPathConverter on this
 * opt-in model.
 */
using System.Collections.Generic;
using GalneNix.Services;
using Newtonsoft.Json;

namespace GalneNix.Models
{
	[JsonConverter(typeof(JsonPathConverter))]
	[JsonObject(MemberSerialization.OptIn)]
	public class OptionsWrapper : BaseModel
	{
		[JsonProperty("_embedded.options")]
		public List<Option> Options { get; set; }
	}
}
