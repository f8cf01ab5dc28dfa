/*
 * Identifiers for the bottom action buttons, Cancel and Save, plus None.
 */
namespace GalneNix.Enums
{
    public enum BottomActionButtonIds
    {
        None,
        Cancel,
        Save
    }
}
