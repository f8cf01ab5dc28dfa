/*
 * Wraps the selected options of a question and renders their ids as one pipe-separated string.
 */
namespace GalneNix.Models
{
    using GalneNix.Extensions;

    using System.Collections.Generic;

    public struct QuestionOptions
    {
        private const string PipeCharacter = "|";

        public IEnumerable<Option> Collection
        {
            get;
            private set;
        }

        /// <summary>
        /// The constructor is private, so instances come only from Create or from the default
        /// value.
        /// </summary>
        private QuestionOptions(IEnumerable<Option> collection) : this()
        {
            this.Collection = collection;
        }

        public override string ToString()
        {
            // A null collection, as in a default instance, gives an empty string.
            if (this.Collection == null)
            {
                return string.Empty;
            }
            else
            {
                string converted = string.Empty;

                foreach(Option option in Collection)
                {
                    // Each id is followed by a pipe, and RemoveLastOccuranceOfString is then
                    // applied to the joined text.
                    converted += option.Id + PipeCharacter;
                }

                return converted.RemoveLastOccuranceOfString(PipeCharacter);
            }
        }

        public static QuestionOptions Create(IEnumerable<Option> selectedOptions)
        {
            return new QuestionOptions(selectedOptions);
        }
    }
}
