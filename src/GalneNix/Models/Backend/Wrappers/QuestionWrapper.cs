/*
 * One page of questions: the list from "_embedded.questions" plus next and previous page links
 * from "_links", which let callers walk through pages.
 */
using System.Collections.Generic;
using GalneNix.Services;
using Newtonsoft.Json;

namespace GalneNix.Models.Backend.Wrappers
{
    [JsonObject(MemberSerialization.OptIn)]
    [JsonConverter(typeof(JsonPathConverter))]
    public class QuestionWrapper : BaseModel
    {
        [JsonProperty("_embedded.questions")]
        public List<Question> Questions { get; set; }

        [JsonProperty("_links.next.href")]
        public string NextPage { get; set; }

        [JsonProperty("_links.prev.href")]
        public string PreviousPage { get; set; }
    }
}
