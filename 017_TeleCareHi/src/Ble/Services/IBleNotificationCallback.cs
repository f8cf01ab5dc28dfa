namespace TeleCare.Hi.Ble.Services
{
    public interface IBleNotificationCallback
    {
        /// <summary>
        /// Receives data that has already been decoded, keyed by the characteristic UUID.
        /// </summary>
        void NotificationReceived(string uuid, object data);
    }
}
