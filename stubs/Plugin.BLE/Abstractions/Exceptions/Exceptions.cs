// Stand-in for Plugin.BLE's exceptions: DeviceConnectionException (a connection could not be made) and
// CharacteristicReadException (a characteristic could not be read).
using System;

namespace Plugin.BLE.Abstractions.Exceptions
{
    public class DeviceConnectionException : Exception
    {
        public DeviceConnectionException(string message) : base(message)
        {
        }
    }

    public class CharacteristicReadException : Exception
    {
        public CharacteristicReadException(string message) : base(message)
        {
        }
    }
}
