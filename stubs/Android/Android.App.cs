// Stand-in for Mono.Android's Android.App: Activity (with the life-cycle entry points a host drives), Application,
// Service/IntentService, ActionBar, AlertDialog, Notification/NotificationManager, PendingIntent.
// What the app asks of the system is recorded in ActivityHost; nothing is drawn.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Content.PM;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;
using Android.Views;

namespace Android.App
{
    // Not an Android API: where an activity is in its life cycle (set by the Perform* entry points).
    public enum ActivityState
    {
        Initialized,
        Created,
        Started,
        Resumed,
        Paused,
        Stopped,
        Destroyed,
    }

    public class Activity : Context
    {
        private readonly ActionBar _actionBar = new ActionBar();
        private readonly Window _window = new Window();
        private LayoutInflater _layoutInflater;

        public Activity()
        {
        }

        public ActionBar ActionBar => _actionBar;

        public Application Application => Application.Instance;

        public virtual Intent Intent { get; set; }

        public LayoutInflater LayoutInflater => _layoutInflater ?? (_layoutInflater = new LayoutInflater(this));

        public ScreenOrientation RequestedOrientation { get; set; } = ScreenOrientation.Unspecified;

        public Window Window => _window;

        public T FindViewById<T>(int id) where T : View => ContentView?.FindViewById<T>(id);

        public void SetContentView(int layoutResID)
        {
            ContentView = new InflatedLayout(this, layoutResID);
        }

        public void SetTheme(int resid)
        {
            ThemeResource = resid;
        }

        public void Finish()
        {
            IsFinishing = true;
            ActivityHost.Record(new PlatformCall(CallKind.Finish, this));
        }

        // Runs the action now on the main thread, else posts it to the main thread's queue.
        public void RunOnUiThread(Action action)
        {
            if (Looper.MainLooper.IsCurrentThread)
            {
                action();
            }
            else
            {
                Looper.MainLooper.Post(action, 0);
            }
        }

        public bool MoveTaskToBack(bool nonRoot)
        {
            ActivityHost.Record(new PlatformCall(CallKind.MoveTaskToBack, this));
            return true;
        }

        public void StartActivityForResult(Intent intent, int requestCode)
        {
            ActivityHost.Record(new PlatformCall(CallKind.StartActivityForResult, this) { Intent = intent, RequestCode = requestCode });
        }

        // Android's default: the activity finishes.
        public virtual void OnBackPressed()
        {
            Finish();
        }

        protected virtual void OnCreate(Bundle savedInstanceState)
        {
        }

        protected virtual void OnStart()
        {
        }

        protected virtual void OnResume()
        {
        }

        protected virtual void OnPause()
        {
        }

        protected virtual void OnStop()
        {
        }

        protected virtual void OnDestroy()
        {
        }

        protected virtual void OnNewIntent(Intent intent)
        {
        }

