/*
 * Wrapper that reads the preset list from the "_embedded.hearingDeviceSettingHals" path of a
 * response.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using GalneNix.Services;

namespace GalneNix.Models.Backend
{
    [JsonObject(MemberSerialization.OptIn)]
    [JsonConverter(typeof(JsonPathConverter))]
    public class Presets : BaseModel
    {
        [JsonProperty("_embedded.hearingDeviceSettingHals")]
        public IEnumerable<Preset> ListOfPresets { get; set; }
    }
}
