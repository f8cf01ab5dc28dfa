/*
 * Shared JSON shape for presets, extended by both the received and the sent form: update date,
 * title, volume, balance, four equalizer values and optional spatial and tinnitus values. OptIn
 * serialization maps only the attributed properties, and the class-level JsonPathConverter is
 * paired with dotted keys such as the self link.
 */
using Newtonsoft.Json;
using System;
using GalneNix.Services;

namespace GalneNix.Models.Backend
{
    [JsonObject(MemberSerialization.OptIn)]
    [JsonConverter(typeof(JsonPathConverter))]
    public class PresetBase : BaseModel
    {
        [JsonProperty("updateDate")]
        public DateTime UpdateDate { get; set; }

        [JsonProperty("title")]
        public string Name { get; set; }

        [JsonProperty("volume")]
        public int Volume { get; set; }

        [JsonProperty("balance")]
        public int Balance { get; set; }

        /// <summary>
        /// JSON "spatial" fills Zoom and "tinitusVolume" fills Tinnitus; both are nullable, so an
        /// absent value can stay null rather than 0.
        /// </summary>
        [JsonProperty("spatial")]
        public int? Zoom { get; set; }

        [JsonProperty("intelliSideDirection")]
        public string Direction { get; set; }

        [JsonProperty("tinitusVolume")]
        public int? Tinnitus { get; set; }

        [JsonProperty("_links.self.href")]
        public string Link { get; set; }

        [JsonProperty("equalizer1")]
        public int Equalizer1 { get; set; }

        [JsonProperty("equalizer2")]
        public int Equalizer2 { get; set; }

        [JsonProperty("equalizer3")]
        public int Equalizer3 { get; set; }

        [JsonProperty("equalizer4")]
        public int Equalizer4 { get; set; }
    }
}
