/*
 * Immutable value passed to close callbacks, telling which decision closed the notification.
 */
using Telravio.Core.Notifications.Enums;

namespace Telravio.Core.Notifications.Models
{
    public struct NotificationShownCallbackArgs
    {
        public NotificationClosedWithDecision ClosedWithDecision { get; private set; }

        public NotificationShownCallbackArgs(NotificationClosedWithDecision closedWithDecision)
        {
            ClosedWithDecision = closedWithDecision;
        }
    }
}
