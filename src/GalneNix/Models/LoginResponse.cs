using Newtonsoft.Json;

namespace GalneNix.Models
{
    /// <summary>
    /// The answer of the OAuth password grant (POST /oauth/token).
    /// </summary>
    [JsonObject(MemberSerialization = MemberSerialization.OptIn)]
    public class LoginResponse
    {
        [JsonProperty("access_token")]
        public string AccessToken { get; set; }

        /// <summary>
        /// Lifetime of the access token in seconds.
        /// </summary>
        [JsonProperty("expires_in")]
        public int ExpiresIn { get; set; }
    }
}
