/*
 * Fetches backend-typed presets asynchronously as an enumerable.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace GalneNix.Services
{
    public interface IDevicePresetDataService<TBackendPreset>
    {
        Task<IEnumerable<TBackendPreset>> GetPresetsAsync();
    }
}
