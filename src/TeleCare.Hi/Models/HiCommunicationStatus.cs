/*
 * Carries the communication type that a status report refers to, fixed at construction.
 */
using TeleCare.Hi.Types;

namespace TeleCare.Hi.Models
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
