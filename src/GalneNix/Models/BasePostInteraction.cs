/*
 * JSON payload base whose only serialized member is Type, under "type".
 */
namespace GalneNix.Models
{
	using Newtonsoft.Json;

	[JsonObject(MemberSerialization.OptIn)]
	public class BasePostInteraction
	{
		[JsonProperty("type")]
		public string Type { get; set; }
	}
}
