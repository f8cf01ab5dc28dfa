/*
 * Names features that can be inactive, plus None as the default.
 */
namespace GalneNix.Enums
{
    public enum InactiveFeature
    {
        None,
        LESSON_ACTIVE_JOURNEY
    }
}
