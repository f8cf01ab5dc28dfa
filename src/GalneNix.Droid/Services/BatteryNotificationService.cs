/*
 * Register creates one BatteryReceiver bound to this service and subscribes it to battery-change
 * broadcasts on the application context. Each broadcast the receiver gets is handed to
 * OnBatteryChanged, which reads the extras through ReadInt and recomputes the percentage.
 * _lowReported is the only state kept between broadcasts. Register and UnRegister do nothing when
 * repeated, and UnRegister drops the receiver so a later Register subscribes afresh.
 */
using System;
using System.Globalization;
using Android.Content;
using GalneNix.Services.Interfaces;
using AndroidApplication = Android.App.Application;

namespace GalneNix.Droid.Services
{
    /// <summary>
    /// The phone's battery: while registered, every battery broadcast (ACTION_BATTERY_CHANGED, extras "level" and
    /// "scale") updates CurrentBatteryState in percent, and a level at or below LowBatteryThreshold raises BatteryLow
    /// once per drop below it.
    /// </summary>
    public class BatteryNotificationService : IBatteryNotificationService
    {
        public const string ActionBatteryChanged = "android.intent.action.BATTERY_CHANGED";

        private BatteryReceiver _receiver;
        /// <summary>
        /// Set once BatteryLow has fired for the current low spell; a reading back above the
        /// threshold clears it and arms the event again.
        /// </summary>
        private bool _lowReported;

        public BatteryNotificationService()
        {
            LowBatteryThreshold = 15;
            CurrentBatteryState = 100;
        }

        public int LowBatteryThreshold { get; set; }

        public int CurrentBatteryState { get; set; }

        public event EventHandler<int> BatteryLow;

        public void Register()
        {
            if (_receiver != null)
            {
                return;
            }
            _receiver = new BatteryReceiver(this);
            AndroidApplication.Context.RegisterReceiver(_receiver, new IntentFilter(ActionBatteryChanged));
        }

        public void UnRegister()
        {
            if (_receiver == null)
            {
                return;
            }
            AndroidApplication.Context.UnregisterReceiver(_receiver);
            _receiver = null;
        }

        private void OnBatteryChanged(Intent intent)
        {
            var level = ReadInt(intent, "level");
            var scale = ReadInt(intent, "scale");
            // A missing or unreadable extra reads as -1, and a zero scale would divide by zero, so
            // such broadcasts leave every state untouched.
            if (level < 0 || scale <= 0)
            {
                return;
            }
            // Integer division truncates: level 31 of scale 200 gives 15, which counts as low at
            // the default threshold of 15.
            CurrentBatteryState = level * 100 / scale;
            if (CurrentBatteryState > LowBatteryThreshold)
            {
                _lowReported = false;
                return;
            }
            if (!_lowReported)
            {
                _lowReported = true;
                BatteryLow?.Invoke(this, CurrentBatteryState);
            }
        }

        private static int ReadInt(Intent intent, string name)
        {
            var value = intent?.Extras?.Get(name);
            int result;
            // The extra is parsed from its text form; -1 marks a missing or non-integer value,
            // which OnBatteryChanged rejects.
            return value != null && int.TryParse(value.ToString(), NumberStyles.Integer, CultureInfo.InvariantCulture, out result) ? result : -1;
        }

        private sealed class BatteryReceiver : BroadcastReceiver
        {
            private readonly BatteryNotificationService _service;

            public BatteryReceiver(BatteryNotificationService service)
            {
                _service = service;
            }

            public override void OnReceive(Context context, Intent intent)
            {
                _service.OnBatteryChanged(intent);
            }
        }
    }
}
