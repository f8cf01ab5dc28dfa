/*
 * Outcomes of finishing a quiz section, including an invalid current question.
 */
namespace GalneNix.Enums
{
    public enum FinishedQuizSectionStatus
    {
        None,
        Finished,
        HasNextSection,
        InvalidCurrentQuestion
    }
}
