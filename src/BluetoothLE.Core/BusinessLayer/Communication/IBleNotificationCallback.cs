/*
 * Receiver for notification data, keyed by characteristic uuid, in dynamic form.
 */
namespace BluetoothLE.Core.BusinessLayer.Communication
{
    public interface IBleNotificationCallback
    {
        void NotificationReceived(string uuid, dynamic data);
    }
}
