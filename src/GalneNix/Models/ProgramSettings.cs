/*
 * Program settings read from JSON, where the dotted property name points at the preset list nested
 * under _embedded and is read through JsonPathConverter.
 */
namespace GalneNix.Models
{
    using GalneNix.Models.Backend;

    using System.Collections.Generic;

    using GalneNix.Services;

    using Newtonsoft.Json;

    [JsonConverter(typeof(JsonPathConverter))]
    [JsonObject(MemberSerialization.OptIn)]
    public class ProgramSettings : BaseModel
    {
        [JsonProperty("_embedded.hearingDeviceSettings")]
        [JsonConverter(typeof(JsonPathConverter))]
        public IEnumerable<Preset> ListOfSettings { get; set; }
    }
}
