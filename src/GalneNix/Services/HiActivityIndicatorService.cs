/*
 * Shows a notification while hearing-instrument settings are being sent and dismisses it when
 * communication becomes idle. Init must be called to subscribe to the communication notifier. The
 * service keeps the arguments of the last enqueued notification so the Idle status can dismiss
 * that notification.
 */
using GalneNix.Builder;
using GalneNix.Enums;
using GalneNix.Resources;
using Telravio.Core.Notifications;
using Telravio.Core.Notifications.Enums;
using Telravio.Core.Notifications.Models;
using TeleCare.Models;

namespace GalneNix.Services
{
    public class HiActivityIndicatorService : IHiActivityIndicatorService
    {
        private readonly IHiCommunicationNotifier _hiCommunicationNotifier;
        private readonly INotificationService _notificationService;
        private EnqueueNotificationArgs _settingBeingAppliedNotification;

        public HiActivityIndicatorService(IHiCommunicationNotifier hiCommunicationNotifier,
            INotificationService notificationService)
        {
            _notificationService = notificationService;
            _hiCommunicationNotifier = hiCommunicationNotifier;
        }

        public void Init()
        {
            _hiCommunicationNotifier.RegisterForStatusChanged(OnCommunicationNotifierStatusUpdate);
        }

        private void OnCommunicationNotifierStatusUpdate(object sender, HiCommunicationStatus status)
        {
            switch (status.Type)
            {
                case HiCommunicationType.Sending:
                    // Each Sending status builds and enqueues a new notification without a footer,
                    // in HiActivityIndicator appearance mode. The stored arguments are replaced
                    // each time, so only the latest are passed to DismissNotification on Idle.
                    var builder = App.Locator.CreateInstance<NotificationViewModelGenericBuilder>();
                    builder.WithIsFooterVisible(false)
                        .WithHeaderTitle(AppResources.VideocallSettingsApplied)
                        .WithContentDescription(AppResources.VideocallSettingsAppliedInfo)
                        .WithHeaderImageSource(Constants.RemoteTuningUpdateSource)
                        .WithAppearanceMode(NotificationAppearanceMode.HiActivityIndicator)
                        .Enqueue();

                    _settingBeingAppliedNotification = builder.BuiltEnqueueNotificationArgs;

                    break;
                case HiCommunicationType.Idle:
                    // If Idle arrives before any Sending, the stored arguments are still null
                    // here. Other status types are ignored.
                    _notificationService.DismissNotification(_settingBeingAppliedNotification);
                    break;
            }
        }
    }
}
