/*
 * Question flow states: no answer selected, another question next, or finished.
 */
namespace GalneNix.Enums
{
    public enum QuestionState
    {
        None,
        NoAnswerSelected,
        HasNextQuestion,
        Finished
    }
}
