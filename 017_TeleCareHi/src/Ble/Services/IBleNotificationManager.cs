using System.Collections.Generic;
using System.Threading.Tasks;

namespace TeleCare.Hi.Ble.Services
{
    public interface IBleNotificationManager
    {
        /// <summary>
        /// Passing no UUID list leaves the choice of characteristics to the implementation.
        /// </summary>
        Task<bool> RegisterNotifications(IList<string> notificationUuids = null);
        bool UnRegisterNotifications(IList<string> notificationUuids = null);
        void NotifyUi(string characteristicUuid, object data);
    }
}
