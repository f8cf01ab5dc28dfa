/*
 * Wraps a sequence of settings in SettingsData, passing on the caller's reference unchanged, or
 * null if none was given.
 */
using GalneNix.Models;
using System.Collections.Generic;

namespace GalneNix.Builder
{
    public class SettingsDataBuilder
    {
        private IEnumerable<Setting> _settings;
        public SettingsData Build()
        {
            return new SettingsData(_settings);
        }

        public SettingsDataBuilder WithSettings(IEnumerable<Setting> settings)
        {
            _settings = settings;
            return this;
        }
    }
}
