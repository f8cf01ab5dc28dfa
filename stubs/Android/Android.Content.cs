// Stand-in for Mono.Android's Android.Content: Context, Intent and IntentFilter, BroadcastReceiver, ContentResolver,
// and SharedPreferences, all in memory. Starting an activity or a service is recorded in ActivityHost for the host.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content.Res;
using Android.Database;
using Android.Media;
using Android.OS;
using Android.Views.InputMethods;

namespace Android.Content
{
    public abstract class Context : Java.Lang.Object
    {
        public const string AudioService = "audio";
        public const string NotificationService = "notification";
        public const string VibratorService = "vibrator";

        private static readonly ConcurrentDictionary<string, Java.Lang.Object> SystemServices = new ConcurrentDictionary<string, Java.Lang.Object>();

        protected Context()
        {
        }

        public virtual Context ApplicationContext => Application.Instance;

        public virtual ContentResolver ContentResolver => ContentResolver.Instance;

        public virtual Resources Resources => Resources.Instance;

        public virtual Resources.Theme Theme => Resources.Instance.DefaultTheme;

        // The text the host put in ActivityHost.StringResources under that id; null when it has none.
        public string GetString(int resId) => ActivityHost.StringResources.TryGetValue(resId, out var text) ? text : null;

        // One object per service name for the whole process; null for a name this stand-in does not serve.
        public virtual Java.Lang.Object GetSystemService(string name)
        {
            switch (name)
            {
                case AudioService:
                    return SystemServices.GetOrAdd(name, _ => new AudioManager());
                case NotificationService:
                    return SystemServices.GetOrAdd(name, _ => new NotificationManager());
                case VibratorService:
                    return SystemServices.GetOrAdd(name, _ => new Vibrator());
                case "input_method":
                    return SystemServices.GetOrAdd(name, _ => new InputMethodManager());
                case "power":
                    return SystemServices.GetOrAdd(name, _ => new PowerManager());
                default:
                    return null;
            }
        }

        // The receiver gets the broadcasts the host delivers with ActivityHost.DeliverBroadcast.
        public virtual Intent RegisterReceiver(BroadcastReceiver receiver, IntentFilter filter)
        {
            ActivityHost.Register(receiver, filter);
            ActivityHost.Record(new PlatformCall(CallKind.RegisterReceiver, this) { Target = receiver, Text = filter?.Action });
            // Always null here, whereas Android returns the current sticky broadcast that matches
            // the filter when there is one.
            return null;
        }

        public virtual void UnregisterReceiver(BroadcastReceiver receiver)
        {
            ActivityHost.Unregister(receiver);
            ActivityHost.Record(new PlatformCall(CallKind.UnregisterReceiver, this) { Target = receiver });
        }

        public virtual void StartActivity(Intent intent)
        {
            ActivityHost.Record(new PlatformCall(CallKind.StartActivity, this) { Intent = intent });
        }

        public virtual void StartService(Intent service)
        {
            ActivityHost.Record(new PlatformCall(CallKind.StartService, this) { Intent = service });
        }
    }

    public class Intent : Java.Lang.Object
    {
        public const string ActionMain = "android.intent.action.MAIN";
        public const string ActionView = "android.intent.action.VIEW";
        public const string CategoryBrowsable = "android.intent.category.BROWSABLE";
        public const string CategoryDefault = "android.intent.category.DEFAULT";

        private string _action;
        private Bundle _extras;

        public Intent(Context packageContext, Type type)
        {
            // The context is ignored and only the class is kept, whereas Android also takes the
            // package name from the context to build the component.
            ComponentType = type;
        }

        public Intent(string action)
        {
            _action = action;
        }

        public Intent(string action, Android.Net.Uri uri)
        {
            _action = action;
            Data = uri;
        }

        public string Action => _action;

        public Android.Net.Uri Data { get; }

        // A copy of the extras, or null when there are none (as on Android).
        public Bundle Extras => _extras == null ? null : new Bundle(_extras);

        public ActivityFlags Flags { get; set; }

        // Not Android API: the class the intent names (its component), or null.
        public Type ComponentType { get; private set; }

