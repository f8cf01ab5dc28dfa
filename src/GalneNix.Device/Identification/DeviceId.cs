/*
 * Value-type wrapper around a Guid that identifies a device, with equality and hashing based only
 * on the wrapped Guid.
 */
using System;

namespace GalneNix.Device.Identification
{
    public struct DeviceId
    {
        private Guid _value;

        public Guid Value
        {
            get { return _value; }
            set { _value = value; }
        }

        public DeviceId(Guid value)
        {
            _value = value;
        }

        public override bool Equals(object obj)
        {
            // Only a boxed DeviceId can compare equal, so a bare Guid with the same value returns
            // false.
            if (obj == null || obj.GetType() != typeof(DeviceId))
            {
                return false;
            }

            var objectToCompare = (DeviceId) obj;
            return Value.Equals(objectToCompare.Value);
        }

        public override int GetHashCode()
        {
            return Value.GetHashCode();
        }
    }
}
