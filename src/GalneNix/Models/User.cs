using GalneNix.Services;
using Newtonsoft.Json;

namespace GalneNix.Models
{
    /// <summary>
    /// A user of the backend: the answer of the web-code login and the recipient of a chat
    /// message.
    /// </summary>
    [JsonObject(MemberSerialization = MemberSerialization.OptIn)]
    [JsonConverter(typeof(JsonPathConverter))]
    public class User : BaseModel
    {
        [JsonProperty("username")]
        public string Username { get; set; }
    }
}
