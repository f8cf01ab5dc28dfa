/*
 * Wraps a preset sequence in a PresetData; Build passes on the stored sequence as given, or null
 * if WithPresets was never called.
 */
using System.Collections.Generic;
using GalneNix.Models;

namespace GalneNix.Builder
{
    public class PresetDataBuilder
    {
        private IEnumerable<DevicePreset> _devicePresets;

        public PresetData Build()
        {

            return new PresetData(_devicePresets);
        }

        public PresetDataBuilder WithPresets(IEnumerable<DevicePreset> presets)
        {

            _devicePresets = presets;
            return this;
        }

    }
}
