/*
 * Handles a push notification given its type and an untyped parameter.
 */
using GalneNix.Enums;

namespace GalneNix
{
    public interface IPushNotificationService
    {
        void ProcessPush(PushNotificationType type, object param);
    }
}
