/*
 * Kinds of setting change: add, update or reset, with None as the default.
 */
namespace GalneNix.Enums
{
    public enum SettingChangeType
    {
        None,
        Add,
        Update,
        Reset
    }
}
