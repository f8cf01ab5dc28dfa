/*
 * Root model that gives each derived class a Uri from the JSON key "_links.self.href".
 */
using GalneNix.Services;
using Newtonsoft.Json;

namespace GalneNix.Models
{
	[JsonObject(MemberSerialization = MemberSerialization.OptIn)]
	public class BaseModel : SerializableBase
	{
		[JsonProperty("_links.self.href")]
		public string Uri { get; set; }
	}
}
