/*
 * Exposes a settable device volume as a double and reports whether playback uses the speaker.
 */
namespace GalneNix.Services
{
    public interface IDeviceVolumeService
    {
        double DeviceVolume { get; set; }

        bool IsPlayedFromSpeaker();
    }
}
