/*
 * Collects a preset's fields through chained With calls and creates the DevicePreset in Build.
 * Each With call stores its argument on this instance and returns it, so the calls can come in any
 * order and a later call overwrites an earlier one. The only logic sits in Build, which picks the
 * base program: an explicitly set program wins, otherwise one is made from the separately stored
 * base program name and link.
 */
using System;
using GalneNix.Models;

namespace GalneNix.Builder
{
    public class DevicePresetBuilder
    {
        #region Private Members
        private DeviceProgram _baseProgram;
        private string _baseProgramLink;
        private string _baseProgramName;
        private DevicePresetId _id;
        private bool _isAccepted;
        private string _link;
        private string _name;
        private string _settingInteractionUri;
        private DeviceSettings _settings;
        private DateTime _updateDateTime;
        #endregion

        #region Public Methods
        public DevicePreset Build()
        {
            // True when WithBaseProgram stored something other than the type's default value; a
            // program that happens to equal that default counts as unset.
            var baseProgramAssigned = !_baseProgram.Equals(default(DeviceProgram));
            // Built on every call, even when it goes unused. For example,
            // WithBaseProgramName("Music") and WithBaseProgramLink("/music") with no
            // WithBaseProgram give a base program named Music, linked to /music, with every other
            // program field at its default.
            var defaultBaseProgram = new DeviceProgramBuilder().WithName(_baseProgramName)
                                                               .WithLink(_baseProgramLink)
                                                               .Build();

            DeviceProgram baseProgram = baseProgramAssigned ? _baseProgram : defaultBaseProgram;

            return new DevicePreset(_name, _updateDateTime, _link, _settings, baseProgram, _id,
                                    _isAccepted, _settingInteractionUri);
        }

        public DevicePresetBuilder WithName(string name)
        {
            _name = name;
            return this;
        }

        public DevicePresetBuilder WithSettings(DeviceSettings settings)
        {
            _settings = settings;
            return this;
        }

        public DevicePresetBuilder WithBaseProgramName(string baseProgramName)
        {
            _baseProgramName = baseProgramName;
            return this;
        }

        public DevicePresetBuilder WithBaseProgram(DeviceProgram baseProgram)
        {
            _baseProgram = baseProgram;
            return this;
        }

        public DevicePresetBuilder WithId(int? id)
        {
            // A null id is passed on unchanged and is still wrapped in a DevicePresetId.
            _id = new DevicePresetIdBuilder().WithId(id).Build();
            return this;
        }

        public DevicePresetBuilder WithBaseProgramLink(string link)
        {
            _baseProgramLink = link;
            return this;
        }

        public DevicePresetBuilder WithLink(string link)
        {
            _link = link;
            return this;
        }

        public DevicePresetBuilder WithAcceptedFlag(bool acceptedFlag)
        {
            _isAccepted = acceptedFlag;
            return this;
        }

        public DevicePresetBuilder WithSettingInteractionUri(string settingInteractionUri)
        {
            _settingInteractionUri = settingInteractionUri;
            return this;
        }

        public DevicePresetBuilder WithUpdateDateTime(DateTime updateDateTime)
        {
            _updateDateTime = updateDateTime;
            return this;
        }
        #endregion
    }
}
