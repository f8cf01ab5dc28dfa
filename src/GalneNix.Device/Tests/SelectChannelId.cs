/*
 * Guid-backed identifier struct, built either by parsing a string or by generating a new random
 * Guid.
 */
using System;

namespace GalneNix.Device.Tests
{
    public struct SelectChannelId
    {
        private Guid _value;
        public Guid Value
        {
            get { return _value;}
            set { _value = value;}
        }

        public SelectChannelId(string value)
        {
            // Guid.Parse throws on null or badly formatted input.
            _value = Guid.Parse(value);
        }

        public static SelectChannelId Create()
        {
            return new SelectChannelId() {Value = Guid.NewGuid()};
        }
    }
}
