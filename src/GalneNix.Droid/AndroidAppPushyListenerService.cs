/*
 * Receives broadcasts for the "pushy.me" action, reads the push type from the intent extras and
 * passes the bundle to a new PushRoutingService each time. A parsable type is routed to its
 * handler. A missing or unparsable type is logged, and then only the bundle's message, if it has
 * one, is shown as a notification.
 */
using System;
using Android.Content;
using Android.OS;
using GalneNix.Enums;
using ME.Pushy.Sdk;
using Android.App;
using Telravio.Core.Logging;

namespace GalneNix.Droid
{
    [BroadcastReceiver(Enabled = true, Exported = false), IntentFilter(new [] { "pushy.me" })]
    public class AndroidAppPushyListenerService : BroadcastReceiver
    {
        public override void OnReceive(Context context, Intent intent)
        {
            // Falling back to an empty bundle keeps the lookups below from failing. With no extras
            // the type is null, and DisplayPushMessage finds no message, so nothing is shown.
            Bundle data = intent.Extras ?? new Bundle();
            PushRoutingService pushRoutingService = new PushRoutingService()
            {
                StartIncomingCallActivityAction = () =>
                {
                    Intent incomingCallIntent = new Intent(context, typeof(IncomingCallActivity));
                    // NewTask is needed because the activity is started from a receiver's context
                    // rather than from an activity.
                    incomingCallIntent.AddFlags(ActivityFlags.NewTask);
                    context.StartActivity(incomingCallIntent);
                },
            };

            string pushTypeString = data.GetString(Constants.TypeKeyInNotification);
            PushNotificationType pushType;

            if (string.IsNullOrEmpty(pushTypeString) || !Enum.TryParse(pushTypeString, out pushType))
            {
                Log.Error($"Received invalid push type: {pushTypeString ?? "Push Type null"}");
                pushRoutingService.DisplayPushMessage(data);
                return;
            }

            pushRoutingService.RoutePushMessage(pushType, data);
        }
    }
}
