/*
 * Immutable value that records which kind of hearing-instrument communication occurred; only its
 * constructor can set Type.
 */
using GalneNix.Enums;

namespace TeleCare.Models
{
    public struct HiCommunicationStatus
    {
        public HiCommunicationType Type { get; private set; }

        public HiCommunicationStatus(HiCommunicationType type) : this()
        {
            Type = type;
        }
    }
}
