/*
 * Saves a device token and a separate VoIP token, and registers the device token either now or
 * eventually through awaitable calls.
 */
namespace GalneNix.Services
{
    using System.Threading.Tasks;

    public interface IDeviceTokenRegisterService
    {
        Task RegisterDeviceToken();

        Task RegisterDeviceTokenEventually();

        void SaveDeviceToken(string token);

        void SaveVoIPDeviceToken(string token);
    }
}
