using System.Collections.Generic;

namespace GalneNix.Models
{
    /// <summary>
    /// The presets of the customer; null when none were given.
    /// </summary>
    public class PresetData
    {
        public PresetData(IEnumerable<DevicePreset> presets)
        {
            Presets = presets;
        }

        public IEnumerable<DevicePreset> Presets { get; private set; }
    }
}
