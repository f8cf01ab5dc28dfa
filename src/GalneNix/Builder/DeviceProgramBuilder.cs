/*
 * Gathers the values of a DeviceProgram through chained With calls and hands all ten of them to
 * its constructor in Build. Each setter only stores its argument and returns this same instance,
 * so the calls can come in any order and repeated calls overwrite. Nothing is checked or filled in
 * here: fields never set reach the constructor at their type defaults, such as number 0, false
 * flags and null strings.
 */
using System;
using Telravio.Core.Patterns;
using GalneNix.Models;

namespace GalneNix.Builder
{
    public class DeviceProgramBuilder
    {
        #region Private Members
        /// <summary>
        /// Left at the default Maybe value unless WithDefaultSettings is called; the Maybe wrapper
        /// is passed on unchanged.
        /// </summary>
        private Maybe<DeviceSettings> _defaultSettings;
        private bool _isAccepted;
        private string _link;
        private int _number;
        private string _presetLink;
        private string _programName;
        private string _settingInteractionUri;
        private DeviceSettings _settings;
        private bool _tinnitusEnabled;
        private DateTime _updateDateTime;
        #endregion

        #region Public Methods
        public DeviceProgram Build()
        {
            // The constructor takes the values in an order that differs from the field list: name,
            // update time, link, number, tinnitus flag, settings, default settings, accepted flag,
            // interaction URI and preset link. Keep that order when adding a value.
            return new DeviceProgram(_programName, _updateDateTime, _link, _number, _tinnitusEnabled, _settings,
                                     _defaultSettings, _isAccepted, _settingInteractionUri, _presetLink);
        }

        public DeviceProgramBuilder WithName(string programName)
        {
            _programName = programName;
            return this;
        }

        public DeviceProgramBuilder WithLink(string link)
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
        #endregion
    }
}
