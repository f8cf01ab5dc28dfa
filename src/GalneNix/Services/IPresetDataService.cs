namespace GalneNix.Services
{
    using System.Threading.Tasks;
    using Models;

    /// <summary>
    /// IPresetDataService contract.
    /// </summary>
    public interface IPresetDataService
    {
        /// <summary>
        /// Gets preset data from cached storage and checks for new updates.
        /// </summary>
        /// <returns>Preset data wrapped in a task.</returns>
        Task<PresetData> GetPresetDataAsync();

        /// <summary>
        /// Gets preset data from online source only.
        /// </summary>
        /// <returns>Preset data wrapped in a task.</returns>
        Task<PresetData> GetPresetDataOnlineAsync();

        /// <summary>
        /// Marks the preset accepted; the local cache can be refreshed with UpdateLocalPresetCache.
        /// </summary>
        Task UpdatePresetAsAcceptedAsync(DevicePreset devicePreset);

        /// <summary>
        /// Resolves a single preset from its link.
        /// </summary>
        Task<DevicePreset> GetPresetAsync(string presetLink);

        /// <summary>
        /// Replaces the cached copy of the given preset.
        /// </summary>
        Task UpdateLocalPresetCache(DevicePreset updatedPreset);
    }
}
