/*
 * Wraps a collection of type TCollection as a model that serializes it under the JSON key "items",
 * with opt-in member serialization.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace GalneNix.Services
{
	[JsonConverter (typeof(JsonPathConverter))]
	[JsonObject (MemberSerialization.OptIn)]
	public class ModelCollectionWrapper<TCollection> : Models.BaseModel where TCollection : System.Collections.IEnumerable
	{
		[JsonProperty ("items")]
		public TCollection Items { get; set; } 
	}
}
