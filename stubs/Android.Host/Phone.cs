// Stands in for the parts of Android that act on what an app asks: the activity manager (one task: launch modes,
// life cycle of the activity on top and of the one it covers, back and home keys, deep links by intent filter), the
// services it starts, the system windows (alert dialogs, action sheets and prompts of Xamarin.Forms, Android dialogs,
// "allow?" screens started for a result), the notification shade, and the push transport (GCM or Pushy) that hands a
// message to the receiver the app declares.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Gms.Gcm;
using Android.OS;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using AUri = Android.Net.Uri;
using AApplication = Android.App.Application;

namespace AndroidHost
{
    // A window over the activity: its buttons answer it.
    internal sealed class Popup
    {
        public string Kind;
        public string Title;
        public string Message;
        public Func<string> Read;
        public Action<string> Write;
        public Action Cancel;
        public readonly List<(string Text, Action Act)> Buttons = new List<(string, Action)>();
    }

    internal sealed class Phone
    {
        // Android's launch modes (the stand-in names only SingleTask).
        private const LaunchMode Standard = 0;
        private const LaunchMode SingleTop = (LaunchMode)1;
        private readonly Action<string> _say;
        private readonly bool _quiet;
        private readonly Type[] _appTypes;
        private bool _foreground = true;
        private int _busy;

        public Phone(Action<string> say, bool quiet)
        {
            _say = say;
            _quiet = quiet;
            _appTypes = typeof(GalneNix.Droid.Resource).Assembly.GetTypes();
            Launcher = _appTypes.FirstOrDefault(t => Attribute<ActivityAttribute>(t)?.MainLauncher == true);
            MessagingCenter.Subscribe<Page, AlertArguments>(this, Page.AlertSignalName, (page, args) => OnMain(() => Alert(args)));
            MessagingCenter.Subscribe<Page, ActionSheetArguments>(this, Page.ActionSheetSignalName, (page, args) => OnMain(() => ActionSheet(args)));
            MessagingCenter.Subscribe<Page, bool>(this, Page.BusySetSignalName, (page, busy) => _busy = Math.Max(0, _busy + (busy ? 1 : -1)));
        }

        public Type Launcher { get; }

        public void Say(string text) => _say(text);

        public List<Activity> Task { get; } = new List<Activity>();

        public List<Popup> Popups { get; } = new List<Popup>();

        public SortedDictionary<int, Notification> Notifications { get; } = new SortedDictionary<int, Notification>();

        public bool Busy => _busy > 0;

        public bool Quit { get; private set; }

        // The activity on screen: the task's top one, while the task is in front.
        public Activity Top => _foreground ? Task.LastOrDefault(a => !a.IsFinishing) : null;

        // ---- keys and the launcher ----

        public void TapLauncherIcon()
        {
            if (Task.Count > 0)
            {
                BringToFront();
                return;
            }
            Start(new Intent(Intent.ActionMain).SetClass(AApplication.Context, Launcher), Launcher);
        }

        public void Home()
        {
            var top = Top;
            if (top == null)
            {
                return;
            }
            _foreground = false;
            Guard("pause/stop", () =>
            {
                top.PerformPause();
                top.PerformStop();
            });
        }

        public void Back()
        {
            if (Popups.Count > 0)
            {
                var popup = Popups[Popups.Count - 1];
                Answer(popup, popup.Cancel);
                return;
            }
            var top = Top;
            if (top != null)
            {
                Guard("back", top.OnBackPressed);
            }
        }

        public void Answer(Popup popup, Action act)
        {
            Popups.Remove(popup);
            Guard("answer", () => act?.Invoke());
        }

        public void Open(string uri) => StartActivity(new Intent(Intent.ActionView, AUri.Parse(uri)));

        public void TapNotification(int id)
        {
            if (!Notifications.TryGetValue(id, out var notification))
            {
                _say("[host] no notification " + id);
                return;
            }
            if (notification.AutoCancel)
            {
                Notifications.Remove(id);
            }
            if (notification.ContentIntent == null)
            {
                _say("[host] notification " + id + " has no content intent");
                return;
            }
            notification.ContentIntent.Send();
        }

