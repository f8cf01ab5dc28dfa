// Stand-in for Xamarin.Android.Support v4/v7 (Android.Support.V4.App, V4.Content, V7.App): the compat helpers for
// runtime permissions and notifications. A permission request is recorded in ActivityHost (and, unless the host turns
// that off, answered on the main thread); every permission is granted unless the host denies it.
using Android.App;
using Android.Content;
using Android.Content.PM;

namespace Android.Support.V4.App
{
    public class ActivityCompat : Java.Lang.Object
    {
        protected ActivityCompat()
        {
        }

        public static void RequestPermissions(Activity activity, string[] permissions, int requestCode) =>
            ActivityHost.RequestPermissions(activity, permissions, requestCode);
    }

    public class NotificationCompat : Java.Lang.Object
    {
        protected NotificationCompat()
        {
        }

        public abstract class Style : Java.Lang.Object
        {
            internal Style()
            {
            }

            internal abstract void ApplyTo(Notification notification);
        }

        public class BigTextStyle : Style
        {
            private string _bigText;

            public BigTextStyle()
            {
            }

            public BigTextStyle BigText(string cs)
            {
                _bigText = cs;
                return this;
            }

            internal override void ApplyTo(Notification notification)
            {
                notification.BigText = _bigText;
            }
        }

        public class Builder : Java.Lang.Object
        {
            private readonly System.Collections.Generic.List<Notification.Action> _actions = new System.Collections.Generic.List<Notification.Action>();
            private string _title;
            private string _text;
            private int _smallIcon;
            private bool _autoCancel;
            private PendingIntent _contentIntent;
            private Style _style;

            /// <summary>
            /// The context is ignored, unlike the support library's builder, which keeps it.
            /// </summary>
            protected Builder(Context context)
            {
            }

            public Builder AddAction(int icon, string title, PendingIntent intent)
            {
                _actions.Add(new Notification.Action(icon, title, intent));
                return this;
            }

            public Notification Build()
            {
                var notification = new Notification
                {
                    Title = _title,
                    Text = _text,
                    SmallIcon = _smallIcon,
                    AutoCancel = _autoCancel,
                    ContentIntent = _contentIntent,
                    Actions = _actions.ToArray(),
                };
                _style?.ApplyTo(notification);
                return notification;
            }

            public Builder SetAutoCancel(bool autoCancel)
            {
                _autoCancel = autoCancel;
                return this;
            }

            public Builder SetContentIntent(PendingIntent intent)
            {
                _contentIntent = intent;
                return this;
            }

            public Builder SetContentText(string text)
            {
                _text = text;
                return this;
            }

            public Builder SetContentTitle(string title)
            {
                _title = title;
                return this;
            }

            public Builder SetSmallIcon(int icon)
            {
                _smallIcon = icon;
                return this;
            }

            public Builder SetStyle(Style style)
            {
                _style = style;
                return this;
            }
        }
    }
}

namespace Android.Support.V4.Content
{
    public class ContextCompat : Java.Lang.Object
    {
        protected ContextCompat()
        {
        }

        public static Permission CheckSelfPermission(Context context, string permission) =>
            ActivityHost.IsPermissionGranted(permission) ? Permission.Granted : Permission.Denied;
    }
}

namespace Android.Support.V7.App
{
    public class NotificationCompat : Android.Support.V4.App.NotificationCompat
    {
        protected NotificationCompat()
        {
        }

        public new class Builder : Android.Support.V4.App.NotificationCompat.Builder
        {
            public Builder(Context context)
                : base(context)
            {
            }
        }
    }
}
