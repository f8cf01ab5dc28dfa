/*
 * Aggregated logging values for one Date: listening effort, maximum and average sound exposure,
 * exposure split into green, orange and red values, and wearing time. The JSON key
 * "soundExposureAvg" maps to SoundExposureAverage, and all values are whole ints.
 */
using Newtonsoft.Json;
using System;

namespace GalneNix.Models.DataLogging
{
    public class AggregatedData
    {
        [JsonProperty("date")]
        public DateTime Date { get; set; }

        [JsonProperty("listeningEffort")]
        public int ListeningEffort { get; set; }

        [JsonProperty("soundExposureMax")]
        public int SoundExposureMax { get; set; }

        [JsonProperty("soundExposureAvg")]
        public int SoundExposureAverage { get; set; }

        [JsonProperty("soundExposureGreen")]
        public int SoundExposureGreen { get; set; }

        [JsonProperty("soundExposureOrange")]
        public int SoundExposureOrange { get; set; }

        [JsonProperty("soundExposureRed")]
        public int SoundExposureRed { get; set; }

        [JsonProperty("wearingTime")]
        public int WearingTime { get; set; }
    }
}
