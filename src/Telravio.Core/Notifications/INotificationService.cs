/*
 * Queues notifications for display and dismisses either the current one or a specific one, named
 * by the args it was enqueued with.
 */
using Telravio.Core.Notifications.Models;

namespace Telravio.Core.Notifications
{
    public interface INotificationService
    {
        void EnqueueNotificationAsync(EnqueueNotificationArgs notificationArgs);
        void DismissCurrentNotificationAsync();
        void DismissNotification(EnqueueNotificationArgs notificationToDismiss);
    }
}
