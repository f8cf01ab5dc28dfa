/*
 * Describes one scheduled assignment read from JSON, with its week, position, linked lesson,
 * optional rating and bonus flag. Assignments sort by Order through CompareTo, so a sorted list
 * follows the server-given order and ignores Week.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using Newtonsoft.Json;
using Telravio.Core.Utils;
using GalneNix.Services;

namespace GalneNix.Models
{
	[SuppressMessage("ReSharper", "InconsistentNaming")]
	[JsonObject(MemberSerialization = MemberSerialization.OptIn)]
    [JsonConverter(typeof(JsonPathConverter))]
    public class Assignment : BaseModel, IComparable<Assignment>
	{
		[SuppressMessage("ReSharper", "UnusedAutoPropertyAccessor.Global", Justification = "Used be Newtonsoft.Json for deserialization")]
		[JsonProperty("week")]
		public int Week { get; set; }

		[SuppressMessage("ReSharper", "UnusedAutoPropertyAccessor.Global", Justification = "Used be Newtonsoft.Json for deserialization")]
		[JsonProperty("order")]
		public int Order { get; set; }

		[SuppressMessage("ReSharper", "UnusedAutoPropertyAccessor.Global", Justification = "Used be Newtonsoft.Json for deserialization")]
        [JsonProperty("lesson")]
        [JsonConverter(typeof(JsonPathConverter))]
        public Lesson Lesson { get; set; }

		/// <summary>
		/// Null when the JSON has no rating or an explicit null.
		/// </summary>
		[SuppressMessage("ReSharper", "UnusedAutoPropertyAccessor.Global", Justification = "Used be Newtonsoft.Json for deserialization")]
		[JsonProperty("rating")]
		public int? Rating { get; set; }

		[SuppressMessage("ReSharper", "UnusedAutoPropertyAccessor.Global", Justification = "Used be Newtonsoft.Json for deserialization")]
		[JsonProperty("bonus")]
		public bool IsBonus { get; set; }

		/// <summary>
		/// A null other counts as smaller, so nulls sort first; equal Order values compare as 0 and
		/// have no fixed relative position in an unstable sort such as List.Sort.
		/// </summary>
		public int CompareTo(Assignment other)
		{
			return other == null ? 1 : Order.CompareTo(other.Order);
		}
	}
}