        public Intent AddFlags(ActivityFlags flags)
        {
            Flags |= flags;
            return this;
        }

        public string GetStringExtra(string name) => _extras?.GetString(name);

        public Intent PutExtra(string name, int value)
        {
            (_extras ?? (_extras = new Bundle())).PutInt(name, value);
            return this;
        }

        public Intent PutExtra(string name, string value)
        {
            (_extras ?? (_extras = new Bundle())).PutString(name, value);
            return this;
        }

        public Intent SetAction(string action)
        {
            _action = action;
            return this;
        }

        public Intent SetClass(Context packageContext, Type type)
        {
            ComponentType = type;
            return this;
        }

        /// <summary>
        /// Unlike Android, which prints flags in hex and shows extras only as "(has extras)", this
        /// lists flags by name and every extra with its value.
        /// </summary>
        public override string ToString()
        {
            var parts = new List<string>();
            if (_action != null)
            {
                parts.Add("act=" + _action);
            }
            if (Data != null)
            {
                parts.Add("dat=" + Data);
            }
            if (ComponentType != null)
            {
                parts.Add("cmp=" + ComponentType.FullName);
            }
            if (Flags != 0)
            {
                parts.Add("flg=" + Flags);
            }
            if (_extras != null)
            {
                parts.Add("extras={" + string.Join(", ", _extras.KeySet().Select(k => k + "=" + _extras.Get(k))) + "}");
            }
            return "Intent { " + string.Join(" ", parts) + " }";
        }
    }

    public class IntentFilter : Java.Lang.Object
    {
        public IntentFilter(string action)
        {
            Action = action;
        }

        internal string Action { get; }
    }

    [Flags]
    public enum ActivityFlags
    {
        NewTask = 268435456,
        SingleTop = 536870912,
    }

    public abstract class BroadcastReceiver : Java.Lang.Object
    {
        protected BroadcastReceiver()
        {
        }

        public abstract void OnReceive(Context context, Intent intent);
    }

    public sealed class DialogClickEventArgs : EventArgs
    {
        internal DialogClickEventArgs()
        {
        }
    }

    // One for the process; observers registered here hear the changes the stand-in itself makes (a volume change
    // changes the system settings).
    public sealed class ContentResolver : Java.Lang.Object
    {
        internal static readonly ContentResolver Instance = new ContentResolver();

        private readonly List<Tuple<Android.Net.Uri, bool, ContentObserver>> _observers = new List<Tuple<Android.Net.Uri, bool, ContentObserver>>();

        private ContentResolver()
        {
        }

        public void RegisterContentObserver(Android.Net.Uri uri, bool notifyForDescendents, ContentObserver observer)
        {
            lock (_observers)
            {
                _observers.Add(Tuple.Create(uri, notifyForDescendents, observer));
            }
            ActivityHost.Record(new PlatformCall(CallKind.RegisterContentObserver, null) { Text = uri?.ToString(), Target = observer });
        }

        internal void NotifyChange(Android.Net.Uri uri)
        {
            var changed = uri.ToString();
            ContentObserver[] hearing;
            lock (_observers)
            {
                // An observer matches only on its exact URI, or on a descendant when it asked for
                // descendants. On Android an observer also hears a change to an ancestor of its
                // URI, which does not happen here.
                hearing = _observers
                    .Where(o => o.Item1 != null && (o.Item1.ToString() == changed || (o.Item2 && changed.StartsWith(o.Item1.ToString().TrimEnd('/') + "/", StringComparison.Ordinal))))
                    .Select(o => o.Item3)
                    .ToArray();
            }
            foreach (var observer in hearing)
            {
                observer.DispatchChange(false);
            }
        }
    }

    public interface ISharedPreferences : IDisposable
    {
        IDictionary<string, object> All { get; }

        bool Contains(string key);

        ISharedPreferencesEditor Edit();

        bool GetBoolean(string key, bool defValue);

        float GetFloat(string key, float defValue);

        int GetInt(string key, int defValue);

        long GetLong(string key, long defValue);

        string GetString(string key, string defValue);
    }

