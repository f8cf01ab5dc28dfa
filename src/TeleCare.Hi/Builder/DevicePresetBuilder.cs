/*
 * Collects the parts of a preset through chained With calls and assembles a DevicePreset in Build.
 * The base program can come either as a whole DeviceProgram or as a separate name and link. Build
 * prefers the whole program and falls back to one made from the name and link only when none was
 * given. Fields that were never set pass through as their defaults, such as a null name or
 * DateTime.MinValue.
 */
using System;
using GalneNix.Device.Builder;
using GalneNix.Device.Models;
using TeleCare.Hi.Models;

namespace TeleCare.Hi.Builder
{
	public class DevicePresetBuilder
	{
		string _name;
		string _link;
		DeviceProgram _baseProgram;
		string _baseProgramName;
		DevicePresetId _id;
		string _baseProgramLink;
		DeviceSettings _settings;
		bool _isAccepted;
		string _settingInteractionUri;
	    DateTime _updateDateTime;

		public DevicePreset Build()
		{
			// A base program counts as given only if it differs field by field from
			// default(DeviceProgram). A program supplied with all default values is treated as
			// absent.
			var isBaseProgramAvailable = !_baseProgram.Equals(default(DeviceProgram));

		    // The fallback is built on every call, even when the given base program is used. With
		    // no name or link set, it carries nulls.
		    var baseProgramFallback = new DeviceProgramBuilder()
		        .WithName(_baseProgramName)
		        .WithLink(_baseProgramLink)
		        .Build();
            
			var baseProgram = isBaseProgramAvailable ? _baseProgram : baseProgramFallback;

			return new DevicePreset(_name, _updateDateTime, _link, _settings, baseProgram, _id, _isAccepted, _settingInteractionUri);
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
			// The nullable id is wrapped at once, so WithId(null) stores whatever
			// DevicePresetIdBuilder builds for null.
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

		public DevicePresetBuilder WithSettingInteractionUri(String settingInteractionUri)
		{
			_settingInteractionUri = settingInteractionUri;
			return this;
		}

        public DevicePresetBuilder WithUpdateDateTime(DateTime updateDateTime)
        {
            _updateDateTime = updateDateTime;
            return this;
        }
    }
}
