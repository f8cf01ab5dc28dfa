/*
 * Combines presets added one at a time with a bulk list into a ProgramSettings. Build appends the
 * bulk list after the single presets, so WithSetting(a) followed by WithSettings([b, c]) gives [a,
 * b, c]; a null bulk list adds nothing.
 */
using System.Collections.Generic;

using GalneNix.Models;
using GalneNix.Models.Backend;

namespace GalneNix.Builder
{
    public class ProgramSettingsBuilder
    {
        private List<Preset> _settings;
        private readonly List<Preset> _settingBySettingFilled = new List<Preset>();

        public ProgramSettings Build()
        {
            // The same internal list is returned each time, so each Build call appends the bulk
            // list again and all built objects share that list.
            _settingBySettingFilled.AddRange(_settings ?? new List<Preset>());

            return new ProgramSettings
            {
                ListOfSettings = _settingBySettingFilled
            };
        }

        public ProgramSettingsBuilder WithSettings(List<Preset> settings)
        {
            _settings = settings;
            return this;
        }

        public ProgramSettingsBuilder WithSetting(Preset preset)
        {
            _settingBySettingFilled.Add(preset);
            return this;
        }
    }
}
