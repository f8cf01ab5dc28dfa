/*
 * Describes one notification request: the pop-up view model to show, how it should appear, and a
 * callback for when it closes. The callback is copied into the view model's close callback, which
 * makes the footer buttons invoke it. OnNotificationClosed chains further handlers onto it and
 * pushes the combined delegate back into the view model. IsValid starts true, and callers can
 * clear it to mark the request as withdrawn.
 */
using System;
using Telravio.Core.Logging;
using Telravio.Core.Notifications.Enums;
using Telravio.Core.Notifications.ViewModels;

namespace Telravio.Core.Notifications.Models
{
    public class EnqueueNotificationArgs
    {
        public CenteredNotificationViewModel NotificationViewModel { get; private set; }
        public NotificationAppearanceMode AppearanceMode { get; private set; }
        public bool IsValid { get; set; }

        public Action<NotificationShownCallbackArgs> NotificationShownCallback { get; private set; }

        public EnqueueNotificationArgs(CenteredNotificationViewModel notificationViewModel, NotificationAppearanceMode appearanceMode, Action<NotificationShownCallbackArgs> notificationShownCallback)
        {
            this.NotificationViewModel = notificationViewModel;
            this.AppearanceMode = appearanceMode;
            this.NotificationShownCallback = notificationShownCallback;

            // Every new request starts valid; only outside code sets this to false.
            this.IsValid = true;

            UpdateNotificationViewModelNotificationShownCallback(notificationShownCallback);
        }

        void UpdateNotificationViewModelNotificationShownCallback(Action<NotificationShownCallbackArgs> notificationShownCallback)
        {
            // Args built without a view model keep the callback only on this object.
            if (this.NotificationViewModel == null)
            {
                return;
            }

            this.NotificationViewModel.OnNotificationClosedCallback = notificationShownCallback;
        }

        public void OnNotificationClosed(Action<NotificationShownCallbackArgs> onNotificationShown)
        {
            var currentNotificationShownHandler = NotificationShownCallback;
            // Captures the earlier delegate so that the new handler runs after it. An exception
            // from either handler is logged and not rethrown, and a throw in the earlier handler
            // skips the new one.
            this.NotificationShownCallback = (callbackArgs) =>
            {
                try
                {
                    currentNotificationShownHandler?.Invoke(callbackArgs);
                    onNotificationShown.Invoke(callbackArgs);
                } catch (Exception e)
                {
                    Log.Exception(e);
                }
            }; 

            // The view model's setter rewraps the footer button commands with this combined
            // delegate.
            UpdateNotificationViewModelNotificationShownCallback(this.NotificationShownCallback);
        }
    }
}
