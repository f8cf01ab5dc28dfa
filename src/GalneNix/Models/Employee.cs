/*
 * An employee profile read from JSON, with name, contact data, achievement level, avatar and a
 * list of inactive feature names.
 */
using System.Collections.Generic;
using GalneNix.Enums;
using Newtonsoft.Json;
using GalneNix.Services;

namespace GalneNix.Models
{
	[JsonObject(MemberSerialization = MemberSerialization.OptIn)]
    [JsonConverter(typeof(JsonPathConverter))]
	public class Employee : BaseModel
	{
		[JsonProperty("userName")]
		public string UserName { get; set; }

		[JsonProperty("phone")]
		public string Phone { get; set; }

		[JsonProperty("firstName")]
		public string FirstName { get; set; }

		[JsonProperty("lastName")]
		public string LastName { get; set; }

		[JsonProperty("email")]
		public string Email { get; set; }

		[JsonProperty("achievementLevel")]
		public AchievementLevels AchievementLevel { get; set; }

	    [JsonProperty("avatar")]
	    public MediaItem Avatar { get; set; }

	    /// <summary>
	    /// Stays null when the JSON has no such key.
	    /// </summary>
	    [JsonProperty("inactiveFeatures")]
	    public List<string> InactiveFeatures { get; set; }

		/// <summary>
		/// Null parts become empty, so both missing gives a single space and FirstName "Ann" alone
		/// gives "Ann ".
		/// </summary>
		public string GetFullName()
		{
			return (FirstName ?? string.Empty) + " " + (LastName ?? string.Empty);
		}

		/// <summary>
		/// Returns an empty string, never null, when there is no avatar or its Url is null.
		/// </summary>
		public string GetAvatarImageUrl()
		{
			var placeholder = string.Empty;
			return Avatar == null ? placeholder : Avatar.Url ?? placeholder;
		}
	}
}