    public interface ISharedPreferencesEditor : IDisposable
    {
        void Apply();

        ISharedPreferencesEditor Clear();

        bool Commit();

        ISharedPreferencesEditor PutBoolean(string key, bool value);

        ISharedPreferencesEditor PutFloat(string key, float value);

        ISharedPreferencesEditor PutInt(string key, int value);

        ISharedPreferencesEditor PutLong(string key, long value);

        ISharedPreferencesEditor PutString(string key, string value);

        ISharedPreferencesEditor Remove(string key);
    }

    // A named preference file, kept in memory for the life of the process.
    internal sealed class SharedPreferences : Java.Lang.Object, ISharedPreferences
    {
        private static readonly ConcurrentDictionary<string, SharedPreferences> Files = new ConcurrentDictionary<string, SharedPreferences>();

        private readonly Dictionary<string, object> _values = new Dictionary<string, object>();

        private SharedPreferences()
        {
        }

        internal static SharedPreferences Named(string name) => Files.GetOrAdd(name, _ => new SharedPreferences());

        public IDictionary<string, object> All
        {
            get
            {
                lock (_values)
                {
                    return new Dictionary<string, object>(_values);
                }
            }
        }

        public bool Contains(string key)
        {
            lock (_values)
            {
                return _values.ContainsKey(key);
            }
        }

        public ISharedPreferencesEditor Edit() => new Editor(this);

        public bool GetBoolean(string key, bool defValue) => Get(key, defValue);

        public float GetFloat(string key, float defValue) => Get(key, defValue);

        public int GetInt(string key, int defValue) => Get(key, defValue);

        public long GetLong(string key, long defValue) => Get(key, defValue);

        public string GetString(string key, string defValue) => Get(key, defValue);

        // Like Android, asking for a key stored with another type throws (ClassCastException there).
        private T Get<T>(string key, T defValue)
        {
            lock (_values)
            {
                if (key == null || !_values.TryGetValue(key, out var value))
                {
                    return defValue;
                }
                if (value is T typed)
                {
                    return typed;
                }
                throw new InvalidCastException(value.GetType().Name + " stored under \"" + key + "\" cannot be read as " + typeof(T).Name);
            }
        }

        private sealed class Editor : Java.Lang.Object, ISharedPreferencesEditor
        {
            private readonly SharedPreferences _file;
            private readonly Dictionary<string, object> _changes = new Dictionary<string, object>();
            private readonly HashSet<string> _removed = new HashSet<string>();
            private bool _clear;

            internal Editor(SharedPreferences file)
            {
                _file = file;
            }

            public void Apply() => Commit();

            public bool Commit()
            {
                lock (_file._values)
                {
                    if (_clear)
                    {
                        _file._values.Clear();
                    }
                    foreach (var key in _removed)
                    {
                        _file._values.Remove(key);
                    }
                    foreach (var change in _changes)
                    {
                        if (change.Value == null)
                        {
                            _file._values.Remove(change.Key);
                        }
                        else
                        {
                            _file._values[change.Key] = change.Value;
                        }
                    }
                }
                _changes.Clear();
                _removed.Clear();
                _clear = false;
                // Always true, because nothing goes to disk, whereas Android's commit returns
                // false when the write fails.
                return true;
            }

            public ISharedPreferencesEditor Clear()
            {
                _clear = true;
                return this;
            }

            public ISharedPreferencesEditor PutBoolean(string key, bool value) => Put(key, value);

            public ISharedPreferencesEditor PutFloat(string key, float value) => Put(key, value);

            public ISharedPreferencesEditor PutInt(string key, int value) => Put(key, value);

            public ISharedPreferencesEditor PutLong(string key, long value) => Put(key, value);

            public ISharedPreferencesEditor PutString(string key, string value) => Put(key, value);

            public ISharedPreferencesEditor Remove(string key)
            {
                _changes.Remove(key);
                _removed.Add(key);
                return this;
            }

            private ISharedPreferencesEditor Put(string key, object value)
            {
                _removed.Remove(key);
                _changes[key] = value;
                return this;
            }
        }
    }
}
