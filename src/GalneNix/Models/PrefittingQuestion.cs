/*
 * A prefitting quiz question, read from JSON or rebuilt from its stored DAO, with its text,
 * subtext, order, selection mode, answer options and finished flag.
 */
namespace GalneNix.Models
{
    using Dao;
    using GalneNix.Services;
    using Newtonsoft.Json;

    using System;
    using System.Collections.Generic;

    [JsonConverter(typeof(JsonPathConverter))]
    [JsonObject(MemberSerialization.OptIn)]
    public class PrefittingQuestion : BaseModel
    {
        [JsonProperty("text")]
        public string Text { get; set; }

        [JsonProperty("subtext")]
        public string Subtext { get; set; }

        [JsonProperty("order")]
        public int Order { get; set; }

        [JsonProperty("multiSelection")]
        public bool MultiSelection { get; set; }

        [JsonConverter(typeof(JsonPathConverter))]
        [JsonProperty("options")]
        public List<PrefittingQuizOption> Options { get; set; }

        /// <summary>
        /// Not marked as a JSON property, so under opt-in serialization it is filled only from the
        /// DAO, never from JSON.
        /// </summary>
        public bool Finished { get; set; }

        public static PrefittingQuestion FromDao(PrefittingQuestionDao question)
        {
            var serializedPrefittingQuizOptions = question.SerializedPrefittingQuizOptions;

            // The DAO keeps the options as a JSON string; a null or empty string gives an empty
            // list instead of null.
            var options = string.IsNullOrEmpty(serializedPrefittingQuizOptions)
                ? new List<PrefittingQuizOption>()
                : JsonConvert.DeserializeObject<List<PrefittingQuizOption>>(serializedPrefittingQuizOptions);

            // The DAO id is text and is parsed with Int32.Parse, so a non-numeric id throws a
            // FormatException.
            return new PrefittingQuestion()
            {
                Id = Int32.Parse(question.Id),
                MultiSelection = question.MultiSelection,
                Options = options,
                Text = question.Text,
                Order = question.Order,
                Subtext = question.Subtext,
                Finished = question.Finished
            };
        }
    }
}
