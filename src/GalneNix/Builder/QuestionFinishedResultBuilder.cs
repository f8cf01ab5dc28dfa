/*
 * Wraps the selected question options in a QuestionFinishedResult; if WithQuestionOptionsSelected
 * is never called, the options field's default is passed.
 */
using GalneNix.Models;

namespace GalneNix.Builder
{
    public class QuestionFinishedResultBuilder
    {
        private QuestionOptions _selectedOptions;
        public QuestionFinishedResult Build()
        {
            return new QuestionFinishedResult(_selectedOptions);
        }

        public QuestionFinishedResultBuilder WithQuestionOptionsSelected(QuestionOptions selectedOptions)
        {
            _selectedOptions = selectedOptions;
            return this;
        }
    }
}
