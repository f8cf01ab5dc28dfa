/*
 * Builds a JourneyAchievement from a title and an image source, passed in that order; each stays
 * null unless its With call runs, and the builder can be reused.
 */
using GalneNix.Models;

namespace GalneNix.Builder
{
    public class JourneyAchievementBuilder
    {
        #region Private Members
        private string _title;
        private string _imageSource;
        #endregion

        #region Public Methods

        public JourneyAchievement Build()
        {
            return new JourneyAchievement(_title, _imageSource);
        }

        public JourneyAchievementBuilder WithTitle(string title)
        {
            _title = title;
            return this;
        }

        public JourneyAchievementBuilder WithImageSource(string imageSource)
        {
            _imageSource = imageSource;
            return this;
        }
        #endregion
    }
}
