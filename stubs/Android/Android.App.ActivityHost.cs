// Not an Android API: the host side of this stand-in. Android itself (the launcher, the activity manager, the
// notification shade, the permission dialog) is a program that cannot be had here; a host program plays its part
// through this class. What the app asks of the system (start an activity or a service, show a notification, ask for
// a permission, show a toast or a dialog ...) is recorded here, printed as one line each, and left for the host to act on.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Android.Content;
using Android.Content.PM;
using Android.OS;

namespace Android.App
{
    public enum CallKind
    {
        StartActivity,
        StartActivityForResult,
        StartResolutionForResult,
        StartService,
        Notify,
        CancelNotification,
        RequestPermissions,
        Toast,
        Dialog,
        Finish,
        MoveTaskToBack,
        RegisterReceiver,
        UnregisterReceiver,
        RegisterContentObserver,
        SetStreamVolume,
        Vibrate,
        CancelVibration,
        PlayRingtone,
        StopRingtone,
        PlayAudioTrack,
        OpenUri,
        QuitApplication,
        CreateBond,
    }

    // One thing the app asked of the system.
    public sealed class PlatformCall
    {
        internal PlatformCall(CallKind kind, object caller)
        {
            Kind = kind;
            Caller = caller;
            Time = DateTime.Now;
        }

        public long Sequence { get; internal set; }

        public DateTime Time { get; }

        public CallKind Kind { get; }

        // The Context (activity, service, application) or object that made the call; may be null.
        public object Caller { get; }

        // StartActivity*, StartService, RegisterReceiver (null), a PendingIntent sent (as StartActivity).
        public Intent Intent { get; internal set; }

        // StartActivityForResult / StartResolutionForResult / RequestPermissions: the request code; Notify and
        // CancelNotification: the notification id.
        public int RequestCode { get; internal set; }

        public Notification Notification { get; internal set; }

        public string[] Permissions { get; internal set; }

        // Toast text, dialog title and message, URI, ringtone, volume, the device CreateBond bonds ...
        public string Text { get; internal set; }

        // The receiver, content observer, dialog or pending intent the call is about.
        public object Target { get; internal set; }

        public override string ToString()
        {
            var parts = new List<string> { Kind.ToString() };
            if (Caller != null)
            {
                parts.Add("from=" + Caller.GetType().Name);
            }
            if (Kind == CallKind.Notify || Kind == CallKind.CancelNotification || Kind == CallKind.StartActivityForResult || Kind == CallKind.StartResolutionForResult || Kind == CallKind.RequestPermissions)
            {
                parts.Add((Kind == CallKind.Notify || Kind == CallKind.CancelNotification ? "id=" : "code=") + RequestCode);
            }
            if (Intent != null)
            {
                parts.Add(Intent.ToString());
            }
            if (Permissions != null)
            {
                parts.Add("[" + string.Join(", ", Permissions) + "]");
            }
            if (Notification != null)
            {
                parts.Add(Notification.ToString());
            }
            if (Text != null)
            {
                parts.Add("\"" + Text + "\"");
            }
            return string.Join(" ", parts);
        }
    }

    public static class ActivityHost
    {
        private static readonly object Gate = new object();
        private static readonly List<PlatformCall> Calls = new List<PlatformCall>();
        private static readonly HashSet<string> Denied = new HashSet<string>();
        private static readonly List<Activity> Alive = new List<Activity>();
        private static readonly List<KeyValuePair<BroadcastReceiver, IntentFilter>> Receivers = new List<KeyValuePair<BroadcastReceiver, IntentFilter>>();
        private static int _taken;
        private static long _sequence;

        // Print each recorded call as one line ("[android] ...") to Output (standard output unless set).
        public static bool Echo { get; set; } = true;

        public static TextWriter Output { get; set; }

        // Raised (on the calling thread) for each recorded call, after it is recorded.
        public static event Action<PlatformCall> Called;

        // Every call recorded so far, oldest first (a copy).
        public static IReadOnlyList<PlatformCall> Recorded
        {
            get
            {
                lock (Gate)
                {
                    return Calls.ToArray();
                }
            }
        }

        // The calls recorded since the last TakeNew.
        public static IReadOnlyList<PlatformCall> TakeNew()
        {
            lock (Gate)
            {
                var fresh = Calls.Skip(_taken).ToArray();
                _taken = Calls.Count;
                return fresh;
            }
        }

        public static IReadOnlyList<PlatformCall> RecordedOf(CallKind kind)
        {
            lock (Gate)
            {
                return Calls.Where(c => c.Kind == kind).ToArray();
            }
        }

        public static void ClearRecorded()
        {
            lock (Gate)
            {
                Calls.Clear();
                _taken = 0;
            }
        }

        internal static PlatformCall Record(PlatformCall call)
        {
            lock (Gate)
            {
                call.Sequence = ++_sequence;
                Calls.Add(call);
            }
            if (Echo)
            {
                var output = Output ?? Console.Out;
                lock (output)
                {
                    output.WriteLine("[android] " + call);
                }
            }
            Called?.Invoke(call);
            return call;
        }

        // ---- resources ----

        // The texts Context.GetString returns, by resource id (the app's Resource.String ids); there are no res/ files.
        public static IDictionary<int, string> StringResources { get; } = new System.Collections.Concurrent.ConcurrentDictionary<int, string>();

        // ---- permissions: every permission is granted unless the host denies it ----

