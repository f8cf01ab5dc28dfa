/*
 * Wrapper whose "statistics" JSON array becomes a list of AggregatedData.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace GalneNix.Models.DataLogging
{
    public class Statistics
    {
        [JsonProperty("statistics")]
        public List<AggregatedData> Data { get; set; }
    }
}
