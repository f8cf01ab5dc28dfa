/*
 * Fetches the raw backend presets, which an IDevicePresetFactory can map into DevicePreset.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace TeleCare.Hi.Services
{
    public interface IDevicePresetDataService<TBackendPreset>
    {
        Task<IEnumerable<TBackendPreset>> GetPresetsAsync();
    }
}
