namespace GalneNix.Models.UserTacking
{
    /// <summary>
    /// The customer connected the app to a hearing care professional.
    /// These constants serve as tracking identifiers, so changing them changes the recorded keys.
    /// </summary>
    public struct TrackableConntectedHcp
    {
        public const string HCPConnectedId = "ste.app.hcpconnected";
        public const string ConnectionCodeDataSetId = "ste.app.connectioncode";
        public const string CustomerIdDataSetId = "ste.app.customerid";
        public const string HcpId = "ste.app.hcpid";
        public const string HcpShopName = "ste.app.hcpshopname";
    }
}
