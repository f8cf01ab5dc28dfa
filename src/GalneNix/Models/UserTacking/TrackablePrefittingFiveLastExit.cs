namespace GalneNix.Models.UserTacking
{
    /// <summary>
    /// The last five prefitting questions were left before the end.
    /// These constants serve as tracking identifiers, so changing them changes the recorded keys.
    /// </summary>
    public struct TrackablePrefittingFiveLastExit
    {
        public const string ActionId = "ste.app.prefittingfivelastexit";
        public const string CustomerIdDataSetId = "ste.app.customerid";
        public const string QuestionId = "ste.app.questionid";
    }
}
