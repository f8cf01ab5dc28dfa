/*
 * Keys naming persistent notification slots, such as VolumeWarning and Speaker.
 */
namespace GalneNix.Enums
{
    public enum PersistentNotification
    {
        None,
        Offline,
        Speaker,
        VolumeWarning,
        Setting
    }
}
