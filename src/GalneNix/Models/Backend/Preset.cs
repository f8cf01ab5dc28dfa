/*
 * Received preset: extends PresetBase with the nested program object, an accepted flag, and
 * SettingInteractionLink, which has no JsonProperty attribute.
 */
using Newtonsoft.Json;
using GalneNix.Services;

namespace GalneNix.Models.Backend
{
    public class Preset : PresetBase
    {
        [JsonProperty("hearingDeviceProgram")]
        [JsonConverter(typeof(JsonPathConverter))]
        public Program BaseProgram { get; set; }

        [JsonProperty("accepted")]
        public bool Accepted { get; set; }

        public string SettingInteractionLink { get; set; }
    }
}
