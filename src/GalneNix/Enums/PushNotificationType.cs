/*
 * Kinds of push notification passed to IPushNotificationService.ProcessPush by type.
 */
namespace GalneNix.Enums
{
    public enum PushNotificationType
    {
        ActivateSetting,

        ActivateProgram,

        Chat,

        CxxRemoteFitting,

		VoIP,

        JourneyStarted
    }
}
