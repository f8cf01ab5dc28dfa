using System.Collections.Generic;
using Newtonsoft.Json;

namespace GalneNix.Models
{
	/// <summary>
	/// Carries a rating, the chosen option numbers and data ids for the left and right sides.
	/// Without OptIn, every public property is serialized under its JsonProperty name.
	/// </summary>
	public class AssignmentRating
	{
		[JsonProperty("rating")]
		public int Rating { get; set; }

        [JsonProperty("selectedOptions")]
        public IEnumerable<int> SelectedOptions { get; set; }

        [JsonProperty("fitbitIdLeft")]
        public string LeftFitBitDataId { get; set; }

        [JsonProperty("fitbitIdRight")]
        public string RightFitBitDataId { get; set; }

        [JsonProperty("activeProgramInfoIdLeft")]
        public string LeftActiveProgramInfo { get; set; }

        [JsonProperty("activeProgramInfoIdRight")]
        public string RightActiveProgramInfo { get; set; }
	}
}
