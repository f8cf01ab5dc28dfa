/*
 * JSON model of a hearing device program: name, number, self link, tinnitus masker flag and a
 * nested settings list. DefaultSettings and SettingsFromCache carry no JsonProperty, so under
 * OptIn serialization they are neither read from nor written to JSON and must be filled in code.
 * SettingInteractionLink and PresetLink use capitalised keys.
 */
using Newtonsoft.Json;
using GalneNix.Services;

namespace GalneNix.Models.Backend
{
    [JsonObject(MemberSerialization.OptIn)]
    [JsonConverter(typeof(JsonPathConverter))]
    public class Program : BaseModel
    {
        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("programNumber")]
        public int ProgramNumber { get; set; }

        [JsonProperty("_links.self.href")]
        public string Link { get; set; }

        [JsonProperty("enableTinitusMasker")]
        public bool TinnitusEnabled { get; set; }

        [JsonProperty("hearingDeviceSettingList")]
        public ProgramSettings SettingsList { get; set; }

        public DeviceSettings DefaultSettings { get; set; }

        public DeviceSettings SettingsFromCache { get; set; }

        [JsonProperty("SettingInteractionLink")]
        public string SettingInteractionLink { get; set; }

        [JsonProperty("PresetLink")]
        public string PresetLink { get; set; }
    }
}
