using System.Collections.Generic;

namespace GalneNix.Models
{
    /// <summary>
    /// The settings (programs, then presets) as one sequence; null when none were given.
    /// </summary>
    public class SettingsData
    {
        public SettingsData(IEnumerable<Setting> settings)
        {
            Settings = settings;
        }

        public IEnumerable<Setting> Settings { get; private set; }
    }
}
