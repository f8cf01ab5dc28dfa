/*
 * Communication state reported in HiCommunicationStatus; None is the default.
 */
namespace TeleCare.Hi.Types
{
    public enum HiCommunicationType
    {
        None,
        Sending,
        Idle
    }
}
