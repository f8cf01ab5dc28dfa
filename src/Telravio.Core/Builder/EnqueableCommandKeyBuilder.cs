/*
 * Wraps one string in an EnqueableCommandKey. Build passes the last value given to WithValue, or
 * null if none was given, to the key constructor.
 */
using Telravio.Core.Models;

namespace Telravio.Core.Builder
{
    public class EnqueableCommandKeyBuilder
    {
        private string _value;

        public EnqueableCommandKey Build()
        {
            return new EnqueableCommandKey(_value);
        }

        public EnqueableCommandKeyBuilder WithValue(string value)
        {
            _value = value;
            return this;
        }

    }
}