        // When true (the default), ActivityCompat.RequestPermissions is answered like a user would: the result
        // (granted unless denied here) is posted to the main thread queue, to the activity's OnRequestPermissionsResult.
        public static bool AutoAnswerPermissionRequests { get; set; } = true;

        public static void DenyPermission(string permission)
        {
            lock (Gate)
            {
                Denied.Add(permission);
            }
        }

        public static void GrantPermission(string permission)
        {
            lock (Gate)
            {
                Denied.Remove(permission);
            }
        }

        public static bool IsPermissionGranted(string permission)
        {
            lock (Gate)
            {
                return !Denied.Contains(permission);
            }
        }

        internal static void RequestPermissions(Activity activity, string[] permissions, int requestCode)
        {
            Record(new PlatformCall(CallKind.RequestPermissions, activity) { Permissions = permissions, RequestCode = requestCode });
            if (!AutoAnswerPermissionRequests || activity == null)
            {
                return;
            }
            var answer = (permissions ?? new string[0]).Select(p => IsPermissionGranted(p) ? Permission.Granted : Permission.Denied).ToArray();
            Looper.MainLooper.Post(() => activity.PerformRequestPermissionsResult(requestCode, permissions, answer), 0);
        }

        // ---- activities ----

        // The activities created (PerformCreate) and not yet destroyed, oldest first.
        public static IReadOnlyList<Activity> Activities
        {
            get
            {
                lock (Gate)
                {
                    return Alive.ToArray();
                }
            }
        }

        internal static void Created(Activity activity)
        {
            lock (Gate)
            {
                Alive.Remove(activity);
                Alive.Add(activity);
            }
        }

        internal static void Destroyed(Activity activity)
        {
            lock (Gate)
            {
                Alive.Remove(activity);
            }
        }

        // Instantiates the activity class an intent names (new Intent(context, typeof(X))) and gives it the intent;
        // no life-cycle method runs yet.
        public static Activity Create(Intent intent)
        {
            if (intent?.ComponentType == null)
            {
                throw new ArgumentException("the intent names no activity class", nameof(intent));
            }
            return Create(intent.ComponentType, intent);
        }

        public static Activity Create(Type activityType, Intent intent = null)
        {
            var activity = (Activity)Activator.CreateInstance(activityType, true);
            activity.Intent = intent ?? new Intent(Intent.ActionMain).SetClass(Application.Context, activityType);
            return activity;
        }

        // Create, then OnCreate(savedInstanceState), OnStart, OnResume: what Android does when it launches an activity.
        public static Activity Launch(Intent intent, Bundle savedInstanceState = null)
        {
            var activity = Create(intent);
            Start(activity, savedInstanceState);
            return activity;
        }

        public static T Launch<T>(Intent intent = null, Bundle savedInstanceState = null) where T : Activity
        {
            var activity = (T)Create(typeof(T), intent);
            Start(activity, savedInstanceState);
            return activity;
        }

        private static void Start(Activity activity, Bundle savedInstanceState)
        {
            activity.PerformCreate(savedInstanceState);
            activity.PerformStart();
            activity.PerformResume();
        }

        // ---- services ----

        // Runs the service an intent names, as Android would after StartService: an IntentService gets the intent in
        // OnHandleIntent on a worker thread. Returns when the service is done.
        public static Task RunService(Intent intent)
        {
            if (intent?.ComponentType == null || !typeof(Service).IsAssignableFrom(intent.ComponentType))
            {
                throw new ArgumentException("the intent names no service class", nameof(intent));
            }
            var service = (Service)Activator.CreateInstance(intent.ComponentType, true);
            if (service is IntentService intentService)
            {
                return Task.Run(() => intentService.PerformHandleIntent(intent));
            }
            return Task.CompletedTask;
        }

        // ---- broadcasts ----

        internal static void Register(BroadcastReceiver receiver, IntentFilter filter)
        {
            lock (Gate)
            {
                Receivers.Add(new KeyValuePair<BroadcastReceiver, IntentFilter>(receiver, filter));
            }
        }

        internal static void Unregister(BroadcastReceiver receiver)
        {
            lock (Gate)
            {
                Receivers.RemoveAll(r => ReferenceEquals(r.Key, receiver));
            }
        }

        // Delivers a broadcast to the receivers registered with Context.RegisterReceiver whose filter has the
        // intent's action (receivers declared by [BroadcastReceiver] are the host's to create). Returns how many got it.
        public static int DeliverBroadcast(Intent intent, Context context = null)
        {
            KeyValuePair<BroadcastReceiver, IntentFilter>[] matching;
            lock (Gate)
            {
                matching = Receivers.Where(r => r.Value != null && r.Value.Action == intent?.Action).ToArray();
            }
            foreach (var receiver in matching)
            {
                receiver.Key.OnReceive(context ?? Application.Context, intent);
            }
            return matching.Length;
        }

        // ---- the main thread (see Looper) ----

        // Runs the main-thread messages that are due, on the calling thread (which becomes the main thread).
        public static int Pump() => Looper.MainLooper.RunPending();

        // Pumps until the condition holds (checked between messages) or the timeout passes; true if it holds.
        public static bool PumpUntil(Func<bool> condition, TimeSpan timeout) => Looper.MainLooper.RunUntil(condition, timeout);

        // Pumps for the given time, waiting for delayed messages and timers as they fall due.
        public static int PumpFor(TimeSpan duration) => Looper.MainLooper.RunFor(duration);
    }
}
