/*
 * Immutable value pairing an achievement title with the image source used to show it; both are set
 * only through the constructor.
 */
namespace GalneNix.Models
{
    public struct JourneyAchievement
    {
        public string Title
        {
            get;
            private set;
        }

        public string ImageSource
        {
            get;
            private set;
        }

        public JourneyAchievement(string title, string imageSource) : this()
        {
            this.Title = title;
            this.ImageSource = imageSource;
        }
    }
}
