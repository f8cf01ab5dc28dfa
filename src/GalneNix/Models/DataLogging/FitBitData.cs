/*
 * Logging record built from one Fb4HPackage and serialised to JSON with camelCase keys. From
 * copies the package's raw class and own-voice values, wind, level mean and maximum, and the
 * operation time counter, then stamps a creation time. Id, ActiveProgramInfoId, OrderId and
 * HearingDeviceSide are left unset for the caller to fill.
 */
using Telravio.Core.Patterns;
using Telravio.Core.Utils;
using BluetoothLE.Core.BusinessLayer.DataStructures;
using Foundation.Core.BusinessLayer.Configuration;
using Foundation.Core.BusinessLayer.DBManager;
using Newtonsoft.Json;

namespace GalneNix.Models.DataLogging
{
    public class FitBitData
    {
        [JsonProperty("id")]
        public string Id { get; set; }

        [JsonProperty("recordingTime")]
        public string RecordCreationTime { get; set; }

        [JsonProperty("activeProgramInfoId")]
        public string ActiveProgramInfoId { get; set; }

        /// <summary>
        /// Sent under the key "order"; From does not set it, so it stays 0 unless the caller
        /// assigns it.
        /// </summary>
        [JsonProperty("order")]
        public int OrderId  { get; set; }

        [JsonProperty("hearingDeviceSide")]
        public string HearingDeviceSide  { get; set; }

        [JsonProperty("operationTimeCounter")]
        public int OperationTimeCounter { get; set; }

        [JsonProperty("ownVoice")]
        public int OwnVoice { get; set; }

        [JsonProperty("wind")]
        public double Wind { get; set; }

        [JsonProperty("class6")]
        public int Class6 { get; set; }

        [JsonProperty("class5")]
        public int Class5 { get; set; }

        [JsonProperty("class4")]
        public int Class4 { get; set; }

        [JsonProperty("class3")]
        public int Class3 { get; set; }

        [JsonProperty("class2")]
        public int Class2 { get; set; }

        [JsonProperty("class1")]
        public int Class1 { get; set; }

        /// <summary>
        /// From fills this from the package's LevelMax, while Level1 takes LevelMean.
        /// </summary>
        [JsonProperty("level2")]
        public double Level2 { get; set; }

        [JsonProperty("level1")]
        public double Level1 { get; set; }

        /// <summary>
        /// Dereferences the package directly, so a null argument throws; the Raw values are copied
        /// unchanged as ints, with no scaling.
        /// </summary>
        public static FitBitData From(Fb4HPackage fb4HearingPackage)
        {
            // The time is taken when From runs, the same way ActiveProgramData stamps its records.
            string recordCreationTime = Time.GetISO8601Time();

            return new FitBitData
            {
                    RecordCreationTime = recordCreationTime,
                    OperationTimeCounter = fb4HearingPackage.OperationTimeCounter,
                    OwnVoice = fb4HearingPackage.OwnVoiceRaw,
                    Wind = fb4HearingPackage.Wind,

                    Class1 = fb4HearingPackage.Class1Raw,
                    Class2 = fb4HearingPackage.Class2Raw,
                    Class3 = fb4HearingPackage.Class3Raw,
                    Class4 = fb4HearingPackage.Class4Raw,
                    Class5 = fb4HearingPackage.Class5Raw,
                    Class6 = fb4HearingPackage.Class6Raw,

                    Level1 = fb4HearingPackage.LevelMean,
                    Level2 = fb4HearingPackage.LevelMax,
            };
        }
    }
}
