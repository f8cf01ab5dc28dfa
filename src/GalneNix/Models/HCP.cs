/*
 * JSON model of an HCP with name, phone, address, opening hours, email, logo and shop-video media
 * items, and a colour string. Opt-in serialization maps only the marked members, and
 * JsonPathConverter is the class's converter.
 */
using System.Collections.Generic;
using GalneNix.Services;
using Newtonsoft.Json;

namespace GalneNix.Models
{
	[JsonConverter(typeof(JsonPathConverter))]
	[JsonObject(MemberSerialization.OptIn)]
	public class HCP : BaseModel
	{
		[JsonProperty("name")]
		public string Name { get; set; }

		[JsonProperty("phone")]
		public string Phone { get; set; }

		[JsonProperty("address")]
		public Address Address { get; set; }

		[JsonProperty("openingHours")]
		public List<OpeningHour> OpeningHours { get; set; }

		[JsonProperty("email")]
		public string Email { get; set; }

		[JsonProperty("logoMediaItem")]
		public MediaItem LogoMediaItem { get; set; }

		[JsonProperty("shopVideo")]
		public MediaItem ShopVideo { get; set; }

		/// <summary>
		/// The JSON key primaryCiColor maps to PrimaryAppColor.
		/// </summary>
		[JsonProperty("primaryCiColor")]
		public string PrimaryAppColor { get; set; }
	}
}
