namespace GalneNix.Services
{
    using System.Threading.Tasks;
    using Enums;
    using Models;

    /// <summary>
    /// provides a method to prepare a prefitting quiz.
    /// </summary>
    public interface IPrefittingQuizPreparationService
    {
        /// <summary>
        /// Prepares the prefitting quiz as a lesson quiz, and gives its answers and state.
        /// </summary>
        Task<LessonQuiz> CreateLessonQuiz();

        Task<PrefittingQuiz> GetAnsweredPrefittingQuizAsync();

        Task<LessonQuizState> GetPrefittingQuizStateAsync();
    }
}
