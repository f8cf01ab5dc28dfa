/*
 * Contract for platform code that plays a ringtone by name and file type, and stops it.
 */
namespace Telravio.Mobile.Audio.Services
{
    public interface IPlatformRingtoneService
    {
        void PlayRingtone(string ringtoneName, string fileType);
        void StopRingtone();
    }
}
