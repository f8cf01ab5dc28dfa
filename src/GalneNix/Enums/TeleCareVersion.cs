/*
 * Version values 1.0 and 2.0, plus None as the zero default.
 */
namespace GalneNix.Enums
{
    public enum TeleCareVersion
    {
        None,
        TELECARE_1_0,
        TELECARE_2_0
    }
}
