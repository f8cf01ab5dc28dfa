/*
 * A prefitting quiz read from JSON: its question list, version and title, with only the attributed
 * properties taking part in serialization.
 */
namespace GalneNix.Models
{
    using GalneNix.Services;

    using Newtonsoft.Json;

    using System.Collections.Generic;

    [JsonConverter(typeof(JsonPathConverter))]
    [JsonObject(MemberSerialization.OptIn)]
    public class PrefittingQuiz : BaseModel
    {
        [JsonConverter(typeof(JsonPathConverter))]
        [JsonProperty("questions")]
        public List<PrefittingQuestion> Questions { get; set; }

        [JsonProperty("version")]
        public string QuizVersion { get; set; }

        [JsonProperty("title")]
        public string QuizTitle { get; set; }
    }
}
