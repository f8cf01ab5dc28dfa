/*
 * Contract for platform code that starts and stops device vibration.
 */
namespace Telravio.Mobile.Audio.Services
{
    public interface IPlatformVibrationService
    {
        void StartVibration();
        void StopVibration();
    }
}
