/*
 * Mutable state of a lesson quiz: its type and state, the rating, the start and current question
 * ids, the assignment link, the question ids, and the selected options and finished sections.
 */
namespace GalneNix.Models
{
    using GalneNix.Enums;

    using System.Collections.Generic;

    public class LessonQuiz
    {
        public LessonQuizType QuizType
        {
            get;
            set;
        }

        public LessonQuizState QuizState
        {
            get;
            set;
        }

        public Rating Rating
        {
            get;
            set;
        }

        public QuestionId StartQuestionId
        {
            get;
            set;
        }

        public QuestionId CurrentQuestionId
        {
            get;
            set;
        }

        public ApiLink AssignmentUri
        {
            get;
            set;
        }

        public IEnumerable<QuestionId> QuestionIds
        {
            get;
            set;
        }

        /// <summary>
        /// Both lists are settable and exposed as IList, so every holder shares and can change the
        /// same instance.
        /// </summary>
        public IList<OptionId> SelectedOptionIds
        {
            get;
            set;
        }

        public IList<FinishedQuizSection> FinishedSections
        {
            get;
            set;
        }
    }
}
