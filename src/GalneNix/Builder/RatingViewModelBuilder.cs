/*
 * Configures a RatingViewModel. The ratings collection goes to the constructor, and the title,
 * description flag, change callback, enabled flag and visible flag are set as properties. Calls
 * can come in any order, since nothing is applied until Build.
 */
using GalneNix.Models;
using GalneNix.ViewModels;
using System;
using System.Collections.Generic;

namespace GalneNix.Builder
{
    public class RatingViewModelBuilder
    {
        private bool _isDescriptionVisible;
        /// <summary>
        /// Only the caller's reference is kept; this builder neither copies nor enumerates the
        /// sequence.
        /// </summary>
        private IEnumerable<SatisfactionRating> _ratings;
        /// <summary>
        /// Null unless set, and passed through unchecked.
        /// </summary>
        private Action<SatisfactionRating> _onSelectedRatingChanged;
        private string _title;
        /// <summary>
        /// Enabled and visible start as true, so a rating built without WithIsEnabled or
        /// WithIsVisible is shown and usable. The description stays hidden until
        /// WithDescriptionVisible(true) is called.
        /// </summary>
        private bool _isRatingEnabled = true;
        private bool _isRatingVisible = true;

        public RatingViewModel Build()
        {
            return new RatingViewModel(_ratings)
            {
                ShowDescription = _isDescriptionVisible,
                OnSelectedRatingChangedCallback = _onSelectedRatingChanged,
                Title = _title,
                IsEnabled = _isRatingEnabled,
                IsVisible = _isRatingVisible
            };
        }

        public RatingViewModelBuilder WithSatisfactionRatings(IEnumerable<SatisfactionRating> ratings)
        {
            _ratings = ratings;
            return this;
        }

        public RatingViewModelBuilder WithDescriptionVisible(bool isDescriptionVisible)
        {
            _isDescriptionVisible = isDescriptionVisible;
            return this;
        }

        public RatingViewModelBuilder WithOnSelectedChanged(Action<SatisfactionRating> onSelectedRatingChanged)
        {
            _onSelectedRatingChanged = onSelectedRatingChanged;
            return this;
        }

        public RatingViewModelBuilder WithTitle(string title)
        {
            _title = title;
            return this;
        }

        public RatingViewModelBuilder WithIsEnabled(bool isRatingEnabled)
        {
            _isRatingEnabled = isRatingEnabled;
            return this;
        }

        public RatingViewModelBuilder WithIsVisible(bool isRatingVisible)
        {
            _isRatingVisible = isRatingVisible;
            return this;
        }
    }
}
