/*
 * Converts between a backend preset type and the app's DevicePreset; the async direction can also
 * take a backend preset setting.
 */
using System.Threading.Tasks;

namespace GalneNix.Factories
{
    public interface IDevicePresetFactory<TBackendPreset, TBBackendPresetSetting>
    {
        Task<Models.DevicePreset> GetFromAsync(TBackendPreset backendPreset, TBBackendPresetSetting prsetSetting);
        Task<Models.DevicePreset> GetFromAsync(TBackendPreset backendPreset);
        TBackendPreset GetFrom(Models.DevicePreset devicePreset);
    }
}
