/*
 * Builds a SatisfactionRating from its normal and selected image sources, a numeric value and a
 * rated flag; Build replaces a missing value with zero.
 */
using GalneNix.Models;

namespace GalneNix.Builder
{
    public class SatisfationRatingBuilder
    {
        private const int DefaultValue = 0;

        private int? _satisfactionRating;
        private string _imageSource;
        private string _selectedImageSource;
        /// <summary>
        /// False unless WithIsRated is called; it is applied after construction through the IsRated
        /// property.
        /// </summary>
        private bool _isRated;

        public SatisfactionRating Build()
        {
            // WithValue(null), or no WithValue call at all, gives 0, and WithValue(4) gives 4;
            // once built, a defaulted zero cannot be told apart from an explicit 0.
            var value = _satisfactionRating ?? DefaultValue;
            return new SatisfactionRating(_imageSource, _selectedImageSource, value)
            {
                IsRated = _isRated
            };
        }

        public SatisfationRatingBuilder WithValue(int? value)
        {
            _satisfactionRating = value;
            return this;
        }

        public SatisfationRatingBuilder WithIsRated(bool isRated)
        {
            _isRated = isRated;
            return this;
        }
        public SatisfationRatingBuilder WithImageSource(string imageSource)
        {
            _imageSource = imageSource;
            return this;
        }

        public SatisfationRatingBuilder WithSelectedImageSource(string selectedImageSource)
        {
            _selectedImageSource = selectedImageSource;
            return this;
        }
    }
}
