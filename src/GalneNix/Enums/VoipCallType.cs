/*
 * VoIP call kind, video or audio, with None as the zero default.
 */
namespace GalneNix.Enums
{
    public enum VoipCallType
    {
        None,
        VIDEO,
        AUDIO
    }
}
