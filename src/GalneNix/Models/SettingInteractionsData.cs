using System.Collections.Generic;
using Newtonsoft.Json;

namespace GalneNix.Models
{
    /// <summary>
    /// The setting interactions of the customer.
    /// </summary>
    [JsonObject(MemberSerialization = MemberSerialization.OptIn)]
    public class SettingInteractionsData : SerializableBase
    {
        [JsonProperty("settingInteractions")]
        public List<SettingInteraction> SettingInteractions { get; set; }
    }
}
