/*
 * Fluent builder for Volume: WithValue stores a double and returns the builder, and Build wraps
 * it, giving 0 if WithValue was never called.
 */
using Telravio.Mobile.Audio.Models;

namespace Telravio.Mobile.Audio.Builder
{
    public class VolumeBuilder
    {
        private double _value;

        public Volume Build()
        {
            return new Volume(_value);
        }

        public VolumeBuilder WithValue(double value)
        {
            _value = value;
            return this;
        }
    }
}
