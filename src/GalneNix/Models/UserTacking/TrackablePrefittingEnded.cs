namespace GalneNix.Models.UserTacking
{
    /// <summary>
    /// The prefitting phase ended; CustomerIdDataSetId is also the customer key of other actions.
    /// These constants serve as tracking identifiers, so changing them changes the recorded keys.
    /// </summary>
    public struct TrackablePrefittingEnded
    {
        public const string ActionId = "ste.app.prefittingended";
        public const string CustomerIdDataSetId = "ste.app.customerid";
    }
}
