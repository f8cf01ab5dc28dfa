/*
 * Converts presets between a backend type and DevicePreset in both directions. The setting type is
 * contravariant because it appears only as an input.
 */
using System.Threading.Tasks;
using TeleCare.Hi.Models;

namespace TeleCare.Hi.Factories
{
    public interface IDevicePresetFactory<TBackendPreset, in TBBackendPresetSetting>
    {
        Task<DevicePreset> GetFromAsync(TBackendPreset backendPreset, TBBackendPresetSetting prsetSetting);

        Task<DevicePreset> GetFromAsync(TBackendPreset backendPreset);

        TBackendPreset GetFrom(DevicePreset devicePreset);
    }
}
