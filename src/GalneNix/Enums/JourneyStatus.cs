/*
 * Status values of a journey; None is the zero default value.
 */
namespace GalneNix.Enums
{
    public enum JourneyStatus
    {
        None,
        OPEN,
        SOLD,
        CANCELED,
        PREFITTING
    }
}
