/*
 * Builds a backend Program from a name, several link strings, a program number, a tinnitus flag, a
 * settings list and two DeviceSettings objects. Build copies each recorded value onto the new
 * object. Setters can be called in any order, and unset values stay null, zero or false. The link
 * set by WithLink is what PresetBuilder.BuildSend later sends as a preset's base program.
 */
using GalneNix.Models;
using GalneNix.Models.Backend;

namespace GalneNix.Builder
{
    public class ProgramBuilder
    {
        private string _name;
        private string _link;
        private int _number;
        private bool _tinnitusEnabled;
        private ProgramSettings _settings;
        private DeviceSettings _deviceSettings;
        private DeviceSettings _defaultSettings;
        private string _settingInteractionLink;
        private string _uri;
        private string _presetLink;

        public Program Build()
        {
            // Some names differ from the target properties: the number goes to ProgramNumber, the
            // settings list to SettingsList, and the cached device settings to SettingsFromCache.
            return new Program
            {
                Name = _name,
                Link = _link,
                Uri = _uri,
                SettingInteractionLink = _settingInteractionLink,
                ProgramNumber = _number,
                TinnitusEnabled = _tinnitusEnabled,
                SettingsList = _settings,
                SettingsFromCache = _deviceSettings,
                DefaultSettings = _defaultSettings,
                PresetLink = _presetLink
            };
        }

        public ProgramBuilder WithName(string name)
        {
            _name = name;
            return this;
        }

        public ProgramBuilder WithLink(string link)
        {
            _link = link;
            return this;
        }

        /// <summary>
        /// Stored as Uri, separate from Link, PresetLink and SettingInteractionLink, which are
        /// distinct strings with their own setters.
        /// </summary>
        public ProgramBuilder WithUri(string uriLink)
        {
            _uri = uriLink;
            return this;
        }

        public ProgramBuilder WithNumber(int number)
        {
            _number = number;
            return this;
        }

        public ProgramBuilder WithTinnitusEnabled(bool tinnitusEnabled)
        {
            _tinnitusEnabled = tinnitusEnabled;
            return this;
        }

        public ProgramBuilder WithSettingsList(ProgramSettings settings)
        {
            _settings = settings;
            return this;
        }

        public ProgramBuilder WithDeviceSettingsFromCache(DeviceSettings deviceSettings)
        {
            _deviceSettings = deviceSettings;
            return this;
        }

        public ProgramBuilder WithDefaultSettings(DeviceSettings defaultSettings)
        {
            _defaultSettings = defaultSettings;
            return this;
        }

        public ProgramBuilder WithSettingInteractionLink(string settingInteractionLink)
        {
            _settingInteractionLink = settingInteractionLink;
            return this;
        }

        public ProgramBuilder WithPresetLink(string presetLink)
        {
            _presetLink = presetLink;
            return this;
        }
    }
}
