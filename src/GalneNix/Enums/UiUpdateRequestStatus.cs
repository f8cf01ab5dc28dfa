/*
 * Whether a UI update is pending, with None as the unset value.
 */
namespace GalneNix.Enums
{
    public enum UiUpdateRequestStatus
    {
        None,
        UpdatePending,
        NoUpdatePending
    }
}
