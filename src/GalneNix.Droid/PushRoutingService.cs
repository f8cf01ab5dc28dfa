/*
 * Turns an incoming push into app actions. Each of the four handled types maps to a handler that
 * passes the payload to the resolved IPushNotificationService, shows a system notification, or
 * does both, depending on whether the app is in the foreground. Services are resolved from
 * AppContainer on each use. Callers use RoutePushMessage for a parsed type or DisplayPushMessage
 * as a fallback. The VoIP path also relies on StartIncomingCallActivityAction being set
 * beforehand.
 */
using System;
using Android.OS;
using GalneNix.Enums;
using Autofac;
using Android.Support.V4.App;
using Android.Support.V7.App;
using GalneNix.Resources;
using Android.App;
using Android.Content;
using Android.Net;
using System.Collections.Generic;
using Telravio.Core.Logging;
using GalneNix.VideoCall.Services;
using NotificationCompat = Android.Support.V7.App.NotificationCompat;

namespace GalneNix.Droid
{
    public class PushRoutingService
    {
        private Dictionary<PushNotificationType, Action<Bundle>> _actionForPushMessage;

        public Action StartIncomingCallActivityAction { get; set; }

        public PushRoutingService()
        {
            // Only these four types have handlers, so RoutePushMessage with any other value throws
            // KeyNotFoundException from the indexer.
            _actionForPushMessage = new Dictionary<PushNotificationType, Action<Bundle>>
            {
                { PushNotificationType.ActivateProgram, OnReceivedProgramPush },
                { PushNotificationType.ActivateSetting, OnReceivedPresetPush },
                { PushNotificationType.Chat, OnReceivedChatPush },
                { PushNotificationType.VoIP, OnReceivedVOIPPush }
            };
        }

        public void DisplayPushMessage(Bundle pushedBundle)
        {
            // A bundle without a message key produces no notification at all.
            if (!pushedBundle.ContainsKey(Constants.MessageKeyInNotification))
            {
                return;
            }

            string messageResourceText = pushedBundle.GetString(Constants.MessageKeyInNotification);
            ShowNotification(messageResourceText);
        }

        public void RoutePushMessage(PushNotificationType type, Bundle data)
        {
            _actionForPushMessage[type].Invoke(data);
        }

        private void OnReceivedChatPush(Bundle pushedBundle)
        {
            var message = pushedBundle.GetString(Constants.MessageKeyInNotification);

            // In the foreground the chat message goes straight to the push service. In the
            // background a notification deep-links to the chat screen instead.
            if (GalneNixApp.IsInForeground)
            {
                HandlePush(PushNotificationType.Chat, message);
                return;
            }

            ShowNotification(message, Android.Net.Uri.Parse(Constants.DeepLink.ChatUri));
        }

        /// <summary>
        /// The payload is loaded into the call service before the foreground check, so both paths
        /// see the same model. Because this is async void, failures after the await cannot reach
        /// the caller.
        /// </summary>
        private async void OnReceivedVOIPPush(Bundle pushedBundle)
        {
            var jsonString = pushedBundle.GetString(Constants.VoIPPayload);
            IVoIPCallService voipCallService = AppContainer.Container.Resolve<IVoIPCallService>();
            voipCallService.LoadVOIPModelFromPayload(jsonString);
            if (GalneNixApp.IsInForeground)
            {
                HandlePush(PushNotificationType.VoIP, jsonString);
            }
            else
            {
                try
                {
                    // The incoming-call activity starts only after this call completes. Any
                    // exception from it, or from the action, is swallowed.
                    await voipCallService.ReceivedIncomingVoIPAsync(jsonString, false);
                    StartIncomingCallActivityAction?.Invoke();
                }
                catch (Exception)
                {
                    // ignored
                }
            }
        }

        private void OnReceivedPresetPush(Bundle pushedDictionary)
        {
            var paramUri = pushedDictionary.GetString(Constants.SettingKeyInNotification);
            if (paramUri == null)
            {
                return;
            }
            // The push service is notified even in the foreground. OnReceivedFittingPush then adds
            // a notification only when the app is in the background.
            HandlePush(PushNotificationType.ActivateSetting, paramUri);

            var messageResourceText = pushedDictionary.GetString(Constants.MessageKeyInNotification);
            OnReceivedFittingPush(paramUri, PushNotificationType.ActivateSetting, messageResourceText);
        }

        private void OnReceivedProgramPush(Bundle pushedDictionary)
        {
            var paramUri = pushedDictionary.GetString(Constants.ProgramKeyInNotification);
            if (paramUri == null)
            {
                return;
            }
            HandlePush(PushNotificationType.ActivateProgram, paramUri);

            var messageResourceText = pushedDictionary.GetString(Constants.MessageKeyInNotification);
            OnReceivedFittingPush(paramUri, PushNotificationType.ActivateProgram, messageResourceText);
        }

        private void OnReceivedFittingPush(string paramUri, PushNotificationType type, string messageResourceText)
        {
            if (paramUri == null)
            {
                return;
            }

            // A foreground app has already handled the push through HandlePush, so no notification
            // is added.
            if (GalneNixApp.IsInForeground)
            {
                return;
            }

            // The deep link carries two parameters. For example, ActivateProgram with paramUri "p"
            // passes type=ActivateProgram and uri=p to AddParameters.
            ShowNotification(messageResourceText,
                Android.Net.Uri.Parse(
                    Constants.DeepLink.AddParameters(Constants.DeepLink.RemoteFittingUri,
                        Tuple.Create("type", type.ToString())
                        , Tuple.Create("uri", paramUri)
                        )
                    )
                );
        }

        private static void HandlePush(PushNotificationType type, object paramUri)
        {
            try
            {
                // A null payload, such as a chat push without a message, makes ToString throw.
                // That exception is caught here and only its message is logged.
                GetPushNotificationService().ProcessPush(type, paramUri.ToString());
            }
            catch (Exception ex)
            {
                Log.Message(ex.Message);
            }
        }

        private static IPushNotificationService GetPushNotificationService()
        {
            return AppContainer.Container.Resolve<IPushNotificationService>();
        }

        private void ShowNotification(string contentMessage)
        {
            ShowNotification(contentMessage, null);
        }

        private void ShowNotification(string contentMessage, Android.Net.Uri uri)
        {
            // With no deep link, the notification opens MainActivity.
            var intent = uri != null
                ? new Intent(Intent.ActionView, uri)
                : new Intent(Application.Context, typeof(MainActivity));

            // Request code 0 with UpdateCurrent means every notification shares one pending intent
            // slot, and its extras are refreshed on each call.
            var pendingIntent = PendingIntent.GetActivity(Application.Context, 0, intent, PendingIntentFlags.UpdateCurrent);
            var notificationManager = (NotificationManager)Application.Context.GetSystemService(Context.NotificationService);

            var builder = new NotificationCompat.Builder(Application.Context)
                .SetAutoCancel(true)
                .SetContentTitle(Application.Context.GetString(Resource.String.ApplicationName))
                .SetContentText(contentMessage)
                .SetSmallIcon(Resource.Drawable.push)
                .AddAction(Resource.Drawable.push, AppResources.TextPushNotificationActionOpen, pendingIntent)
                .SetContentIntent(pendingIntent)
                .SetStyle(new Android.Support.V4.App.NotificationCompat.BigTextStyle().BigText(contentMessage));

            // The fixed id 1 makes each new push notification replace the previous one rather than
            // stack.
            notificationManager.Notify(1, builder.Build());
        }
    }
}
