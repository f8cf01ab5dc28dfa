/*
 * Outgoing preset form: the program is sent as a string, not an object.
 */
using Newtonsoft.Json;
using GalneNix.Services;

namespace GalneNix.Models.Backend
{
    public class PresetSend : PresetBase
    {
        [JsonProperty("hearingDeviceProgram")]
        public string BaseProgram { get; set; }
    }
}
