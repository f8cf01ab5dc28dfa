/*
 * JSON model for app version info: branding type, minimum version and current version, all kept as
 * raw strings.
 */
using Newtonsoft.Json;

namespace GalneNix.Models.Backend
{
    public class LatestAppVersion
    {
        [JsonProperty("appBrandingType")]
        public string AppBrand { get; set; }

        [JsonProperty("minimumVersion")]
        public string MinimumVersion { get; set; }

        [JsonProperty("currentVersion")]
        public string CurrentVersion { get; set; }
    }
}
