using System.Collections.Generic;
using System.Threading.Tasks;
using TeleCare.Hi.Models;

namespace TeleCare.Hi.Services
{
    /// <summary>
    /// All long term changes (backend real transmission) needs to be done over Backend API
    /// </summary>
    public interface IDevicePresetService
    {
        /// <summary>
        /// Put updates an existing preset; Post sends a new one.
        /// </summary>
        Task<IEnumerable<DevicePreset>> GetPresetsAsync();

        Task PutPresetAsync(DevicePreset presetToUpdate);

        Task PostPresetAsync(DevicePreset presetToSend);
    }
}
