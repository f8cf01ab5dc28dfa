/*
 * Serializable holder for an optional satisfaction rating, built from a satisfaction interaction
 * through SatisfactionDataBuilder.
 */
namespace GalneNix.Models
{
    using Builder;

    public class SatisfactionData : SerializableBase
    {
        public int? Rating
        {
            get;
            set;
        }

        public SatisfactionData(int? rating)
        {
            this.Rating = rating;
        }

        public static SatisfactionData FromSatisfactionInteraction(SatisfactionInteraction satisfaction)
        {
            return new SatisfactionDataBuilder()
                .WithRating(satisfaction.Rating)
                .Build();
        }
    }
}
