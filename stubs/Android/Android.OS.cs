// Stand-in for Mono.Android's Android.OS: Build.VERSION, Bundle (in memory), Environment (external storage in a
// folder of this machine), Handler, PowerManager, Vibrator. The main thread's Looper is in Android.OS.Looper.cs.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Android.App;
using Android.Content;

namespace Android.OS
{
    public static class Build
    {
        public static class VERSION
        {
            // The stand-in device runs Android 9 (API 28).
            public static BuildVersionCodes SdkInt => (BuildVersionCodes)28;
        }
    }

    public enum BuildVersionCodes
    {
        Lollipop = 21,
        M = 23,
    }

    public sealed class Bundle : Java.Lang.Object
    {
        private readonly Dictionary<string, object> _values = new Dictionary<string, object>();
        private readonly List<string> _order = new List<string>();

        public Bundle()
        {
        }

        internal Bundle(Bundle other)
        {
            lock (other._values)
            {
                foreach (var key in other._order)
                {
                    Put(key, other._values[key]);
                }
            }
        }

        public bool ContainsKey(string key)
        {
            lock (_values)
            {
                return key != null && _values.ContainsKey(key);
            }
        }

        public Java.Lang.Object Get(string key)
        {
            lock (_values)
            {
                return key != null && _values.TryGetValue(key, out var value) ? Java.Lang.JavaValue.Wrap(value) : null;
            }
        }

        // Null when the key is missing or holds something other than a string (as on Android).
        public string GetString(string key)
        {
            lock (_values)
            {
                return key != null && _values.TryGetValue(key, out var value) ? value as string : null;
            }
        }

        public ICollection<string> KeySet()
        {
            lock (_values)
            {
                return _order.ToList();
            }
        }

        public void PutInt(string key, int value) => Put(key, value);

        public void PutString(string key, string value) => Put(key, value);

        /// <summary>
        /// A null key makes the Dictionary throw here, while Android's Bundle accepts null keys.
        /// </summary>
        private void Put(string key, object value)
        {
            lock (_values)
            {
                if (!_values.ContainsKey(key))
                {
                    _order.Add(key);
                }
                _values[key] = value;
            }
        }

        public override string ToString() => "Bundle[{" + string.Join(", ", KeySet().Select(k => k + "=" + Get(k))) + "}]";
    }

    public static class Environment
    {
        private static string _root;

        // Not Android API: the folder that stands for the shared external storage ("/sdcard"). Default: the
        // environment variable ANDROID_EXTERNAL_STORAGE, else android-sdcard in the temporary folder.
        public static string ExternalStorageRoot
        {
            get => _root ?? (_root = System.Environment.GetEnvironmentVariable("ANDROID_EXTERNAL_STORAGE") ?? Path.Combine(Path.GetTempPath(), "android-sdcard"));
            set => _root = value;
        }

        public static Java.IO.File GetExternalStoragePublicDirectory(string type) => new Java.IO.File(Path.Combine(ExternalStorageRoot, type ?? string.Empty));
    }

    // Posts to a Looper's queue (the main thread's unless told otherwise).
    public class Handler : Java.Lang.Object
    {
        private readonly Looper _looper;

        public Handler()
            : this(Looper.MainLooper)
        {
        }

        public Handler(Looper looper)
        {
            _looper = looper ?? Looper.MainLooper;
        }

        internal Looper Looper => _looper;

        /// <summary>
        /// Always true, and a null action is dropped by Post; Android's returns false when the
        /// looper is quitting.
        /// </summary>
        public bool PostDelayed(Action action, long delayMillis)
        {
            _looper.Post(action, delayMillis);
            return true;
        }
    }

    public interface IBinder
    {
    }

    public sealed class PowerManager : Java.Lang.Object
    {
        internal PowerManager()
        {
        }

        public static PowerManager FromContext(Context context) => (PowerManager)(context ?? Application.Context).GetSystemService("power");

        /// <summary>
        /// The level, flags and tag are ignored and the lock only counts; nothing keeps the device
        /// awake.
        /// </summary>
        public WakeLock NewWakeLock(WakeLockFlags levelAndFlags, string tag) => new WakeLock();

        public sealed class WakeLock : Java.Lang.Object
        {
            internal WakeLock()
            {
            }

            private int _count;

            public bool IsHeld => _count > 0;

            public void Acquire()
            {
                _count++;
            }

            /// <summary>
            /// Releasing more often than acquiring drives the count below zero here, where
            /// Android's reference-counted lock throws.
            /// </summary>
            public void Release()
            {
                _count--;
            }
        }
    }

    [Flags]
    public enum WakeLockFlags
    {
        Partial = 1,
    }

    public sealed class Vibrator : Java.Lang.Object
    {
        internal Vibrator()
        {
        }

        public void Cancel()
        {
            ActivityHost.Record(new PlatformCall(CallKind.CancelVibration, null));
        }

        /// <summary>
        /// Nothing vibrates: the pattern and repeat index are only recorded in ActivityHost as
        /// text.
        /// </summary>
        public void Vibrate(long[] pattern, int repeat)
        {
            ActivityHost.Record(new PlatformCall(CallKind.Vibrate, null)
            {
                Text = "pattern=" + string.Join(",", pattern ?? new long[0]) + (repeat >= 0 ? " repeat from " + repeat : string.Empty),
            });
        }
    }
}
