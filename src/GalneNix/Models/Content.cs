/*
 * Models one ordered content item read from JSON: text, heading, media, link and a type kept as a
 * raw string. The Type property translates between that string and ContentType and falls back to
 * Text for anything unknown; CompareTo sorts items by Order.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using Newtonsoft.Json;
using GalneNix.Services;

namespace GalneNix.Models
{
	[SuppressMessage("ReSharper", "InconsistentNaming")]
	[JsonObject(MemberSerialization = MemberSerialization.OptIn)]
    [JsonConverter(typeof(JsonPathConverter))]
	public class Content : BaseModel, IComparable<Content>
	{
		/// <summary>
		/// Wire values for TypeText; the getter matches them exactly and case-sensitively.
		/// </summary>
		private const string ContentVideoKey = "VIDEO";
		private const string ContentImageKey = "IMAGE";
		private const string ContentTextKey = "TEXT";
		private const string ContentPagerKey = "PAGER";

		[SuppressMessage("ReSharper", "UnusedAutoPropertyAccessor.Global", Justification = "Used be Newtonsoft.Json for deserialization")]
		[JsonProperty("order")]
		public int Order { get; set; }

		[SuppressMessage("ReSharper", "UnusedAutoPropertyAccessor.Global", Justification = "Used be Newtonsoft.Json for deserialization")]
		[JsonProperty("text")]
		public string Text { get; set; }

		[SuppressMessage("ReSharper", "UnusedAutoPropertyAccessor.Global", Justification = "Used be Newtonsoft.Json for deserialization")]
		[JsonProperty("heading")]
		public string Heading { get; set; }

		[SuppressMessage("ReSharper", "UnusedAutoPropertyAccessor.Global", Justification = "Used be Newtonsoft.Json for deserialization")]
		[JsonProperty("task")]
		public bool Task { get; set; }

		[SuppressMessage("ReSharper", "UnusedAutoPropertyAccessor.Global", Justification = "Used be Newtonsoft.Json for deserialization")]
		[JsonProperty("mediaItem")]
		public MediaItem MediaItem { get; set; }

		[SuppressMessage("ReSharper", "UnusedAutoPropertyAccessor.Global", Justification = "Used be Newtonsoft.Json for deserialization")]
		[JsonProperty("url")]
		public string Url { get; set; }

	    /// <summary>
	    /// Link to nested contents, taken from the "_links.contents.href" key.
	    /// </summary>
	    [JsonProperty("_links.contents.href")]
	    public string ContentsUri { get; set; }

		[SuppressMessage("ReSharper", "UnusedAutoPropertyAccessor.Global", Justification = "Used be Newtonsoft.Json for deserialization")]
		[JsonProperty("type")]
		public string TypeText { get; set; }

		/// <summary>
		/// Not serialized itself; it reads and writes TypeText, and TypeText is what goes to JSON.
		/// </summary>
		public ContentType Type
		{
			get
			{
				// Null or unrecognised text such as "AUDIO" or "video" reads as Text; assigning
				// that back writes "TEXT", and the original string is lost.
				if (TypeText != null)
				{
					if (TypeText == ContentVideoKey)
					{
						return ContentType.Video;
					}
					if (TypeText == ContentImageKey)
					{
						return ContentType.Image;
					}
					if (TypeText == ContentTextKey)
					{
						return ContentType.Text;
					}
					if (TypeText == ContentPagerKey)
					{
						return ContentType.Pager;
					}
				}
				return ContentType.Text;
			}
			set
			{
				switch (value)
				{
					case ContentType.Video:
						TypeText = ContentVideoKey;
						break;
					case ContentType.Image:
						TypeText = ContentImageKey;
						break;
					case ContentType.Text:
						TypeText = ContentTextKey;
						break;
					case ContentType.Pager:
						TypeText = ContentPagerKey;
						break;
					// Values outside the four named cases, such as a cast integer, are stored as
					// "TEXT", the same as the getter's fallback.
					default:
						TypeText = ContentTextKey;
						break;
				}
			}
		}

		/// <summary>
		/// A null other counts as smaller, so null items sort first.
		/// </summary>
		public int CompareTo(Content other)
		{
			return other == null ? 1 : Order.CompareTo(other.Order);
		}
	}
}
