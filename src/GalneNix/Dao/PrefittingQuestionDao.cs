using System.Collections.Generic;
using GalneNix.Models;
using Newtonsoft.Json;
using SQLite.Net.Attributes;

namespace GalneNix.Dao
{
    /// <summary>
    /// Storage row for a prefitting question; options are kept as one JSON string column.
    /// </summary>
    public class PrefittingQuestionDao
    {
        [PrimaryKey]
        public string Id { get; set; }
        public string Text { get; set; }
        public string Subtext { get; set; }
        public int Order { get; set; }
        public bool MultiSelection { get; set; }
        public string SerializedPrefittingQuizOptions { get; set; }
        public bool Finished { get; set; }

        /// <summary>
        /// Equality and hashing use Id only, so two rows with the same Id count as one item in sets
        /// and lookups.
        /// </summary>
        public override int GetHashCode()
        {
            // ReSharper disable once BaseObjectGetHashCodeCallInGetHashCode .. we know what we are doing :)
            return Id.GetHashCode();
        }

        public override bool Equals(object obj)
        {
            var item = obj as PrefittingQuestionDao;

            if (item == null)
            {
                return false;
            }

            return item.Id == Id;
        }

        /// <summary>
        /// Without options the column holds the JSON of an empty list, so reading it back as JSON
        /// yields an empty list.
        /// </summary>
        public static PrefittingQuestionDao FromModel(PrefittingQuestion model)
        {
            var serializedPrefittingQuizOptions = model.Options == null
                ? JsonConvert.SerializeObject(new List<PrefittingQuizOption>())
                : JsonConvert.SerializeObject(model.Options);
            // Every question without an Id gets the hash of a new object as its key, as OptionDao
            // does, so they do not overwrite each other and the key still parses as an int.
            var id = model.Id.HasValue ? model.Id.ToString() : new object().GetHashCode().ToString();
            return new PrefittingQuestionDao
            {
                Id = id,
                Text = model.Text,
                Subtext = model.Subtext,
                Order = model.Order,
                MultiSelection = model.MultiSelection,
                SerializedPrefittingQuizOptions = serializedPrefittingQuizOptions,
                Finished = model.Finished
            };
        }
    }
}
