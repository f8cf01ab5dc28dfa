/*
 * SQLite row for a Question whose options live in one JSON text column: the constructor turns each
 * Option into an OptionDao and serializes the list, and ToModel deserializes it and turns each
 * entry back into an Option.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalneNix.Models;
using Newtonsoft.Json;
using SQLite.Net.Attributes;

namespace GalneNix.Dao
{   
    public class QuestionDao
    {
        [PrimaryKey]
        public string Id { get; set; }

        public String Title { get; set; }

        public string Text { get; set; }

        /// <summary>
        /// Ignored by SQLite, so only OptionsSerialized is stored; after a row is read, ToModel
        /// fills this list again.
        /// </summary>
        [Ignore]
        public List<OptionDao> Options { get; set; }

        public string OptionsSerialized { get; set; }

        public QuestionDao()
        {
        }

        /// <summary>
        /// Without an Id, Id becomes an empty string, which ToModel reads back as no Id.
        /// </summary>
        public QuestionDao(Question question)
        {
            Id = question.Id.ToString();
            Title = question.Title;
            Text = question.Text;

            var optionDaos = question.Options?.Select(option => new OptionDao(option)).ToList();
            Options = optionDaos;
            // Null options become an empty list, so the column holds the JSON of an empty array
            // rather than null.
            if (Options == null)
            {
                Options = new List<OptionDao>();
            }
            OptionsSerialized = JsonConvert.SerializeObject(Options);
        }

        public Question ToModel()
        {
            if (OptionsSerialized != null)
            {
                Options = JsonConvert.DeserializeObject<List<OptionDao>>(OptionsSerialized);
            }
            // Options can still be null when OptionsSerialized is null and no list was set; the
            // model then gets an empty options list.
            var options = Options == null ? new List<Option>() : Options.Select(optionDao => optionDao.ToModel()).ToList();
            return new Question
            {
                Id = string.IsNullOrEmpty(Id) ? (int?)null : int.Parse(Id),
                Title = Title,
                Text = Text,
                Options = options,
            };
        }
    }
}
