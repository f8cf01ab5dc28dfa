/*
 * Wraps a single BLE pairing status in a value type whose status can only be set through its
 * constructor.
 */
using TeleCare.Hi.Types;

namespace TeleCare.Hi.Models
{
    public struct BlePairingResult
    {
        public BlePairingStatus Status { get; private set; }

        public BlePairingResult(BlePairingStatus status) : this()
        {
            Status = status;
        }
    }
}
