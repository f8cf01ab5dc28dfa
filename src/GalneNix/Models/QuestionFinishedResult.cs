/*
 * Immutable result of a finished question, carrying the options the user selected.
 */
namespace GalneNix.Models
{
    public struct QuestionFinishedResult
    {
        public QuestionOptions SelectedOptions
        {
            get;
            private set;
        }

        public QuestionFinishedResult(QuestionOptions selectedOptions) : this()
        {
            this.SelectedOptions = selectedOptions;
        }
    }
}
