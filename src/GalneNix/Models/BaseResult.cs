/*
 * JSON result holding an integer rating and the selected option strings; only these two marked
 * properties serialize.
 */
using System.Collections.Generic;

using Newtonsoft.Json;

namespace GalneNix.Models
{
	[JsonObject(MemberSerialization.OptIn)]
	public class BaseResult
	{
		[JsonProperty("rating")]
		public int Rating { get; set; }

		[JsonProperty("selectedOptions")]
		public List<string> SelectedOptions { get; set; }
	}
}
