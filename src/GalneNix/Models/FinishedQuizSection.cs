/*
 * Immutable record pairing the id of a finished question with the option ids selected in it.
 */
namespace GalneNix.Models
{
    using System.Collections.Generic;

    public struct FinishedQuizSection
    {
        public QuestionId FinishedQuestionId
        {
            get;
            private set;
        }

        /// <summary>
        /// Keeps the given sequence reference as passed, so a lazy sequence is evaluated again each
        /// time it is enumerated.
        /// </summary>
        public IEnumerable<OptionId> InQuestionSelectedOptions
        {
            get;
            private set;
        }

        public FinishedQuizSection(QuestionId finishedQuestionId, IEnumerable<OptionId> inQuestionSelectedOptions) : this()
        {
            this.FinishedQuestionId = finishedQuestionId;
            this.InQuestionSelectedOptions = inQuestionSelectedOptions;
        }
    }
}
