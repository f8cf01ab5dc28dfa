/*
 * Activation states of tracking, with None as the zero default value.
 */
namespace GalneNix.Enums
{
    public enum AdobeTrackingState
    {
        None,
        Activated,
        Deactivated
    }
}
