using System;

namespace GalneNix.Models
{
    /// <summary>
    /// The content of one in-app notification. A struct, passed as ShowNotificationArgs? where
    /// null means "no notification".
    /// </summary>
    public struct ShowNotificationArgs
    {
        public ShowNotificationArgs(string title, string bodyText, string actionText, Action actionToExecute, Action dismissAction, InAppNotificationStyle notificationStyle, int? durationInMs) : this()
        {
            Title = title;
            BodyText = bodyText;
            ActionText = actionText;
            ActionToExecute = actionToExecute;
            DismissAction = dismissAction;
            NotificationStyle = notificationStyle;
            DurationInMs = durationInMs;
        }

        public string Title { get; private set; }

        public string BodyText { get; private set; }

        public string ActionText { get; private set; }

        public Action ActionToExecute { get; private set; }

        public Action DismissAction { get; private set; }

        public InAppNotificationStyle NotificationStyle { get; private set; }

        /// <summary>
        /// Null keeps the notification until it is dismissed.
        /// </summary>
        public int? DurationInMs { get; private set; }
    }
}
