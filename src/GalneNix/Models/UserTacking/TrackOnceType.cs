/*
 * Track-once modes: None, once per action, or once per context data.
 */
namespace GalneNix.Models.UserTacking
{
    public enum TrackOnceType
    {
        None,
        OnceForAction,
        OnceForContextData
    }
}