        // ---- acting on what the app asked ----

        public void Act(PlatformCall original)
        {
            switch (original.Kind)
            {
                case CallKind.StartActivity:
                    StartActivity(original.Intent);
                    break;
                case CallKind.StartActivityForResult:
                case CallKind.StartResolutionForResult:
                    // Android would start the named screen and later deliver its result with
                    // whatever data it set. Here no activity is started: a popup offers Allow or
                    // Deny, which answers the asker at once with Ok or Canceled and null data.
                    var asker = original.Caller as Activity ?? Top;
                    var ask = new Popup { Kind = "system", Title = original.Intent?.Action ?? "resolve a Google Play services problem", Message = "the app asks to start this screen for a result (code " + original.RequestCode + ")" };
                    ask.Buttons.Add(("Allow", () => asker?.PerformActivityResult(original.RequestCode, Result.Ok, null)));
                    ask.Buttons.Add(("Deny", () => asker?.PerformActivityResult(original.RequestCode, Result.Canceled, null)));
                    ask.Cancel = ask.Buttons[1].Act;
                    Popups.Add(ask);
                    break;
                case CallKind.StartService:
                    // Only IntentService subclasses are run; Android would also start any other
                    // declared Service.
                    if (original.Intent?.ComponentType != null && typeof(IntentService).IsAssignableFrom(original.Intent.ComponentType))
                    {
                        ActivityHost.RunService(original.Intent).ContinueWith(t => Report("service " + original.Intent.ComponentType.Name, t.Exception), TaskContinuationOptions.OnlyOnFaulted);
                    }
                    break;
                case CallKind.Notify:
                    Notifications[original.RequestCode] = original.Notification;
                    _say("[notification " + original.RequestCode + "] " + original.Notification?.Title + ": " + original.Notification?.Text + "   (`tap notification " + original.RequestCode + "`)");
                    break;
                case CallKind.CancelNotification:
                    Notifications.Remove(original.RequestCode);
                    break;
                case CallKind.Dialog:
                    // The stand-in's text reads "title: message [button]"; an input field has the dialog's focus.
                    var dialog = original.Target as AlertDialog;
                    var text = original.Text ?? string.Empty;
                    var open = text.EndsWith("]") ? text.LastIndexOf(" [", StringComparison.Ordinal) : -1;
                    var window = new Popup { Kind = "dialog", Title = open > 0 ? text.Substring(0, open) : text };
                    if (dialog?.CurrentFocus is Android.Widget.TextView field)
                    {
                        window.Read = () => field.Text;
                        window.Write = value => field.Text = value;
                    }
                    // Only one button is offered, and it just dismisses the dialog. On Android a
                    // dialog can have up to three buttons, and tapping one also runs its click
                    // listener.
                    window.Buttons.Add((open > 0 ? text.Substring(open + 2, text.Length - open - 3) : "OK", () => dialog?.Dismiss()));
                    window.Cancel = window.Buttons[0].Act;
                    Popups.Add(window);
                    break;
                case CallKind.Toast:
                    if (_quiet)
                    {
                        _say("[toast] " + original.Text);
                    }
                    break;
                case CallKind.Finish:
                    if (original.Caller is Activity finishing)
                    {
                        Finish(finishing);
                    }
                    break;
                case CallKind.MoveTaskToBack:
                    Home();
                    break;
                case CallKind.OpenUri:
                    // Only printed; Xamarin.Forms on Android would open the address in the
                    // browser.
                    _say("[host] opens in the browser: " + original.Text);
                    break;
                case CallKind.QuitApplication:
                    Quit = true;
                    break;
            }
        }

        private void StartActivity(Intent intent)
        {
            var type = Resolve(intent);
            if (type != null)
            {
                Start(intent, type);
            }
            else
            {
                // On Android, startActivity with an intent that no activity takes throws
                // ActivityNotFoundException; here the caller gets no exception.
                _say(intent?.Data != null ? "[host] opens in the browser: " + intent.Data : "[host] no activity answers " + intent);
            }
        }

