namespace GalneNix.Models.UserTacking
{
    /// <summary>
    /// The last five prefitting questions were started.
    /// These constants serve as tracking identifiers, so changing them changes the recorded keys.
    /// </summary>
    public struct TrackablePrefittingFiveLastStarted
    {
        public const string ActionId = "ste.app.prefittingfivelaststarted";
        public const string CustomerIdDataSetId = "ste.app.customerid";
    }
}
