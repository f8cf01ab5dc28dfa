/*
 * Publishes in-app notifications through Xamarin.Forms MessagingCenter under the message name
 * "InAppNotification", with the sender typed as IInAppNotificationService. Info notifications are
 * built with a 3000 ms duration and sent at once. A persistent notification is also kept, together
 * with its cause, so it can be read back through PersistentNotification. Only a clear request
 * carrying that same cause removes it and sends a message with a null payload.
 */
using GalneNix.Builder;
using GalneNix.Models;
using Xamarin.Forms;

namespace GalneNix.Services
{
    public class InAppNotificationService: IInAppNotificationService
    {
        /// <summary>
        /// Holds the current persistent notification; it stays set until a matching clear, and a
        /// new persistent call overwrites it along with its cause.
        /// </summary>
        private ShowNotificationArgs? _persistentNofication;
        private Enums.PersistentNotification _currentCause;

        public ShowNotificationArgs? PersistentNotification
        {
            get { return _persistentNofication; }
        }

        public void ShowInfoNotification(string infoText)
        {
            var notificationArgs = new ShowNotificationArgsBuilder()
                .WithBodyContent(infoText)
                .WithNotificationStyle(InAppNotificationStyle.Info)
                .WithDuration(3000)
                .Build();

            ShowNotification(notificationArgs);
        }

        public void ShowActionNotification(ShowNotificationArgs notificationArgs)
        {
            ShowNotification(notificationArgs);
        }

        public void ShowPersistentNotification(string message, Enums.PersistentNotification notificationCause)
        {
            // Delegates with a null title, so the built notification carries only the body text.
            ShowPersistentNotification(null, message, notificationCause);
        }

        public void ShowPersistentNotification(string title, string message,  Enums.PersistentNotification notificationCause)
        {
            // The cause is recorded before the notification is replaced, so a later clear has to
            // name this cause to remove it.
            _currentCause = notificationCause;

            _persistentNofication = new ShowNotificationArgsBuilder()
                .WithBodyContent(message)
                .WithTitle(title)
                .WithNotificationStyle(InAppNotificationStyle.Info)
                .Build();

            if (PersistentNotification.HasValue)
            {
                ShowNotification(PersistentNotification.Value);
            }
        }

        public void ShowPersistentNotification(ShowNotificationArgs notificationArgs, Enums.PersistentNotification notificationCause)
        {
            _currentCause = notificationCause;

            _persistentNofication = notificationArgs;

            if (PersistentNotification.HasValue)
            {
                ShowNotification(PersistentNotification.Value);
            }
        }

        public void ClearPersistentNotification(Enums.PersistentNotification notificationCause)
        {
            if (!_persistentNofication.HasValue)
            {
                return;
            }

            // A clear for another cause leaves the notification in place; for example, clearing
            // cause B while cause A is stored does nothing.
            if (_currentCause != notificationCause)
            {
                return;
            }

            ResetCurrentPersistentNotification();

            // Subscribers receive a null payload here, whereas ShowNotification always wraps the
            // arguments in an InAppNotificationMessage.
            MessagingCenter.Send<IInAppNotificationService, InAppNotificationMessage>(this, "InAppNotification", null);
        }

        private void ResetCurrentPersistentNotification()
        {
            _persistentNofication = null;
            _currentCause = Enums.PersistentNotification.None;
        }

        private void ShowNotification(ShowNotificationArgs args)
        {
            MessagingCenter.Send<IInAppNotificationService, InAppNotificationMessage>(this, "InAppNotification", new InAppNotificationMessage(args));
        }
    }
}
