/*
 * Base with a nullable JSON "id"; lacking opt-in, IsFromLocalCache also serializes.
 */
using Newtonsoft.Json;

namespace GalneNix.Models
{
	public class SerializableBase
	{
		[JsonProperty("id")]
		public int? Id { get; set; }

        public bool IsFromLocalCache { get; set; }
	}
}
