/*
 * Loads the prefitting quiz, looks up a question by QuestionId, and saves questions or resets the
 * quiz. The save and reset methods return void, so callers cannot await their completion.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using GalneNix.Models;

namespace GalneNix.Repositories
{
    public interface IPrefittingQuizRepository
    {
        Task<PrefittingQuiz> GetPrefittingQuizAsync();

        Task<PrefittingQuestion> GetPrefittingQuestionForQuestionIdAsync(QuestionId questionId);

        void SavePrefittingQuizAsync(IEnumerable<PrefittingQuestion> prefittingQuestions);

        void SavePrefittingQuestionAsync(PrefittingQuestion prefittingQuestion);

        void ResetPrefittingQuizAsync();
    }
}
