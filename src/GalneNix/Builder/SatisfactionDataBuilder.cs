/*
 * Carries an optional satisfaction rating into SatisfactionData; the value stays null both when
 * null is passed to WithRating and when that method is never called.
 */
using GalneNix.Models;

namespace GalneNix.Builder
{
    public class SatisfactionDataBuilder
    {
        private int? _satisfactionRating;
        public SatisfactionData Build()
        {
            return new SatisfactionData(_satisfactionRating);
        }

        public SatisfactionDataBuilder WithRating(int? satisfactionRating)
        {
            _satisfactionRating = satisfactionRating;
            return this;
        }
    }
}
