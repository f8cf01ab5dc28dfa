/*
 * Kinds of warnings raised while communicating; None is the default.
 */
namespace TeleCare.Hi.Types
{
    public enum HiCommunicationWarningType
    {
        None,
        VolumeTooLow,
        VolumeTooHigh,
        SpeakerConnected,
        ClearSpeakerConnected
    }
}
