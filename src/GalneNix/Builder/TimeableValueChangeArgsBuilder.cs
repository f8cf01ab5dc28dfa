/*
 * Gathers a value, a wait in milliseconds and a setter callback into TimeableValueChangeArgs.
 */
using System;
using GalneNix.Models;

namespace GalneNix.Builder
{
    /// <summary>
    /// Because this is a struct, each With method returns a copy, so chain the calls or keep the
    /// result; unset values are 0, 0 and null.
    /// </summary>
    public struct TimeableValueChangeArgsBuilder
    {
        private double _value;
        private Action<double> _onSetValue;
        private int _millisecondsToWait;

        public TimeableValueChangeArgs Build()
        {
            return new TimeableValueChangeArgs(_value, _millisecondsToWait, _onSetValue);
        }

        public TimeableValueChangeArgsBuilder WithLastValue(double value)
        {
            _value = value;
            return this;
        }

        public TimeableValueChangeArgsBuilder WithMillisecondsToWait (int milliseconds)
        {
            _millisecondsToWait = milliseconds;
            return this;
        }

        public TimeableValueChangeArgsBuilder WithOnSetValue(Action<double> onSetValue)
        {
            _onSetValue = onSetValue;
            return this;
        }

    }
}
