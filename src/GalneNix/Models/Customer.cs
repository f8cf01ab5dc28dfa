/*
 * JSON model of a customer with user name, first and last name, email, language and country, plus
 * the linked HCP and Employee objects. Opt-in serialization maps only the JsonProperty members,
 * and the class names JsonPathConverter as its converter.
 */
using GalneNix.Services;
using Newtonsoft.Json;

namespace GalneNix.Models
{
	[JsonConverter(typeof(JsonPathConverter))]
	[JsonObject(MemberSerialization.OptIn)]
	public class Customer : BaseModel
	{
		[JsonProperty("userName")]
		public string UserName { get; set; }
		[JsonProperty("firstName")]
		public string FirstName { get; set; }
		[JsonProperty("lastName")]
		public string LastName { get; set; }
		[JsonProperty("email")]
		public string Email { get; set; }
		[JsonProperty("language")]
		public string Language { get; set; }
		[JsonProperty("country")]
		public string Country { get; set; }
		[JsonProperty("hcp")]
		public HCP Hcp { get; set; }
		[JsonProperty("employee")]
		public Employee Employee { get; set; }
	}
}
