/*
 * Carries one fitting's settings: its device settings and default settings, whether the settings
 * should be updated, a link, and an optional name and program number.
 */
using GalneNix.Models;

namespace GalneNix.Services.Data
{
    public struct FittingData
    {
        #region Constructors

        public FittingData(DeviceSettings settings, DeviceSettings defaultSettings, bool shouldUpdateSettings,
            string link, string name = null, int? programNumber = null) : this()
        {
            // Assigning a fresh default value first zeroes every field, so the auto-properties can
            // then be set inside the struct constructor. Name and programNumber stay null when
            // they are omitted.
            this = new FittingData();
            Name = name;
            Settings = settings;
            DefaultSettings = defaultSettings;
            ShouldUpdateSettings = shouldUpdateSettings;
            Link = link;
            ProgramNumber = programNumber;
        }

        #endregion Constructors

        public string Name { get; set; }

        public int? ProgramNumber { get; set; }

        public DeviceSettings Settings { get; set; }

        public DeviceSettings DefaultSettings { get; set; }

        public bool ShouldUpdateSettings { get; set; }

        public string Link { get; set; }
    }
}
