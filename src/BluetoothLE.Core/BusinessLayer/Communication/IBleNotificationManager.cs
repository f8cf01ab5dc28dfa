/*
 * Contract to subscribe to or drop characteristic notifications, taking null uuid lists by
 * default, and to forward received data to the UI.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace BluetoothLE.Core.BusinessLayer.Communication
{
    public interface IBleNotificationManager
    {
        Task<bool> RegisterNotifications(IList<string> notificationUuids = null);
        Task<bool> UnRegisterNotifications(IList<string> notificationUuids = null);
        void NotifyUi(string characteristicUuid, dynamic data);
    }
}
