/*
 * Quiz outcome with a new id for each construction, start and finish flags, and an optional rating
 * from before the quiz.
 */
namespace GalneNix.Models
{
    using System;

    public struct QuizFinishedResult
    {
        public Guid Id
        {
            get;
            private set;
        }

        public bool IsStarted
        {
            get;
            set;
        }

        public bool IsFinished
        {
            get;
            set;
        }

        public int? RatingBefore
        {
            get;
            private set;
        }

        public QuizFinishedResult(bool isStarted, int? ratingBefore) : this()
        {
            // Each constructor call gets a new Guid, so two results built with equal arguments
            // still differ by Id.
            this.Id = Guid.NewGuid();
            this.IsStarted = isStarted;
            this.RatingBefore = ratingBefore;
        }

        /// <summary>
        /// The struct arrives as a copy, so the caller's value stays unchanged; only the returned
        /// copy is marked finished and must be used.
        /// </summary>
        public static QuizFinishedResult SetResultToFinished(QuizFinishedResult resultToSet)
        {
            resultToSet.IsFinished = true;
            return resultToSet;
        }
    }
}
