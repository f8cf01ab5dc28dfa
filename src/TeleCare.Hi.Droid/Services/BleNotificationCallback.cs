/*
 * Implements IBleNotificationCallback by accepting each notification's UUID and data and doing
 * nothing with them.
 */
using BluetoothLE.Core.BusinessLayer.Communication;

namespace TeleCare.Hi.Droid.Services
{
    public class BleNotificationCallback : IBleNotificationCallback
    {
        public void NotificationReceived(string uuid, object data)
        {
        }
    }
}
