/*
 * Kinds of speaker event carried by SpeakerStatus; None is the default.
 */
namespace TeleCare.Hi.Types
{
    public enum SpeakerStatusChange
    {
        None,
        HeadsetConnected,
        HeadsetDisconnected,
        VolumeChanged
    }
}
