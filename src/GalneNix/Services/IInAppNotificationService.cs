/*
 * Contract for in-app notices: a plain info text, an action notice built from
 * ShowNotificationArgs, and persistent notices tied to a PersistentNotification cause that can
 * later be cleared by that same cause.
 */
namespace GalneNix.Services
{
    using GalneNix.Enums;
    using GalneNix.Models;

    public interface IInAppNotificationService
    {
        /// <summary>
        /// BaseViewModel reads this when a view appears; null means there is no persistent notice
        /// to restore.
        /// </summary>
        Models.ShowNotificationArgs? PersistentNotification { get; }

        void ShowInfoNotification(string infoText);

        void ShowActionNotification(ShowNotificationArgs notificationArgs);

        void ShowPersistentNotification(string message, PersistentNotification notificationCause);

        void ShowPersistentNotification(string title, string message, PersistentNotification notificationCause);

        void ShowPersistentNotification(ShowNotificationArgs notificationArgs, PersistentNotification notificationCause);

        void ClearPersistentNotification(PersistentNotification notificationCause);
    }
}
