/*
 * Implements local notifications on Android without showing any: showing fails with the error
 * NotSupported, and clearing reports false.
 */
using GalneNix.Models;
using GalneNix.Services;

namespace GalneNix.Droid.Services
{
    public class AndroidLocalNotificationService : ILocalNotificationService
    {
        public bool TryShowLocalNotification(ShowLocalNotificationArgs args, out string errorMessage)
        {
            errorMessage = "NotSupported";
            return false;
        }

        public bool ClearAllNotificationsForApp()
        {
            return false;
        }
    }
}
