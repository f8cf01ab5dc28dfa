/*
 * Outcome of a phone call: whether the call reached its target.
 */
namespace GalneNix.Models
{
    public struct PhoneCallResult
    {
        public readonly bool ReachedTarget;

        public PhoneCallResult(bool reachedTarget)
        {
            this.ReachedTarget = reachedTarget;
        }
    }
}
