using System;
using GalneNix.Models;

namespace GalneNix.ViewModels
{
    /// <summary>
    /// Debounces a value that changes in quick succession (a slider being dragged): the value
    /// given last is handed to OnSetValue once MillisecondsToWait have passed without a newer one.
    /// Each UpdateValue restarts the wait. The callback runs once, on the UI thread.
    /// </summary>
    public class TimeableValueChange
    {
        /// <summary>
        /// Wait after the last slider move before its value is applied.
        /// </summary>
        public const int IntervalInMillisecondsToProcessValueAfterLastChangeForSliders = 300;

        private readonly Action<double> _onSetValue;
        private readonly Widgets.Timer _timer;
        private double _lastValue;

        public TimeableValueChange(TimeableValueChangeArgs args)
        {
            _lastValue = args.Value;
            _onSetValue = args.OnSetValue;
            _timer = new Widgets.Timer(args.MillisecondsToWait);
            _timer.Elapsed += OnTimerElapsed;
            _timer.Start();
        }

        public double LastValue
        {
            get { return _lastValue; }
        }

        /// <summary>
        /// Keeps the new value and restarts the wait.
        /// </summary>
        public void UpdateValue(double value)
        {
            _lastValue = value;
            _timer.Start();
        }

        /// <summary>
        /// Drops the pending value; OnSetValue is not called.
        /// </summary>
        public void Cancel()
        {
            _timer.Stop();
        }

        private void OnTimerElapsed(object sender, EventArgs e)
        {
            _onSetValue?.Invoke(_lastValue);
        }
    }
}
