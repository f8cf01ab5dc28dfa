using Android.App;
using Android.Content;
using GalneNix.Services;
using AndroidApplication = Android.App.Application;

namespace GalneNix.Droid.Services
{
    /// <summary>
    /// Takes a notification of the app out of the notification shade (the chat clears the push notification, id 1,
    /// when it is opened).
    /// </summary>
    public class NotificationPlatformService : INotificationPlatformService
    {
        public void ClearNotification(int id)
        {
            var notificationManager = (NotificationManager)AndroidApplication.Context.GetSystemService(Context.NotificationService);
            notificationManager.Cancel(id);
        }
    }
}
