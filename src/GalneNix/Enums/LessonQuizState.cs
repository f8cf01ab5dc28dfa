/*
 * Progress of a lesson quiz, from NotStarted through Started to Finished.
 */
namespace GalneNix.Enums
{
    public enum LessonQuizState
    {
        None,
        NotStarted,
        Started,
        Finished
    }
}
