/*
 * Wraps whether a phone call reached its target in a PhoneCallResult; the flag is false unless
 * WithReachedTarget sets it.
 */
using GalneNix.Models;

namespace GalneNix.Builder
{
    public class PhoneCallResultBuilder
    {
        private bool _reached;

        public PhoneCallResult Build()
        {
            return new PhoneCallResult(_reached);
        }

        public PhoneCallResultBuilder WithReachedTarget(bool reached)
        {
            _reached = reached;
            return this;
        }
    }
}
