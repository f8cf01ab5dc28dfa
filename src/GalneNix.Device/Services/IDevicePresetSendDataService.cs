/*
 * Asynchronous send contract for presets: PutPresetAsync takes a preset to update and
 * PostPresetAsync takes one to create.
 */
using System.Threading.Tasks;

namespace GalneNix.Device.Services
{
    public interface IDevicePresetSendDataService<TBackendPresetSend>
    {
        Task PutPresetAsync(
            TBackendPresetSend presetToBeUpdated);

        Task PostPresetAsync(
            TBackendPresetSend presetToBeCreated);
    }
}
