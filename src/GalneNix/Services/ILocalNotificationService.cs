namespace GalneNix.Services
{
    using GalneNix.Models;

    /// <summary>
    /// Local notifications
    /// </summary>
    public interface ILocalNotificationService
    {
        /// <summary>
        /// Try to show a local notification
        /// </summary>
        /// <param name="args">Notification</param>
        /// <param name="errorMessage">Error Message</param>
        /// <returns>Is successful</returns>
        bool TryShowLocalNotification(ShowLocalNotificationArgs args, out string errorMessage);

        /// <summary>
        /// Clear all notifications which are showing for this app
        /// </summary>
        /// <returns>Is successful</returns>
        bool ClearAllNotificationsForApp();
    }
}
