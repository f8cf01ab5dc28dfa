/*
 * Chat post interaction whose type tag is fixed to CHAT at construction, with its text serialized
 * as the JSON field text.
 */
namespace GalneNix.Models
{
    using Newtonsoft.Json;

    [JsonObject(MemberSerialization.OptIn)]
    public class ChatPostInteraction : BasePostInteraction
    {
        public ChatPostInteraction()
        {
            Type = "CHAT";
        }

        [JsonProperty("text")]
        public string Text
        {
            get;
            set;
        }
    }
}
