/*
 * One answer option of a prefitting question, with its text, order and selected state, all read
 * from and written to JSON.
 */
namespace GalneNix.Models
{
    using GalneNix.Services;

    using Newtonsoft.Json;

    [JsonConverter(typeof(JsonPathConverter))]
    [JsonObject(MemberSerialization.OptIn)]
    public class PrefittingQuizOption : BaseModel
    {
        [JsonProperty("text")]
        public string Text { get; set; }

        [JsonProperty("order")]
        public int Order { get; set; }

        [JsonProperty("selected")]
        public bool Selected { get; set; }
    }
}
