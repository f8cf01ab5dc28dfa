/*
 * Holds a postal address read from JSON and builds three display strings from its parts. Because
 * the class opts in, only the properties marked with JsonProperty are serialized; the composed
 * strings are computed on each read and never stored.
 */
using System.Diagnostics.CodeAnalysis;

using Newtonsoft.Json;
using GalneNix.Services;

namespace GalneNix.Models
{
	[JsonObject(MemberSerialization = MemberSerialization.OptIn)]
    [JsonConverter(typeof(JsonPathConverter))]
	public class Address : BaseModel
	{
		[SuppressMessage ("ReSharper", "UnusedAutoPropertyAccessor.Global", Justification = "Used be Newtonsoft.Json for deserialization")]
		[JsonProperty ("street1")]
		public string Street1 { get; set; }
		[SuppressMessage ("ReSharper", "UnusedAutoPropertyAccessor.Global", Justification = "Used be Newtonsoft.Json for deserialization")]
		[JsonProperty ("street2")]
		public string Street2 { get; set; }
		[SuppressMessage ("ReSharper", "UnusedAutoPropertyAccessor.Global", Justification = "Used be Newtonsoft.Json for deserialization")]
		[JsonProperty ("city")]
		public string City { get; set; }
		[SuppressMessage ("ReSharper", "UnusedAutoPropertyAccessor.Global", Justification = "Used be Newtonsoft.Json for deserialization")]
		[JsonProperty ("zipCode")]
		public string PostalCode { get; set; }
		[SuppressMessage ("ReSharper", "UnusedAutoPropertyAccessor.Global", Justification = "Used be Newtonsoft.Json for deserialization")]
		[JsonProperty ("country")]
		public string Country { get; set; }
		[SuppressMessage ("ReSharper", "UnusedAutoPropertyAccessor.Global", Justification = "Used be Newtonsoft.Json for deserialization")]
		[JsonProperty ("state")]
		public string State { get; set; }

		/// <summary>
		/// A null part becomes empty but the space stays, so PostalCode null and City "Oslo" gives
		/// " Oslo".
		/// </summary>
		public string PostalCodeAndCity { get { return (PostalCode ?? string.Empty) + " " + (City ?? string.Empty); } }
		/// <summary>
		/// Separators are kept for empty parts, so Street1 "Main St", Street2 null, code "0150" and
		/// city "Oslo" give "Main St, , 0150 Oslo".
		/// </summary>
		public string StreetAndPostalCode { get { return (Street1 ?? string.Empty) + ", " + (Street2 ?? string.Empty) + ", " + (PostalCodeAndCity ?? string.Empty); } }
		/// <summary>
		/// Four lines joined by "\n" in the order street, street, code-and-city, country; an empty
		/// part still leaves its line break.
		/// </summary>
		public string FullAddress { get { return (Street1 ?? string.Empty) + "\n" + (Street2 ?? string.Empty) + "\n" + (PostalCodeAndCity ?? string.Empty) + "\n" + (Country ?? string.Empty); } }
	}
}
