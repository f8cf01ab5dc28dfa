/*
 * Which kind a lesson quiz is: hearing lesson or prefitting.
 */
namespace GalneNix.Enums
{
    public enum LessonQuizType
    {
        None,
        HearingLesson,
        Prefitting
    }
}
