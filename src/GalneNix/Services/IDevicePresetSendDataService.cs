/*
 * Updates or creates a backend preset payload through put and post methods.
 */
using System.Threading.Tasks;

namespace GalneNix.Services
{
    public interface IDevicePresetSendDataService<TBackendPresetSend>
    {
        Task PutPresetAsync(TBackendPresetSend presetToBeUpdated);

        Task PostPresetAsync(TBackendPresetSend presetToBeCreated);
    }
}
