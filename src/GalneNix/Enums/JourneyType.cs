/*
 * Journey kinds, default or prefitting, with None as the zero value.
 */
namespace GalneNix.Enums
{
    public enum JourneyType
    {
        None,
        DEFAULT,
        PREFITTING
    }
}
