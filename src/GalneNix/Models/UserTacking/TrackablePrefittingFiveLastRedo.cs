namespace GalneNix.Models.UserTacking
{
    /// <summary>
    /// The last five prefitting questions were started again.
    /// These constants serve as tracking identifiers, so changing them changes the recorded keys.
    /// </summary>
    public struct TrackablePrefittingFiveLastRedo
    {
        public const string ActionId = "ste.app.prefittingfivelastredo";
        public const string CustomerIdDataSetId = "ste.app.customerid";
    }
}
