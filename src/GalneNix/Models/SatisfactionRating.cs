/*
 * A selectable satisfaction choice with an observable value, enabled state, rated state and image
 * source. Setting IsRated swaps the shown image between the selected and unselected source, and a
 * static check decides whether a rating leads to a quiz.
 */
namespace GalneNix.Models
{
    using Builder;

    public class SatisfactionRating : Rating
    {
        /// <summary>
        /// Used as an exclusive bound: ratings 0, 1 and 2 provoke a quiz, and 3 and above do not.
        /// </summary>
        public const int MaxChoiceIdThatProvokesAQuizAfterwards = 3;

        private bool _isEnabled;
        private bool _isRated;
        private string _imageSource;
        private string _selectedImageSource;

        /// <summary>
        /// A single static instance built with the builder's defaults, so every user of it sees the
        /// same object and the same state changes.
        /// </summary>
        public static readonly SatisfactionRating NotRated = new SatisfationRatingBuilder().Build();

        public SatisfactionRating(string unselectedImageSource, string selectedImageSource, int value) : base(value)
        {
            // Starts enabled and showing the unselected image, which matches the unrated state.
            this.ImageSource = unselectedImageSource;
            this.UnselectedImageSource = unselectedImageSource;
            this.SelectedImageSource = selectedImageSource;
            this.IsEnabled = true;
        }

        public bool IsEnabled
        {
            get
            {
                return this._isEnabled;
            }
            set
            {
                this.SetValue(ref this._isEnabled, value);
            }
        }

        public bool IsRated
        {
            get
            {
                return this._isRated;
            }
            set
            {
                var isRated = value;
                this.SetValue(ref this._isRated, isRated);

                // ImageSource follows the new value only here, so a later change to
                // SelectedImageSource does not show until IsRated is set again.
                this.ImageSource = isRated ? this.SelectedImageSource : this.UnselectedImageSource;
            }
        }

        public string ImageSource
        {
            get
            {
                return this._imageSource;
            }
            set
            {
                this.SetValue(ref this._imageSource, value);
            }
        }

        public string UnselectedImageSource
        {
            get;
            private set;
        }

        public string SelectedImageSource
        {
            get
            {
                return _selectedImageSource;
            }
            set
            {
                this.SetValue(ref this._selectedImageSource, value);
            }
        }

        public static bool IsQuizProvokedForRating(int rating)
        {
            return rating < MaxChoiceIdThatProvokesAQuizAfterwards;
        }
    }
}
