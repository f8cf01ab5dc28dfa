/*
 * Wrapper that reads the program list from the "_embedded.hearingDeviceProgramHals" path of a
 * response, using the class's JsonPathConverter.
 */
using Newtonsoft.Json;
using System.Collections;
using System.Collections.Generic;
using GalneNix.Services;

namespace GalneNix.Models.Backend
{
    [JsonObject(MemberSerialization.OptIn)]
    [JsonConverter(typeof(JsonPathConverter))]
    public class Programs : BaseModel
    {
        [JsonProperty("_embedded.hearingDeviceProgramHals")]
        public IEnumerable<Program> ListOfPrograms { get; set; }
    }
}
