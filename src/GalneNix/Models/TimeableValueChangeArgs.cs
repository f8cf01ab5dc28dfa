using System;

namespace GalneNix.Models
{
    /// <summary>
    /// A value change that is applied only after the given time has passed without a newer value:
    /// OnSetValue is then called with the last value.
    /// </summary>
    public struct TimeableValueChangeArgs
    {
        public TimeableValueChangeArgs(double value, int millisecondsToWait, Action<double> onSetValue) : this()
        {
            Value = value;
            MillisecondsToWait = millisecondsToWait;
            OnSetValue = onSetValue;
        }

        public double Value { get; private set; }

        public int MillisecondsToWait { get; private set; }

        public Action<double> OnSetValue { get; private set; }
    }
}
