/*
 * States of the communication indicator: Sending, Idle, or None by default.
 */
namespace GalneNix.Enums
{
    public enum HiCommunicationType
    {
        None,
        Sending,
        Idle
    }
}
