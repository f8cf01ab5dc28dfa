namespace GalneNix.Services
{
    using System.Threading.Tasks;
    using Models;

    /// <summary>
    /// Drives a lesson quiz section by section.
    /// </summary>
    public interface ILessonsQuizService
    {
        /// <summary>
        /// Returns false when the quiz could not be started.
        /// </summary>
        Task<bool> TryStartLessonQuizAsync(LessonQuiz lessonQuiz);

        /// <summary>
        /// Posts the finished quiz result and determines wether another quiz section can be shown or the quiz should finish and exit.
        /// </summary>
        /// <returns>Wheter the quiz should finish and exit or stay on the current page to 
        /// show another quiz section.</returns>
        Task<FinishQuizSectionResult> FinishQuizSection(LessonQuiz lessonQuiz);

        /// <summary>
        /// Looks up a question by its id.
        /// </summary>
        Task<Question> GetQuestionForIdAsync(QuestionId id);

        /// <summary>
        /// Indexes select and unselect options within the current question of the given quiz.
        /// </summary>
        Task SelectOptionInCurrentQuestion(int selectedIndex, LessonQuiz lessonQuiz);
    
        Task UnselectOptionInCurrentQuestion(int unselectedIndex, LessonQuiz lessonQuiz);
    }
}
