/*
 * Interaction with a nullable rating, so a missing rating stays null rather than 0.
 */
namespace GalneNix.Models
{
	using GalneNix.Services;
	using Newtonsoft.Json;


	[JsonConverter(typeof(JsonPathConverter))]
	[JsonObject(MemberSerialization.OptIn)]
	public class SatisfactionInteraction : BaseInteraction
	{
		[JsonProperty("rating")]
		public int? Rating { get; set; }
	}
}