        // The activity class an intent names, or the one whose intent filter takes a VIEW of its data's scheme.
        private Type Resolve(Intent intent)
        {
            if (intent?.ComponentType != null)
            {
                return intent.ComponentType;
            }
            var scheme = intent?.Data?.ToString().Split(':')[0];
            // Only the action and the data scheme are matched. Android's resolution also checks
            // the categories and the filter's host, path and MIME type.
            return _appTypes.FirstOrDefault(t => typeof(Activity).IsAssignableFrom(t) && t.GetCustomAttributes(typeof(IntentFilterAttribute), false).OfType<IntentFilterAttribute>()
                .Any(f => f.Actions.Contains(intent?.Action) && string.Equals(f.DataScheme, scheme, StringComparison.OrdinalIgnoreCase)));
        }

        // Android's launch modes: SingleTask reuses the task's instance (clearing what is above it), SingleTop (mode or
        // flag) reuses the top one; both get OnNewIntent. Otherwise a new instance goes on top.
        private void Start(Intent intent, Type type)
        {
            var mode = Attribute<ActivityAttribute>(type)?.LaunchMode ?? Standard;
            var existing = Task.LastOrDefault(a => a.GetType() == type && !a.IsFinishing);
            // Of the intent's flags, only SingleTop is consulted; Android also acts on flags such
            // as ClearTop and NewTask, which are ignored here.
            if (existing != null && mode == LaunchMode.SingleTask)
            {
                foreach (var above in Task.Skip(Task.IndexOf(existing) + 1).ToList())
                {
                    Finish(above);
                }
            }
            else if (existing == null || existing != Task.LastOrDefault(a => !a.IsFinishing) || (mode != SingleTop && (intent.Flags & ActivityFlags.SingleTop) == 0))
            {
                Launch(intent, type);
                return;
            }
            _say("[host] new intent to " + type.Name + ": " + intent);
            var wasForeground = _foreground;
            _foreground = true;
            Guard(type.Name + ".OnNewIntent", () =>
            {
                if (wasForeground && existing.LifecycleState == ActivityState.Resumed)
                {
                    existing.PerformPause();
                }
                existing.PerformNewIntent(intent);
            });
            Resume(existing);
        }

        private void Launch(Intent intent, Type type)
        {
            var below = Top;
            _foreground = true;
            _say("[host] launches " + type.Name + (intent.Action != null ? " (" + intent.Action + ")" : string.Empty));
            var activity = ActivityHost.Create(type, intent);
            Task.Add(activity);
            Guard("pause " + below?.GetType().Name, () => below?.PerformPause());
            Guard(type.Name + ".OnCreate/OnStart/OnResume", () =>
            {
                activity.PerformCreate(null);
                activity.PerformStart();
                activity.PerformResume();
            });
            Guard("stop " + below?.GetType().Name, () => below?.PerformStop());
        }

        private void BringToFront()
        {
            _foreground = true;
            var top = Top;
            if (top != null)
            {
                Resume(top);
            }
        }

        private void Resume(Activity activity)
        {
            Guard(activity.GetType().Name + " start/resume", () =>
            {
                if (activity.LifecycleState == ActivityState.Stopped)
                {
                    activity.PerformStart();
                }
                if (activity.LifecycleState != ActivityState.Resumed)
                {
                    activity.PerformResume();
                }
            });
        }

        private void Finish(Activity activity)
        {
            if (!Task.Contains(activity))
            {
                return;
            }
            var wasTop = activity == Task.LastOrDefault();
            Task.Remove(activity);
            Guard(activity.GetType().Name + " finish", () =>
            {
                if (activity.LifecycleState == ActivityState.Resumed)
                {
                    activity.PerformPause();
                }
                if (wasTop && _foreground && Task.Count > 0)
                {
                    Resume(Task[Task.Count - 1]);
                }
                if (activity.LifecycleState == ActivityState.Paused || activity.LifecycleState == ActivityState.Started)
                {
                    activity.PerformStop();
                }
                activity.PerformDestroy();
            });
            _say("[host] " + activity.GetType().Name + " finished" + (Task.Count == 0 ? "; the task is empty (`launcher` starts the app again)" : string.Empty));
        }

        // ---- pushes ----

