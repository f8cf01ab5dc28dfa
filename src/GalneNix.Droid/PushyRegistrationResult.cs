/*
 * Holds a Pushy registration's device token or its raised error.
 */
using ME.Pushy.Sdk.Util.Exceptions;

namespace GalneNix.Droid
{
    public class PushyRegistrationResult
    {
        public string DeviceToken { get; set; }

        public PushyException Error { get; set; }
    }
}
