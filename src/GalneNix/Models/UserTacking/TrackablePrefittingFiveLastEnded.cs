namespace GalneNix.Models.UserTacking
{
    /// <summary>
    /// The last five prefitting questions were answered.
    /// These constants serve as tracking identifiers, so changing them changes the recorded keys.
    /// </summary>
    public struct TrackablePrefittingFiveLastEnded
    {
        public const string ActionId = "ste.app.prefittingfivelastended";
        public const string CustomerIdDataSetId = "ste.app.customerid";
    }
}
