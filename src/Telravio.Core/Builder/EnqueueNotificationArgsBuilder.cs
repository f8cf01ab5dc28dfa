/*
 * Collects the three inputs of an EnqueueNotificationArgs and passes them to its constructor in
 * this order when Build runs: the centered notification view model, the appearance mode, and a
 * callback taking NotificationShownCallbackArgs. Each With method overwrites one value and returns
 * the builder for chaining.
 */
using System;
using Telravio.Core.Notifications.Enums;
using Telravio.Core.Notifications.Models;
using Telravio.Core.Notifications.ViewModels;

namespace Telravio.Core.Builder
{
    public class EnqueueNotificationArgsBuilder
    {
        private CenteredNotificationViewModel _centeredNotificationViewModel;
        private NotificationAppearanceMode _notificationAppearanceMode;
        private Action<NotificationShownCallbackArgs> _notificationShownCallback;

        /// <summary>
        /// Without WithAppearanceMode the mode is None, the enum's zero value. An unset view model
        /// or callback is passed as null.
        /// </summary>
        public EnqueueNotificationArgs Build()
        {
            return new EnqueueNotificationArgs(_centeredNotificationViewModel, _notificationAppearanceMode,
                _notificationShownCallback);
        }

        public EnqueueNotificationArgsBuilder WithNotificationViewModel(CenteredNotificationViewModel notificationViewModel)
        {
            _centeredNotificationViewModel = notificationViewModel;
            return this;
        }

        public EnqueueNotificationArgsBuilder WithAppearanceMode(NotificationAppearanceMode appearanceMode)
        {
            _notificationAppearanceMode = appearanceMode;
            return this;
        }

        public EnqueueNotificationArgsBuilder WithNotificationShownCallback(Action<NotificationShownCallbackArgs> notificationShownCallback)
        {
            _notificationShownCallback = notificationShownCallback;
            return this;
        }

    }
}
