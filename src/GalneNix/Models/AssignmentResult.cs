/*
 * Adds the assignment link and two data ids to BaseResult; the last two JSON keys are spelled
 * exactly as the capitalised names shown.
 */
using Newtonsoft.Json;

namespace GalneNix.Models
{
	[JsonObject(MemberSerialization = MemberSerialization.OptIn)]
	public class AssignmentResult : BaseResult
	{
		[JsonProperty("assignment")]
		public string AssignmentUri { get; set; }

        [JsonProperty("FitBitDataUUID")]
        public string FitBitDataUUID { get; set; }

        [JsonProperty("ActiveProgramDataUUID")]
        public string ActiveProgramUUID { get; set; }
	}
}
