/*
 * Where a VoIP call comes from; None is the zero default.
 */
namespace GalneNix.Enums
{
    public enum VoipCallOrigin
    {
        None,
        Cxx,
        Portal
    }
}
