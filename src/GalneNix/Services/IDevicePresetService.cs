/*
 * App-level preset access over DevicePreset: lists presets, updates an existing one with put, and
 * creates one with post.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using GalneNix.Models;

namespace GalneNix.Services
{
    public interface IDevicePresetService
    {
        Task<IEnumerable<DevicePreset>> GetPresetsAsync();

        Task PutPresetAsync(DevicePreset presetToUpdate);

        Task PostPresetAsync(DevicePreset presetToSend);      
    }
}