        // A push message as the transport hands it over: each JSON field becomes a string extra (objects as JSON text).
        public void Push(string json, string transport)
        {
            var broadcast = new Intent("pushy.me");
            var data = new Bundle();
            using (var document = JsonDocument.Parse(json))
            {
                foreach (var field in document.RootElement.EnumerateObject())
                {
                    var value = field.Value.ValueKind == JsonValueKind.String ? field.Value.GetString() : field.Value.GetRawText();
                    broadcast.PutExtra(field.Name, value);
                    data.PutString(field.Name, value);
                }
            }
            var gcm = _appTypes.FirstOrDefault(t => typeof(GcmListenerService).IsAssignableFrom(t) && !t.IsAbstract);
            if (transport != "pushy" && gcm != null)
            {
                // Google Play services calls the listener service on a worker thread of its own.
                _say("[host] GCM message to " + gcm.Name);
                var service = (GcmListenerService)Activator.CreateInstance(gcm, true);
                System.Threading.Tasks.Task.Run(() => service.OnMessageReceived("host", data)).ContinueWith(t => Report(gcm.Name + ".OnMessageReceived", t.Exception), TaskContinuationOptions.OnlyOnFaulted);
                return;
            }
            // Pushy sends a broadcast: receivers declared for "pushy.me" and those registered at run time, on the main thread.
            var declared = _appTypes.Where(t => typeof(BroadcastReceiver).IsAssignableFrom(t) && !t.IsAbstract && t.GetCustomAttributes(typeof(IntentFilterAttribute), false)
                .OfType<IntentFilterAttribute>().Any(f => f.Actions.Contains("pushy.me"))).ToList();
            foreach (var receiverType in declared)
            {
                _say("[host] Pushy broadcast to " + receiverType.Name);
                Guard(receiverType.Name + ".OnReceive", () => ((BroadcastReceiver)Activator.CreateInstance(receiverType, true)).OnReceive(AApplication.Context, broadcast));
            }
            var registered = ActivityHost.DeliverBroadcast(broadcast);
            if (declared.Count + registered == 0)
            {
                _say("[host] no receiver for pushes (" + transport + ")");
            }
        }

        // ---- Xamarin.Forms' pop-ups (what its Android platform shows for DisplayAlert / DisplayActionSheet) ----

        private void Alert(AlertArguments args)
        {
            var popup = new Popup { Kind = "alert", Title = args.Title, Message = args.Message, Cancel = () => args.SetResult(false) };
            if (args.Accept != null)
            {
                popup.Buttons.Add((args.Accept, () => args.SetResult(true)));
            }
            if (args.Cancel != null)
            {
                popup.Buttons.Add((args.Cancel, () => args.SetResult(false)));
            }
            Popups.Add(popup);
        }

        private void ActionSheet(ActionSheetArguments args)
        {
            var popup = new Popup { Kind = "action sheet", Title = args.Title, Cancel = () => args.SetResult(args.Cancel) };
            foreach (var text in (args.Buttons ?? new string[0]).Concat(new[] { args.Destruction, args.Cancel }).Where(b => b != null))
            {
                var chosen = text;
                popup.Buttons.Add((chosen, () => args.SetResult(chosen)));
            }
            Popups.Add(popup);
        }

        // ---- helpers ----

        private static void OnMain(Action action)
        {
            if (Looper.MainLooper.IsCurrentThread)
            {
                action();
            }
            else
            {
                Xamarin.Forms.Device.BeginInvokeOnMainThread(action);
            }
        }

        internal void Guard(string what, Action action)
        {
            try
            {
                action();
            }
            catch (Exception exception)
            {
                Report(what, exception);
            }
        }

        internal void Report(string where, Exception exception)
        {
            var inner = exception is AggregateException aggregate && aggregate.InnerExceptions.Count == 1 ? aggregate.InnerException : exception;
            inner = inner is TargetInvocationException invocation && invocation.InnerException != null ? invocation.InnerException : inner;
            _say("[host] EXCEPTION in " + where + ": " + inner);
        }

        private static T Attribute<T>(Type type) where T : System.Attribute => type?.GetCustomAttributes(typeof(T), false).OfType<T>().FirstOrDefault();
    }
}
