/*
 * Drives a lesson quiz whose progress lives in the LessonQuiz object passed to each call:
 * CurrentQuestionId, SelectedOptionIds and FinishedSections. Questions are looked up in the
 * question repository first, then in the prefitting quiz, where each one is converted and linked
 * to a following question by Order. The select and unselect methods edit the option ids chosen for
 * the current question. FinishQuizSection follows the first selected option's NextQuestion,
 * records the answered section, posts the result and, at the end, resets to the start question. A
 * quiz counts as finished when the current question cannot be found or the chosen option has no
 * next question.
 */
using Telravio.Core.Logging;
using global::GalneNix.Enums;
using global::GalneNix.Models;
using global::GalneNix.Repositories;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace GalneNix.Services
{
    public class LessonsQuizService : ILessonsQuizService
    {
        private readonly IQuestionRepository _questionRepository;
        private readonly ISubmitQuizResultService _submitQuizResultService;
        private readonly IPrefittingQuizRepository _prefittingQuizRepository;

        public LessonsQuizService(
            IQuestionRepository questionRepository,
            ISubmitQuizResultService submitQuizResultService,
            IPrefittingQuizRepository prefittingQuizRepository
        )
        {
            _questionRepository = questionRepository;
            _submitQuizResultService = submitQuizResultService;
            _prefittingQuizRepository = prefittingQuizRepository;
        }

        /// <summary>
        /// Always returns true. It loads every repository question id, clears sections and
        /// selection, and leaves CurrentQuestionId unchanged.
        /// </summary>
        public async Task<bool> TryStartLessonQuizAsync(LessonQuiz lessonQuiz)
        {
            var questionIds = (await GetQuestionsInQuiz()).Select(question => new QuestionId(question.Id.Value));
            lessonQuiz.QuestionIds = questionIds;
            lessonQuiz.FinishedSections = new List<FinishedQuizSection>();
            lessonQuiz.SelectedOptionIds = new List<OptionId>();
            return true;
        }

        private async Task<bool> IsQuizFinished(LessonQuiz lessonQuiz)
        {
            // A current id that matches no lesson or prefitting question ends the quiz.
            Question question = await GetQuestionForIdAsync(lessonQuiz.CurrentQuestionId);

            if (question == null)
                return true;

            return await HandleQuizFinishedForSingleSelection(lessonQuiz);
        }

        /// <summary>
        /// Decides from the first selected option only. A null selection list, or an option id not
        /// among the question's options, counts as not finished.
        /// </summary>
        private async Task<bool> HandleQuizFinishedForSingleSelection(LessonQuiz lessonQuiz)
        {
            var selectedOptionIds = lessonQuiz.SelectedOptionIds;
            if (selectedOptionIds == null)
                return false;

            var firstSelectedOptionId = selectedOptionIds.FirstOrDefault();
            var oldQuestionId = lessonQuiz.CurrentQuestionId;
            var currentQuestion = await GetQuestionForIdAsync(oldQuestionId);
            var selectedOption = GetOptionForId(firstSelectedOptionId, currentQuestion);

            if (selectedOption == null)
                return false;

            return selectedOption.NextQuestion == null;
        }

        /// <summary>
        /// The finished state is decided before the quiz advances. Example: answering A with an
        /// option whose NextQuestion is B gives HasNextSection, moves CurrentQuestionId to B and
        /// records the section under A. An option with no NextQuestion gives Finished, leaves the
        /// id on A, records A and then resets to StartQuestionId.
        /// </summary>
        public async Task<FinishQuizSectionResult> FinishQuizSection(LessonQuiz lessonQuiz)
        {
            var isQuizFinished = await IsQuizFinished(lessonQuiz);
            var finishSectionResult = isQuizFinished ? FinishedQuizSectionStatus.Finished : FinishedQuizSectionStatus.HasNextSection;
            // This moves CurrentQuestionId to the next question before the section is recorded,
            // so the section is keyed by the question just answered, kept here.
            var answeredQuestionId = lessonQuiz.CurrentQuestionId;
            await HandleInitNextQuizSectionAsync(lessonQuiz);
            await HandleAddQuizSectionToFinishedAsync(lessonQuiz, answeredQuestionId);
            // HandleSendQuizResultToApi is async void, so FinishQuizSection does not wait for the
            // post. The sections it sends already include the one just recorded.
            HandleSendQuizResultToApi(lessonQuiz);
            if (isQuizFinished)
            {
                HandleResetQuizToStartQuestion(lessonQuiz);
            }
            return new FinishQuizSectionResult(finishSectionResult);
        }

        private static void HandleResetQuizToStartQuestion(LessonQuiz lessonQuiz)
        {
            lessonQuiz.CurrentQuestionId = lessonQuiz.StartQuestionId;
        }

        private async Task HandleAddQuizSectionToFinishedAsync(LessonQuiz lessonQuiz, QuestionId answeredQuestionId)
        {
            var currentQuestion = await GetQuestionForIdAsync(answeredQuestionId);
            if (currentQuestion == null)
                return;

            var questionId = currentQuestion.Id;
            var selectedOptionIds = lessonQuiz.SelectedOptionIds;
            // Copies the selection into a new list so the recorded section is unaffected when the
            // shared list is cleared on the next line.
            var finishedSection = new FinishedQuizSection(new QuestionId(questionId.Value), new List<OptionId>(selectedOptionIds));
            lessonQuiz.FinishedSections.Add(finishedSection);
            selectedOptionIds.Clear();
        }

        private async Task HandleInitNextQuizSectionAsync(LessonQuiz lessonQuiz)
        {
            var selectedOptionIds = lessonQuiz.SelectedOptionIds;
            // With no selection, CurrentQuestionId stays put and no prefitting answer is saved.
            if (selectedOptionIds == null || !selectedOptionIds.Any())
                return;

            var firstSelectedOptionId = selectedOptionIds.FirstOrDefault();
            var currentPageId = lessonQuiz.CurrentQuestionId;
            var currentQuestion = await GetQuestionForIdAsync(currentPageId);
            var selectedOption = GetOptionForId(firstSelectedOptionId, currentQuestion);

            // Awaited, so it reads SelectedOptionIds before the caller's next step clears them.
            await HandlePrefittingQuizTypeOnFinishSectionAsync(lessonQuiz);
            HandleSetNextQuestionId(lessonQuiz, selectedOption);
        }

        private static void HandleSetNextQuestionId(LessonQuiz lessonQuiz, Option selectedOption)
        {
            // An option without a next question, or whose next question has no id, leaves
            // CurrentQuestionId unchanged.
            if (selectedOption.NextQuestion == null)
                return;

            var nextQuestionId = selectedOption.NextQuestion.Id;
            if (!nextQuestionId.HasValue)
                return;

            var value = nextQuestionId.Value;
            var nextQuestionId2 = new QuestionId(value);
            lessonQuiz.CurrentQuestionId = nextQuestionId2;
        }

        private async Task HandlePrefittingQuizTypeOnFinishSectionAsync(LessonQuiz lessonQuiz)
        {
            // Only prefitting quizzes save answers. Each selected option id found among the
            // prefitting question's options is marked Selected, and the question is marked
            // Finished before saving.
            if (lessonQuiz.QuizType != LessonQuizType.Prefitting)
                return;

            var id = lessonQuiz.CurrentQuestionId;
            var prefittingQuestion = await _prefittingQuizRepository.GetPrefittingQuestionForQuestionIdAsync(id);
            foreach (var selectedOptionId in lessonQuiz.SelectedOptionIds)
            {
                var temp = prefittingQuestion.Options.FirstOrDefault(option => option.Id == selectedOptionId.Value);
                if (temp != null)
                {
                    temp.Selected = true;
                }
            }
            prefittingQuestion.Finished = true;
            _prefittingQuizRepository.SavePrefittingQuestionAsync(prefittingQuestion);
        }

        private async void HandleSendQuizResultToApi(LessonQuiz lessonQuiz)
        {
            var rating = lessonQuiz.Rating;
            // With no rating, an error is logged and nothing is posted.
            if (rating == null)
            {
                Log.Error("Tried to send a rating to API which does not exist");
                return;
            }
			// The result sent holds the options chosen across every finished section, not just the
			// latest one.
			var ratingValue = rating.Value;
            var selectedOptions = await GetOptionsForSelectedOptionIds(lessonQuiz);
            var assignmentUri = lessonQuiz.AssignmentUri;
            await _submitQuizResultService.PostAssignmentResult(ratingValue, new List<Option>(selectedOptions), (string)assignmentUri);
        }

        private async Task<IEnumerable<Option>> GetOptionsForSelectedOptionIds(LessonQuiz lessonQuiz)
        {
            var finishedSections = lessonQuiz.FinishedSections;
            // A HashSet, so an option that compares equal to one from another section is sent
            // once.
            var selectedOptions = new HashSet<Option>();

            foreach (var finishedSection in finishedSections)
            {
                foreach (var optionId in finishedSection.InQuestionSelectedOptions)
                {
                    var finishedQuestionId = finishedSection.FinishedQuestionId;
                    // The question is looked up again for every option id, including prefitting
                    // fallbacks.
                    var finishedQuestion = await GetQuestionForIdAsync(finishedQuestionId);
                    var selectedOption = GetOptionForId(optionId, finishedQuestion);
                    selectedOptions.Add(selectedOption);
                }
            }

            return selectedOptions;
        }

        public async Task<IEnumerable<Question>> GetQuestionsInQuiz()
        {
            return await _questionRepository.GetQuestionsAsync();
        }

        public async Task<Question> GetQuestionForIdAsync(QuestionId id)
        {
            // Falls back to the prefitting quiz only when no lesson question has this id.
            var question = (await GetQuestionsInQuiz()).FirstOrDefault(anQuestion => anQuestion.Id == id.Value);
            if (question != null)
            {
                return question;
            }

            return await FindQuestionInPrefittingQuiz(id);
        }

        private async Task<Question> FindQuestionInPrefittingQuiz(QuestionId id)
        {
            List<PrefittingQuestion> prefittingQuestions = (await _prefittingQuizRepository.GetPrefittingQuizAsync()).Questions;
            var questionFromPrefitting = prefittingQuestions.FirstOrDefault(question => question.Id == id.Value);
            if (questionFromPrefitting == null)
            {
                return null;
            }
            // The next question is the first in list order whose Order is greater, not necessarily
            // the nearest. Example: Orders listed as [1, 3, 2], starting from 1, link to the
            // question with Order 3.
            Question nextQuestion = Question.FromPrefittingQuestion(prefittingQuestions.FirstOrDefault(question => question.Order > questionFromPrefitting.Order), null);
            var convertedqu =  Question.FromPrefittingQuestion(questionFromPrefitting, nextQuestion);
            return convertedqu;
        }

        public async Task SelectOptionInCurrentQuestion(int selectedIndex, LessonQuiz lessonQuiz)
        {
            var selectedOptionIds = lessonQuiz.SelectedOptionIds;
            var selectedOptionId = await GetSelectedOptionId(selectedIndex, lessonQuiz, selectedOptionIds);
            var id = lessonQuiz.CurrentQuestionId;
            var currentQuestion = await GetQuestionForIdAsync(id);

            // On a single-select question the previous choice is cleared before the check below,
            // so an index that yields -1 still leaves the selection empty.
            if (!currentQuestion.IsMultiSelect)
            {
                selectedOptionIds.Clear();
            }

            // -1 is the "no option" result of GetSelectedOptionId. An id already selected is not
            // added twice.
            if (selectedOptionId.Value != -1 && !selectedOptionIds.Contains(selectedOptionId))
            {
                selectedOptionIds.Add(selectedOptionId);
            }
        }

        public async Task UnselectOptionInCurrentQuestion(int unselectedIndex, LessonQuiz lessonQuiz)
        {
            var selectedOptionIds = lessonQuiz.SelectedOptionIds;
            var unselectedOptionId = await GetSelectedOptionId(unselectedIndex, lessonQuiz, selectedOptionIds);
            // Removing an id that is not selected leaves the list as it was.
            if (unselectedOptionId.Value != -1)
            {
                selectedOptionIds.Remove(unselectedOptionId);
            }
        }

        private async Task<OptionId> GetSelectedOptionId(int selectedIndex, LessonQuiz lessonQuiz, IList<OptionId> selectedOptionIds)
        {
            var id = lessonQuiz.CurrentQuestionId;
            var question = await GetQuestionForIdAsync(id);
            var optionList = question.Options;
            if (optionList == null)
            {
                return new OptionId(-1);
            }

            // ElementAt throws ArgumentOutOfRangeException for an index outside the option list;
            // -1 is returned only for a null list or a null entry.
            var option = optionList.ElementAt(selectedIndex);
            if (option == null)
            {
                return new OptionId(-1);
            }

            return new OptionId(option.Id.Value);
        }

        /// <summary>
        /// Returns null when the question has no option list or no option carries the id.
        /// </summary>
        private static Option GetOptionForId(OptionId id, Question currentQuestion)
        {
            var options = currentQuestion.Options;
            if (options == null)
            {
                return null;
            }

            return options.FirstOrDefault(option => option.Id == id.Value);
        }
    }
}
