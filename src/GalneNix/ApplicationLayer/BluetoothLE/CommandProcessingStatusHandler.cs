/*
 * Turns command-processing status events from the device access layer into in-app notifications
 * and usage tracking. The constructor subscribes to nothing: OnCommandProcessed receives events
 * only after RegisterForCommandProcessingStatus hooks it in. A volume-limit status is tracked with
 * the current volume and resets the communication notifier to idle. It then shows a persistent
 * notification whose accept action runs the event's own callback. Both the accept and dismiss
 * paths clear the same VolumeWarning slot.
 */
using System;
using Foundation.Core.BusinessLayer.CommandProcessor;
using GalneNix.Builder;
using GalneNix.Enums;
using GalneNix.Models;
using GalneNix.Models.EventArgs;
using GalneNix.Models.UserTacking;
using GalneNix.Resources;
using GalneNix.Services;
using MyHearing.Core;

namespace GalneNix.ApplicationLayer.BluetoothLE
{
    public class CommandProcessingStatusHandler
    {
        private readonly IInAppNotificationService _appNotificationService;
        private readonly IDeviceAccess _deviceAccess;
        private readonly IHiCommunicationNotifier _communicationNotifier;
        private readonly IUserTrackingAndFilteringService _userTrackingAndFilteringService;
        private readonly ILocalValueStoreService _localValueStoreService;
        private readonly IDeviceVolumeService _deviceVolumeService;

        /// <summary>
        /// Only stores the injected services; call RegisterForCommandProcessingStatus afterwards or
        /// no status ever reaches this handler.
        /// </summary>
        public CommandProcessingStatusHandler(IInAppNotificationService appNotificationService,
                                            IDeviceAccess deviceAccess,
                IHiCommunicationNotifier communicationNotifier,
            IUserTrackingAndFilteringService userTrackingAndFilteringService,
                                            ILocalValueStoreService localValueStoreService,
                                            IDeviceVolumeService deviceVolumeService)
        {
            _appNotificationService = appNotificationService;
            _deviceAccess = deviceAccess;
            _communicationNotifier = communicationNotifier;
            _userTrackingAndFilteringService = userTrackingAndFilteringService;
            _localValueStoreService = localValueStoreService;
            _deviceVolumeService = deviceVolumeService;
        }

        public void RegisterForCommandProcessingStatus()
        {
            _deviceAccess.RegisterForArcCommandProcessingStatus(OnCommandProcessed);
        }

        /// <summary>
        /// Success events show nothing, and a speaker connection gets its own notification. Volume
        /// limit statuses end up in the single VolumeWarning notification slot.
        /// </summary>
        public void OnCommandProcessed(object sender, EventArgs eventArgs)
        {
            string notificationText = string.Empty;
            string notificationTitle = string.Empty;
            InAppNotificationStyle notificationStyle = InAppNotificationStyle.Info;

            // The cast throws InvalidCastException for any other EventArgs type, so the
            // registration has to deliver CommandProcessStatusEventArgs.
            var commandStatusArgs = (CommandProcessStatusEventArgs)eventArgs;
            switch (commandStatusArgs.CommandProcessorStatus)
            {
                case CommandProcessingStatus.ProcessSucessfull:
                    return;
                case CommandProcessingStatus.ArcConnected:
                    HandleSpeakerConnected();
                    return;
                case CommandProcessingStatus.MaximumVolumeReached:
                    notificationText = AppResources.TextDeviceVolumeNotificationHighText;
                    notificationTitle = AppResources.TextDeviceVolumeNotificationHighTitle;
                    notificationStyle = InAppNotificationStyle.DeviceVolumeHigh;
                    // Tracking runs inside the switch, before the notification is built, so it
                    // records the volume as read at this moment.
                    TrackVolumeWarningAlert("VolumeHigh");
                    break;
                case CommandProcessingStatus.MinimumVolumeReached:
                    notificationText = AppResources.TextDeviceVolumeNotificationLowText;
                    notificationTitle = AppResources.TextDeviceVolumeNotificationLowTitle;
                    notificationStyle = InAppNotificationStyle.DeviceVolumeLow;
                    TrackVolumeWarningAlert("VolumeLow");
                    break;
                // Any status not listed above shows nothing and only stops the sending indicator.
                default:
                    _communicationNotifier.UpdateHiCommunicationNotifierToIdle();
                    return;
            }

            // Runs when the user taps the accept button. The sender's optional callback fires
            // first, then the warning slot is cleared. The closure captures this event's args, so
            // each notification keeps its own callback.
            Action dismissAction = () =>
            {
                if (commandStatusArgs.CallBack != null)
                {
                    commandStatusArgs.CallBack();
                }
                _appNotificationService.ClearPersistentNotification(PersistentNotification.VolumeWarning);
            };

            // Volume-limit results also stop the sending indicator, as the default branch does,
            // before the notification appears.
            _communicationNotifier.UpdateHiCommunicationNotifierToIdle();

            var showNotificationArgs = new ShowNotificationArgsBuilder()
                .WithBodyContent(notificationText)
                .WithTitle(notificationTitle)
                .WithActionText(AppResources.TitleAccept)
                .WithActionToExecute(dismissAction)
                .WithDismissAction(OnDismissMethod)
                .WithNotificationStyle(notificationStyle)
                .Build();

            _appNotificationService.ShowPersistentNotification(showNotificationArgs, PersistentNotification.VolumeWarning);
        }

        /// <summary>
        /// Uses the title-and-text overload under the Speaker key; no code in this class ever
        /// clears that slot.
        /// </summary>
        private void HandleSpeakerConnected()
        {
            var title = AppResources.ExternalAudioConnectedHeadline;
            var notification = AppResources.ExternalAudioConnected;
            _appNotificationService.ShowPersistentNotification(title, notification, PersistentNotification.Speaker);
        }

        /// <summary>
        /// Dismissing without accepting only clears the slot, so the event's callback is not run on
        /// this path.
        /// </summary>
        private void OnDismissMethod()
        {
            _appNotificationService.ClearPersistentNotification(PersistentNotification.VolumeWarning);
        }

        /// <summary>
        /// Sends one tracking action under the volume alert id, with the current volume and the
        /// alert type ("VolumeHigh" or "VolumeLow") as context data.
        /// </summary>
        private void TrackVolumeWarningAlert(string alertType)
        {
            // The volume is multiplied by 100, rounded to an integer by Convert.ToInt32, and given
            // a percent sign; for example, 0.85 gives "85%".
            var adustToDeviceContextData = new TrackableActionContextDataBuilder()
                .WithDataSet(TrackableVolumeAlert.CurrentVolume, Convert.ToInt32(_deviceVolumeService.DeviceVolume * 100) + "%")
                .WithDataSet(TrackableVolumeAlert.VolumeAlertType, alertType)
                .Build();

            var adjustToDeviceVolumeAlert = new TrackableActionBuilder()
                                               .WithId(TrackableVolumeAlert.VolumeAlertId)
                                               .WithContextData(adustToDeviceContextData)
                                               .Build();
            _userTrackingAndFilteringService.Track(adjustToDeviceVolumeAlert);
        }
    }
}
