/*
 * Question categories: daily satisfaction or hearing lesson, with None as the default.
 */
namespace GalneNix.Enums
{
    public enum QuestionType
    {
        None,
        DailySatisfaction,
        HearingLesson
    }
}
