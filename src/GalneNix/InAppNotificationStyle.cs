/*
 * Visual styles of in-app notifications; the two volume styles mark limit warnings.
 */
namespace GalneNix
{
    public enum InAppNotificationStyle
    {
        Info,
        Action,
        DeviceVolumeLow,
        DeviceVolumeHigh
    }
}
