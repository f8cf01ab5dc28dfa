/*
 * JSON model with a country and a status, each serialized under its own member name.
 */
using Newtonsoft.Json;

namespace GalneNix.Models
{
	[JsonObject(MemberSerialization.OptIn)]
	public class CustomerProfile
	{
		public CustomerProfile()
		{
		}

		[JsonProperty]
		public string Country { get; set; }

		[JsonProperty]
		public string Status { get; set; }
	}
}
