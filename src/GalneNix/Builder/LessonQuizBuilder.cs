/*
 * Assembles a LessonQuiz from a rating, start question, assignment link, quiz type and quiz state.
 * Raw int and string inputs are wrapped in Rating and ApiLink as they arrive. Build starts the
 * quiz at its first question by using the start question for both the start and the current
 * question id.
 */
using GalneNix.Enums;
using GalneNix.Models;

namespace GalneNix.Builder
{
    public class LessonQuizBuilder
    {
        private Rating _rating;
        private QuestionId _startQuestion;
        private ApiLink _assignmentUri;
        /// <summary>
        /// Defaults to HearingLesson, so a quiz built without WithQuizType is of that type.
        /// </summary>
        private LessonQuizType _quizType = LessonQuizType.HearingLesson;
        private LessonQuizState _quizState;

        public LessonQuiz Build()
        {
            // CurrentQuestionId begins equal to StartQuestionId; without WithStartQuestion both
            // keep their default.
            return new LessonQuiz
            {
                Rating = _rating,
                StartQuestionId = _startQuestion,
                CurrentQuestionId = _startQuestion,
                AssignmentUri = _assignmentUri,
                QuizType = _quizType,
                QuizState = _quizState,
            };
        }

        public LessonQuizBuilder WithRating(int ratingValue)
        {
            _rating = new Rating(ratingValue);
            return this;
        }

        public LessonQuizBuilder WithStartQuestion(QuestionId startQuestion)
        {
            _startQuestion = startQuestion;
            return this;
        }

        public LessonQuizBuilder WithAssignmentUri(string assignmentUri)
        {
            _assignmentUri = new ApiLink(assignmentUri);
            return this;
        }

        public LessonQuizBuilder WithQuizType(LessonQuizType quizType)
        {
            _quizType = quizType;
            return this;
        }

        public LessonQuizBuilder WithQuizState(LessonQuizState quizState)
        {
            _quizState = quizState;
            return this;
        }


    }
}
