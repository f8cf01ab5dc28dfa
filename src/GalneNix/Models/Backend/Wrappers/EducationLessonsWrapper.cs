/*
 * Wrapper that reads the lesson list from the "_embedded.educationLessons" path of a response
 * under opt-in serialization.
 */
using System.Collections.Generic;
using GalneNix.Services;
using Newtonsoft.Json;

namespace GalneNix.Models.Backend.Wrappers
{
    [JsonObject(MemberSerialization.OptIn)]
    [JsonConverter(typeof(JsonPathConverter))]
    public class EducationLessonsWrapper : BaseModel
    {
        [JsonProperty("_embedded.educationLessons")]
        public List<Lesson> Lessons { get; set; }
    }
}
