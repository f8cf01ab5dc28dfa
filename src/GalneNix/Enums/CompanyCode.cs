/*
 * Company codes with explicit numeric values. UNSPECIFIED is -1, 12 is skipped, and BRAND_NEUTRAL
 * is 32, so a raw 12 cast to this type has no name.
 */
namespace GalneNix.Enums
{
    public enum CompanyCode
    {
        UNSPECIFIED = -1,
        TALTALIN = 0,
        EVVIDOR = 1,
        MIDANEX = 2,
        AUDIOSERVICE = 3,
        BASIC_SIEMENS = 4,
        A_AND_M = 5,
        BASIC_CONNEXX = 6,
        JALLEDEX = 7,
        SYLEVO = 8,
        DRAMEZA = 9,
        ALREZA = 10,
        BASIC_SYLEVO = 11,
        MELSALIA = 13,
        TEST = 14,
        INVALID = 15,
        UNKNOWN = 16,
        BRAND_NEUTRAL = 32

    };
}
