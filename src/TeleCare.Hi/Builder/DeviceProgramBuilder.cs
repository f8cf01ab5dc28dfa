/*
 * Gathers the fields of a device program through chained With calls and passes them all to the
 * DeviceProgram constructor in Build. No field is required and nothing is checked here. An unset
 * name or link stays null, the number stays 0 and the flags stay false. Each Build reads the
 * current fields, so the builder can be reused and later With calls affect only later builds.
 */
using System;
using Telravio.Core.Patterns;
using TeleCare.Hi.Models;

namespace TeleCare.Hi.Builder
{
    public class DeviceProgramBuilder
    {
        string _programName;
        string _link;
        int _number;
        bool _tinnitusEnabled;
        DeviceSettings _settings;
        bool _isAccepted;
        string _settingInteractionUri;
		/// <summary>
		/// Stays at its default unless WithDefaultSettings is called. The DeviceProgram constructor
		/// uses this Maybe to choose whether EmployeeSettings takes the given settings or
		/// DevicePreset.DefaultSettings.
		/// </summary>
		Maybe<DeviceSettings> _defaultSettings;
	    DateTime _updateDateTime;
	    string _presetLink;

        public DeviceProgram Build()
        {
            // Arguments follow the constructor's order, with _defaultSettings after _settings and
            // _presetLink last. Swapping two string arguments here would still compile.
            return new DeviceProgram(_programName, _updateDateTime, _link, _number, _tinnitusEnabled, _settings, _defaultSettings, _isAccepted, _settingInteractionUri, _presetLink);
        }

        public DeviceProgramBuilder WithName(String programName)
        {
            _programName = programName;
            return this;
        }

        public DeviceProgramBuilder WithLink(String link)
        {
            _link = link;
            return this;
        }

        public DeviceProgramBuilder WithNumber(int number)
        {
            _number = number;
            return this;
        }

        public DeviceProgramBuilder WithTinnitusEnabled(bool tinnitusEnabled)
        {
            _tinnitusEnabled = tinnitusEnabled;
            return this;
        }

        public DeviceProgramBuilder WithSettings(DeviceSettings settings)
        {
            _settings = settings;
            return this;
        }

        public DeviceProgramBuilder WithAcceptedFlag(bool isAcceptedFlag)
        {
            _isAccepted = isAcceptedFlag;
            return this;
        }

        public DeviceProgramBuilder WithSettingInteractionUri(string settingInteractionUri)
        {
            _settingInteractionUri = settingInteractionUri;
            return this;
        }

        public DeviceProgramBuilder WithDefaultSettings(Maybe<DeviceSettings> defaultSettings)
        {
            _defaultSettings = defaultSettings;
            return this;
        }

        public DeviceProgramBuilder WithUpdateDateTime(DateTime updateDateTime)
        {
            _updateDateTime = updateDateTime;
            return this;
        }

        public DeviceProgramBuilder WithPresetLink(string presetLink)
        {
            _presetLink = presetLink;
            return this;
        }
    }
}
