namespace GalneNix.Models.UserTacking
{
    /// <summary>
    /// The daily satisfaction was rated.
    /// These constants serve as tracking identifiers, so changing them changes the recorded keys.
    /// </summary>
    public struct TrackableDailySatisfactionRating
    {
        public const string RatedId = "ste.app.dailysatisfactionrated";
        public const string InterstitialSatisfactionId = "ste.app.interstitialsatisfaction";
        public const string RatingDataSetId = "ste.app.rating";
        public const string RatingAction = "ste.app.ratingaction";
        public const string SelectedOptionsDataSetId = "ste.app.selectedoptions";
        public const string CurrentJourneyProgressDataSetId = "ste.app.currentjourneyprogress";
    }
}
