/*
 * Implemented by types that hold a centered notification view model, which can be read and
 * replaced.
 */
using Telravio.Core.Notifications.ViewModels;

namespace Telravio.Core.Notifications
{
    public interface INotificationSupport
    {
        CenteredNotificationViewModel NotificationViewModel { get; set; }
    }
}
