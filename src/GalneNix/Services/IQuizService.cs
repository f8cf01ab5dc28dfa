/*
 * Drives a quiz that starts from a rating, either as a lesson quiz or as a daily satisfaction
 * quiz. It then steps through questions, picks options by index and sends the result.
 */
using System.Collections.Generic;
using Telravio.Core.Patterns;
using GalneNix.Models;

namespace GalneNix.Services
{
    using System.Threading.Tasks;

    public interface IQuizService
    {
        Question CurrentQuestion { get; }
        QuizFinishedResult IsCurrentQuizFinished { get; }

        Task<bool> StartLessonQuiz(int rating, Question startQuestion, string assignmentUri);

        Task<bool> StartDailySatisfactionQuiz(int rating);

        Task<bool> GetNextQuestion();

        Task<bool> CheckNextQuestion();

        /// <summary>
        /// Returns a bool, so an index pick can report failure.
        /// </summary>
        bool PickOption(int index);

        Task SendResult();

        Maybe<IEnumerable<Option>> GetOptionsChosenForQuestion();
    }
}
