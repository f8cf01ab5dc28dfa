/*
 * Appearance mode for a queued notification; None is the zero value and the default.
 */
namespace Telravio.Core.Notifications.Enums
{
    public enum NotificationAppearanceMode
    {
        None,
        Immediately,
        HiActivityIndicator
    }

}
