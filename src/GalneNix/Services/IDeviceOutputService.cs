/*
 * Reports whether output is played from the speaker.
 */
namespace GalneNix.Services
{
    public interface IDeviceOutputService
    {
        bool IsPlayedFromSpeaker();
    }
}
