/*
 * Builds the fixed set of five satisfaction choices, valued 0 to 4, each with its own unselected
 * and selected image, and exposes them ordered by value. Create is the only way to get an
 * instance, because the constructor is private.
 */
namespace GalneNix.Models
{
    using Builder;

    using System.Collections.Generic;
    using System.Linq;

    public class SatisfactionRatingOptions
    {
        public IOrderedEnumerable<SatisfactionRating> Collection
        {
            get;
            private set;
        }

        private SatisfactionRatingOptions()
        {
            var lowestRatedSatisfactionRating = CreateLowestSatisfactionRating();
            var lowSatisfactionRating = CreateLowSatisfactionRating();
            var midSatisfactionRating = CreateMidSatisfactionRating();
            var highSatisfactionRating = CreateHighSatisfactionRating();
            var highestRatedSatisfactionRating = CreateHighestSatisfactionRating();

            var result = new HashSet<SatisfactionRating>
            {
                lowestRatedSatisfactionRating,
                lowSatisfactionRating,
                midSatisfactionRating,
                highSatisfactionRating,
                highestRatedSatisfactionRating
            };

            // OrderBy is deferred over the set, so the ordering is redone on each enumeration; it
            // always starts at value 0 and ends at 4, whatever order the set holds.
            this.Collection = result.OrderBy(rating => rating.Value);
        }

        /// <summary>
        /// Value 0 uses the images numbered 05, so image numbers run opposite to values, from 05
        /// for the lowest choice to 01 for the highest.
        /// </summary>
        private static SatisfactionRating CreateLowestSatisfactionRating()
        {
            return new SatisfationRatingBuilder()
                .WithImageSource("ic_rating_05.png")
                .WithSelectedImageSource("ic_rating_selected_05.png")
                .WithValue(0)
                .Build();
        }

        private static SatisfactionRating CreateLowSatisfactionRating()
        {
            return new SatisfationRatingBuilder()
                .WithImageSource("ic_rating_04.png")
                .WithSelectedImageSource("ic_rating_selected_04.png")
                .WithValue(1)
                .Build();
        }

        private static SatisfactionRating CreateMidSatisfactionRating()
        {
            return new SatisfationRatingBuilder()
                .WithImageSource("ic_rating_03.png")
                .WithSelectedImageSource("ic_rating_selected_03.png")
                .WithValue(2)
                .Build();
        }

        private static SatisfactionRating CreateHighSatisfactionRating()
        {
            // With IsQuizProvokedForRating, values 0 to 2 lead to a quiz, while this choice (3)
            // and the highest (4) do not.
            return new SatisfationRatingBuilder()
                .WithImageSource("ic_rating_02.png")
                .WithSelectedImageSource("ic_rating_selected_02.png")
                .WithValue(3)
                .Build();
        }

        private static SatisfactionRating CreateHighestSatisfactionRating()
        {
            return new SatisfationRatingBuilder()
                .WithImageSource("ic_rating_01.png")
                .WithSelectedImageSource("ic_rating_selected_01.png")
                .WithValue(4)
                .Build();
        }

        /// <summary>
        /// Each call builds five new rating objects, so rated and enabled state is not shared
        /// between options instances.
        /// </summary>
        public static SatisfactionRatingOptions Create()
        {
            return new SatisfactionRatingOptions();
        }
    }
}
