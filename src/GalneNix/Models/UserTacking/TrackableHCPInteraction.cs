namespace GalneNix.Models.UserTacking
{
    /// <summary>
    /// The customer contacted the hearing care professional: chat, phone call or navigation to
    /// the shop.
    /// These constants serve as tracking identifiers, so changing them changes the recorded keys.
    /// </summary>
    public struct TrackableHCPInteraction
    {
        public const string HCPId = "ste.app.hcpinteraction";
        public const string ChatMessageDataSetId = "ste.app.hcpinteraction.chat";
        public const string ChatMessageDataSetValue = "chatmessagesent";
        public const string PhoneCallDataSetId = "ste.app.hcpinteraction.phonecall";
        public const string PhoneCallReachedValue = "reached";
        public const string PhoneCallNotReachedValue = "notreached";
        public const string NavigationDataSetId = "ste.app.hcpinteraction.navigation";
        public const string NavigationDataSetValue = "navigationstarted";

        /// <summary>
        /// The value of PhoneCallDataSetId for a call that did or did not reach the shop.
        /// </summary>
        public static string PhoneCallReachedDataSetIdForReached(bool reached)
        {
            return reached ? PhoneCallReachedValue : PhoneCallNotReachedValue;
        }
    }
}
