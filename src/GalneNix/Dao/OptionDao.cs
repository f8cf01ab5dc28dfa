/*
 * SQLite row for an Option, with a string key and the link of the question that follows the
 * option.
 */
using System;
using GalneNix.Models;
using SQLite.Net.Attributes;

namespace GalneNix.Dao
{
    public class OptionDao
    {
        [PrimaryKey]
        public string Id { get; set; }
        public string Text { get; set; }
        public int Order { get; set; }
        public string NextQuestionUri { get; set; }
        public string Uri { get; set; }

        public OptionDao()
        {
        }

        public OptionDao(Option option)
        {
            // Without an Id the key is the hash code of a fresh object, an int, so the int.Parse
            // in ToModel still succeeds on it.
            Id = option.Id.HasValue ? option.Id.ToString() : new object().GetHashCode().ToString();
            Text = option.Text;
            Order = option.Order;
            NextQuestionUri = option.NextQuestionUri;
            Uri = option.Uri;
        }

        public Option ToModel()
        {
            // NextQuestion is null without a link; otherwise it holds only the link and the int id
            // that ApiLink.GetIdFromLink takes from it.
            return new Option
            {
                Id = int.Parse(Id),
                Text = Text,
                Order = Order,
                NextQuestionUri = NextQuestionUri,
                NextQuestion = NextQuestionUri == null ? null : new Question { Id = int.Parse(ApiLink.GetIdFromLink(NextQuestionUri)), Uri = NextQuestionUri },
                Uri = Uri
            };
        }
    }
}