        protected virtual void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
        }

        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults)
        {
        }

        // ---- host entry points (not Android API): what Android's activity thread calls, in this order ----
        // Call them on the main thread (the one that pumps Looper.MainLooper).

        public ActivityState LifecycleState { get; private set; }

        public bool IsFinishing { get; private set; }

        public bool IsDestroyed => LifecycleState == ActivityState.Destroyed;

        // The theme id given to SetTheme (0 when none).
        public int ThemeResource { get; private set; }

        // The root of the layout given to SetContentView: FindViewById hands out its views (View.FoundViews).
        public View ContentView { get; private set; }

        public void PerformCreate(Bundle savedInstanceState)
        {
            ActivityHost.Created(this);
            LifecycleState = ActivityState.Created;
            OnCreate(savedInstanceState);
        }

        public void PerformStart()
        {
            LifecycleState = ActivityState.Started;
            OnStart();
        }

        public void PerformResume()
        {
            LifecycleState = ActivityState.Resumed;
            OnResume();
        }

        public void PerformPause()
        {
            LifecycleState = ActivityState.Paused;
            OnPause();
        }

        public void PerformStop()
        {
            LifecycleState = ActivityState.Stopped;
            OnStop();
        }

        public void PerformDestroy()
        {
            LifecycleState = ActivityState.Destroyed;
            OnDestroy();
            ActivityHost.Destroyed(this);
        }

        // Android does not replace Intent before OnNewIntent; the activity does that itself if it wants.
        public void PerformNewIntent(Intent intent) => OnNewIntent(intent);

        public void PerformActivityResult(int requestCode, Result resultCode, Intent data) => OnActivityResult(requestCode, resultCode, data);

        public void PerformRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults) =>
            OnRequestPermissionsResult(requestCode, permissions, grantResults);

        public override string ToString() => GetType().FullName + " (" + LifecycleState + (IsFinishing ? ", finishing" : string.Empty) + ")";
    }

    // The process's one Application object; Application.Context is it.
    public class Application : Context
    {
        internal static readonly Application Instance = new Application();

        internal Application()
        {
        }

        public static Context Context => Instance;
    }

    public abstract class Service : Context
    {
        protected Service()
        {
        }
    }

    public abstract class IntentService : Service
    {
        protected IntentService(string name)
        {
            Name = name;
        }

        internal string Name { get; }

        protected abstract void OnHandleIntent(Intent intent);

        // Host entry point (not Android API): Android calls OnHandleIntent on the service's worker thread
        // (ActivityHost.RunService does that).
        public void PerformHandleIntent(Intent intent) => OnHandleIntent(intent);
    }

    public sealed class ActionBar : Java.Lang.Object
    {
        internal ActionBar()
        {
        }

        // Not Android API: whether Hide was called (the host's screen has no action bar to hide).
        internal bool Hidden { get; private set; }

        public void Hide()
        {
            Hidden = true;
        }

        public void SetIcon(Drawable icon)
        {
        }
    }

    public class AlertDialog : Java.Lang.Object
    {
        private readonly string _title;
        private readonly string _message;
        private readonly string _neutral;

        internal AlertDialog(string title, string message, string neutral, View view)
        {
            _title = title;
            _message = message;
            _neutral = neutral;
            CurrentFocus = view;
        }

        // The view given to Builder.SetView (an input field has the focus).
        public View CurrentFocus { get; }

        public event EventHandler DismissEvent;

        // Recorded as a Dialog call (Target = this dialog); the host closes it with Dismiss.
        public void Show()
        {
            ActivityHost.Record(new PlatformCall(CallKind.Dialog, null)
            {
                Text = _title + ": " + _message + (_neutral != null ? " [" + _neutral + "]" : string.Empty),
                Target = this,
            });
        }

        public void Dismiss()
        {
            DismissEvent?.Invoke(this, EventArgs.Empty);
        }

        public class Builder : Java.Lang.Object
        {
            private string _title;
            private string _message;
            private string _neutral;
            private View _view;

            public Builder(Context context)
            {
            }

            public AlertDialog Create() => new AlertDialog(_title, _message, _neutral, _view);

            public Builder SetMessage(string message)
            {
                _message = message;
                return this;
            }

            public Builder SetNeutralButton(string text, EventHandler<DialogClickEventArgs> handler)
            {
                _neutral = text;
                return this;
            }

            public Builder SetTitle(string title)
            {
                _title = title;
                return this;
            }

            public Builder SetView(View view)
            {
                _view = view;
                return this;
            }
        }
    }

    // What NotificationCompat.Builder.Build makes. The read-only properties are for the host (not Android API).
    public sealed class Notification : Java.Lang.Object
    {
        internal Notification()
        {
        }

        public string Title { get; internal set; }

        public string Text { get; internal set; }

        public string BigText { get; internal set; }

        public int SmallIcon { get; internal set; }

        public bool AutoCancel { get; internal set; }

        public PendingIntent ContentIntent { get; internal set; }

        public IReadOnlyList<Action> Actions { get; internal set; } = new Action[0];

        public override string ToString() => "Notification { title=\"" + Title + "\" text=\"" + Text + "\"" + (Actions.Count > 0 ? " actions=" + Actions.Count : string.Empty) + " }";

        public sealed class Action : Java.Lang.Object
        {
            internal Action(int icon, string title, PendingIntent intent)
            {
                Icon = icon;
                Title = title;
                ActionIntent = intent;
            }

            public int Icon { get; }

            public string Title { get; }

            public PendingIntent ActionIntent { get; }
        }
    }

    public sealed class NotificationManager : Java.Lang.Object
    {
        internal NotificationManager()
        {
        }

        public void Notify(int id, Notification notification)
        {
            ActivityHost.Record(new PlatformCall(CallKind.Notify, null) { RequestCode = id, Notification = notification, Target = notification?.ContentIntent });
        }

        // Takes the notification with that id out of the shade: recorded (as CancelNotification) for the host.
        public void Cancel(int id)
        {
            ActivityHost.Record(new PlatformCall(CallKind.CancelNotification, null) { RequestCode = id });
        }
    }

    public sealed class PendingIntent : Java.Lang.Object
    {
        private readonly Context _context;
        private readonly Intent _intent;
        private bool _sent;

        private PendingIntent(Context context, Intent intent, PendingIntentFlags flags)
        {
            _context = context;
            _intent = intent;
            Flags = flags;
        }

        internal PendingIntentFlags Flags { get; }

        public static PendingIntent GetActivity(Context context, int requestCode, Intent intent, PendingIntentFlags flags) =>
            new PendingIntent(context, intent, flags);

        // Starts the activity, as the system does for the app that made the pending intent: recorded as StartActivity.
        public void Send()
        {
            if (_sent && (Flags & PendingIntentFlags.OneShot) != 0)
            {
                return;
            }
            _sent = true;
            ActivityHost.Record(new PlatformCall(CallKind.StartActivity, _context) { Intent = _intent, Target = this });
        }
    }

    [Flags]
    public enum PendingIntentFlags
    {
        UpdateCurrent = 134217728,
        OneShot = 1073741824,
    }

    public enum Result
    {
        Ok = -1,
        Canceled = 0,
    }
}
