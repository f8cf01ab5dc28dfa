using GalneNix.Models.Backend;
using GalneNix.Services;
using Newtonsoft.Json;

namespace GalneNix.Models
{
    /// <summary>
    /// A setting the audiologist sent (interaction type SETTING): the preset it carries in
    /// hearingDeviceSetting, read once readOn is set.
    /// </summary>
    [JsonObject(MemberSerialization = MemberSerialization.OptIn)]
    [JsonConverter(typeof(JsonPathConverter))]
    public class SettingInteraction : BaseInteraction
    {
        [JsonProperty("readOn")]
        public string ReadOnText { get; set; }

        [JsonProperty("hearingDeviceSetting")]
        [JsonConverter(typeof(JsonPathConverter))]
        public Preset HearingDeviceSetting { get; set; }
    }
}
