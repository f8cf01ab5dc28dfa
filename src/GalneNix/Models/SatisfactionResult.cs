/*
 * Satisfaction result whose JSON type field is always SATISFACTION; the getter-only property is
 * written out but not read back.
 */
namespace GalneNix.Models
{
    using Newtonsoft.Json;

    [JsonObject(MemberSerialization.OptIn)]
    public class SatisfactionResult : BaseResult
    {
        [JsonProperty("type")]
        public string Type
        {
            get
            {
                return "SATISFACTION";
            }
        }
    }
}
