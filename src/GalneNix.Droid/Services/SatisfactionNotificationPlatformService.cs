using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.OS;
using GalneNix.Services;
using AndroidApplication = Android.App.Application;
using AUri = Android.Net.Uri;
using NotificationCompat = Android.Support.V7.App.NotificationCompat;

namespace GalneNix.Droid.Services
{
    /// <summary>
    /// The daily-satisfaction reminders: each is a notification posted on the main thread's looper at its time
    /// (a time already past posts at once). Tapping it opens the app's home (the app's own deep link). Reminders are
    /// numbered from 0; ClearNotifications(n) withdraws the reminders 0 to n-1 that are still waiting, and scheduling
    /// a number again replaces the waiting one.
    /// </summary>
    public class SatisfactionNotificationPlatformService : ISatisfactionNotificationPlatformService
    {
        /// <summary>
        /// The notification ids of the reminders start here, clear of the push notification's id (1).
        /// </summary>
        public const int FirstNotificationId = 1000;

        /// <summary>
        /// Constants.DeepLink.SchemeUri + Constants.DeepLink.HomeHost.
        /// </summary>
        private const string HomeDeepLink = "x-brivivia-telecare://home";

        /// <summary>
        /// The reminders still waiting, by number. Static: the service is made per dependency, the schedule is the app's.
        /// </summary>
        private static readonly Dictionary<int, Reminder> Waiting = new Dictionary<int, Reminder>();

        public void ScheduleNotification(DateTime triggerOn, int daysInterval, int repeatCount, string body)
        {
            for (var i = 0; i < repeatCount; i++)
            {
                ScheduleNotificationOnDate(triggerOn.AddDays((double)daysInterval * i), body, i);
            }
        }

        public void ScheduleNotificationOnDate(DateTime triggerOn, string body, int notificationId)
        {
            var reminder = new Reminder(notificationId, body);
            lock (Waiting)
            {
                Reminder replaced;
                if (Waiting.TryGetValue(notificationId, out replaced))
                {
                    replaced.Withdrawn = true;
                }
                Waiting[notificationId] = reminder;
            }

            var delay = (long)Math.Max(0, (triggerOn.ToLocalTime() - DateTime.Now).TotalMilliseconds);
            new Handler(Looper.MainLooper).PostDelayed(() => Post(reminder), delay);
        }

        public void ClearNotifications(int repeatCount)
        {
            lock (Waiting)
            {
                for (var i = 0; i < repeatCount; i++)
                {
                    Reminder reminder;
                    if (Waiting.TryGetValue(i, out reminder))
                    {
                        reminder.Withdrawn = true;
                        Waiting.Remove(i);
                    }
                }
            }
        }

        private static void Post(Reminder reminder)
        {
            lock (Waiting)
            {
                if (reminder.Withdrawn)
                {
                    return;
                }
                Waiting.Remove(reminder.Number);
            }

            var context = AndroidApplication.Context;
            var openHome = new Intent(Intent.ActionView, AUri.Parse(HomeDeepLink));
            var pendingIntent = PendingIntent.GetActivity(context, FirstNotificationId + reminder.Number, openHome, PendingIntentFlags.UpdateCurrent);

            var builder = new NotificationCompat.Builder(context)
                .SetAutoCancel(true)
                .SetContentTitle(context.GetString(Resource.String.app_name))
                .SetContentText(reminder.Body)
                .SetSmallIcon(Resource.Drawable.ic_notification)
                .SetContentIntent(pendingIntent)
                .SetStyle(new Android.Support.V4.App.NotificationCompat.BigTextStyle().BigText(reminder.Body));

            var notificationManager = (NotificationManager)context.GetSystemService(Context.NotificationService);
            notificationManager.Notify(FirstNotificationId + reminder.Number, builder.Build());
        }

        private sealed class Reminder
        {
            public Reminder(int number, string body)
            {
                Number = number;
                Body = body;
            }

            public int Number { get; }

            public string Body { get; }

            public bool Withdrawn { get; set; }
        }
    }
}
