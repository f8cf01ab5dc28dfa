/*
 * Turns the prefitting quiz from the repository into what the app needs: a LessonQuiz that starts
 * at the right question, the overall quiz state, and a copy of the quiz that keeps only selected
 * options. Each public method fetches the quiz from the repository again, and all state decisions
 * go through GetPrefittingQuizState.
 */
using GalneNix.Builder;
using GalneNix.Enums;
using GalneNix.Models;
using GalneNix.Repositories;
using System.Threading.Tasks;
using System.Linq;
using System.Collections.Generic;
using Telravio.Core.Logging;

namespace GalneNix.Services
{
    public class PrefittingQuizPreparationService : IPrefittingQuizPreparationService
    {

        private readonly IPrefittingQuizRepository _prefittingQuizRepository;

        public PrefittingQuizPreparationService(IPrefittingQuizRepository prefittingQuizRepository) 
        {
            _prefittingQuizRepository = prefittingQuizRepository;
        }

        public async Task<LessonQuiz> CreateLessonQuiz() {
            var prefittingQuiz = await _prefittingQuizRepository.GetPrefittingQuizAsync();
            var questions = prefittingQuiz.Questions;

            if (questions == null || !questions.Any())
            {
                Log.Error("Got no prefitting questions from API");
                return new LessonQuizBuilder().WithQuizType(LessonQuizType.None).Build();
            }

            // Starts at the first unfinished question, or at the first question when all are
            // finished. With Finished flags true, false, false it picks the second question. Id
            // must have a value, since .Value is read.
            var firstUnansweredPrefittingQuestionId = (questions.FirstOrDefault(question => !question.Finished) ?? questions.FirstOrDefault()).Id.Value;
            var quizState = GetPrefittingQuizState(prefittingQuiz);

            return new LessonQuizBuilder()
                    .WithStartQuestion(new QuestionId(firstUnansweredPrefittingQuestionId))
                    .WithQuizType(LessonQuizType.Prefitting)
	                .WithQuizState(quizState)
                    .Build();
        }

        /// <summary>
        /// With no questions the state is None. All finished gives Finished, none finished gives
        /// NotStarted, and a mix gives Started, so two of three finished is Started.
        /// </summary>
        static LessonQuizState GetPrefittingQuizState(PrefittingQuiz prefittingQuiz)
        {
	        var questions = prefittingQuiz.Questions;
	        if (questions == null || !questions.Any())
	        {
		        return LessonQuizState.None;
	        }

	        if (questions.FirstOrDefault(question => !question.Finished) == null)
	        {
		        return LessonQuizState.Finished;
	        }

	        if (!questions.Any(question => question.Finished))
	        {
		        return LessonQuizState.NotStarted;
	        }

	        return LessonQuizState.Started;
        }

		public async Task<LessonQuizState> GetPrefittingQuizStateAsync()
		{
			var prefittingQuiz = await _prefittingQuizRepository.GetPrefittingQuizAsync();
			return GetPrefittingQuizState(prefittingQuiz);
		}

		public async Task<PrefittingQuiz> GetAnsweredPrefittingQuizAsync()
        {
            var prefittingQuiz = await _prefittingQuizRepository.GetPrefittingQuizAsync();
            var allQuestions = prefittingQuiz.Questions;
            var questionList = new List<PrefittingQuestion>();

            // A null question list yields an empty result instead of throwing.
            foreach (var question in allQuestions ?? Enumerable.Empty<PrefittingQuestion>())
            {
                // Questions without options are dropped. Those with options keep only the selected
                // ones, which can leave an empty list. Options is reassigned on the very question
                // objects the repository returned.
                if (question.Options.Any())
                {
                    var selectedOptions = question.Options.Where(option => option.Selected).ToList();
                    question.Options = selectedOptions;
                    questionList.Add(question);
                }
            }
            return new PrefittingQuiz { Questions = questionList, QuizVersion = prefittingQuiz.QuizVersion, QuizTitle = prefittingQuiz.QuizTitle };
        }
    }
}
