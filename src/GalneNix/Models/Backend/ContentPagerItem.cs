/*
 * JSON model whose two content lists come from keys nested under "_embedded"; the dotted names are
 * paired with the class's JsonPathConverter, and OptIn maps only attributed properties.
 */
using System.Collections.Generic;
using GalneNix.Services;
using Newtonsoft.Json;

namespace GalneNix.Models.Backend
{
    [JsonObject(MemberSerialization.OptIn)]
    [JsonConverter(typeof(JsonPathConverter))]
    public class ContentPagerItem : BaseModel
    {
        [JsonProperty("_embedded.textContents")]
        public List<Content> TextContents { get; set; }

        [JsonProperty("_embedded.mediaContents")]
        public List<Content> MediaContents { get; set; }
    }
}
