/*
 * Packs whether a quiz was started, and the rating given before it, into a QuizFinishedResult;
 * when unset, these are false and 0.
 */
using GalneNix.Models;

namespace GalneNix.Builder
{
    public class QuizFinishedResultBuilder
    {
        private bool _isStarted;
        private int _ratingBefore;
        public QuizFinishedResult Build()
        {
            return new QuizFinishedResult(_isStarted, _ratingBefore);
        }

        public QuizFinishedResultBuilder WithIsStarted(bool isStarted)
        {
            _isStarted = isStarted;
            return this;
        }

        public QuizFinishedResultBuilder WithRatingBefore(int ratingBefore)
        {
            _ratingBefore = ratingBefore;
            return this;
        }
    }
}
