/*
 * A media item with a URL and a type kept as raw text; Type maps that text to MediaType.
 */
using System.Diagnostics.CodeAnalysis;
using Newtonsoft.Json;

namespace GalneNix.Models
{
	[SuppressMessage("ReSharper", "InconsistentNaming")]
	[JsonObject(MemberSerialization = MemberSerialization.OptIn)]
	public class MediaItem : BaseModel
	{
		private const string TypeVideo = "VIDEO";
		private const string TypeImage = "PICTURE";

		[SuppressMessage("ReSharper", "UnusedAutoPropertyAccessor.Global", Justification = "Used be Newtonsoft.Json for deserialization")]
		[JsonProperty("mediaType")]
		public string MediaTypeText { get; set; }

		public MediaType Type
		{
			get
			{
				// Only the exact text "VIDEO" reads as Video; null, "PICTURE" and any other text
				// read as Image.
				if (MediaTypeText != null)
				{
					return MediaTypeText == TypeVideo ? MediaType.Video : MediaType.Image;
				}
				return MediaType.Image;
			}
			set
			{
				switch (value)
				{
					case MediaType.Video:
						MediaTypeText = TypeVideo;
						break;
					case MediaType.Image:
						// Images are written as "PICTURE", unlike Content, which uses "IMAGE" for
						// its image type.
						MediaTypeText = TypeImage;
						break;
					default:
						MediaTypeText = TypeImage;
						break;
				}
			}
		}

		[SuppressMessage("ReSharper", "UnusedAutoPropertyAccessor.Global", Justification = "Used be Newtonsoft.Json for deserialization")]
		[JsonProperty("url")]
		public string Url { get; set; }
	}
}
