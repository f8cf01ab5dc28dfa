/*
 * The choice that closed a notification: a plain close, negative or positive, with None as the
 * default.
 */
namespace Telravio.Core.Notifications.Enums
{
    public enum NotificationClosedWithDecision
    {
        None,
        Close,
        Negative,
        Positive
    }
}
