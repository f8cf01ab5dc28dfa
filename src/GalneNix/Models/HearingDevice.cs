/*
 * Describes a hearing device model read from JSON: maker, model, version, links to the manual and
 * the maker's site, a picture and capability flags. Each "...Support" key in the JSON is exposed
 * as an "...Enabled" bool, and a flag absent from the JSON stays false.
 */
using GalneNix.Enums;
using GalneNix.Services;
using Newtonsoft.Json;

namespace GalneNix.Models
{
	[JsonObject(MemberSerialization = MemberSerialization.OptIn)]
    [JsonConverter(typeof(JsonPathConverter))]
	public class HearingDevice : BaseModel
	{
		[JsonProperty("manufacturer")]
		public string Manufacturer { get; set; }

		[JsonProperty("model")]
		public string Model { get; set; }

		[JsonProperty("version")]
		public string Version { get; set; }

        [JsonProperty("manualUrl")]
        public string ManualUrl { get; set; }

        [JsonProperty("manufacturerUrl")]
        public string ManufacturerUrl { get; set; }

        /// <summary>
        /// The picture is a full MediaItem, so its Url and media type come from that object.
        /// </summary>
        [JsonProperty("devicePicture")]
        public MediaItem DevicePictureMediaItem { get; set; }

        [JsonProperty("remoteFittingSupport")]
        public bool RemoteFittingEnabled { get; set; }

        [JsonProperty("intelliZoomSupport")]
        public bool IntelliZoomEnabled { get; set; }

        [JsonProperty("intelliSideSupport")]
        public bool IntelliSideEnabled { get; set; }

        /// <summary>
        /// The JSON key is "bluetooth", without the Support suffix that the other flags carry.
        /// </summary>
        [JsonProperty("bluetooth")]
        public bool BluetoothEnabled { get; set; }

        [JsonProperty("companyCode")]
        public CompanyCode CompanyCode { get; set; }

        [JsonProperty("programSwitchSupport")]
        public bool ProgramSwitchEnabled { get; set; }

        [JsonProperty("soundBalanceSupport")]
        public bool SoundBalanceEnabled { get; set; }
    }
}
