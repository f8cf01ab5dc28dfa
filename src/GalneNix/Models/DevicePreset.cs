/*
 * Value-type preset bundling a name, update time, link, settings, base program, id, acceptance
 * flag and setting-interaction URI. The Name getter marks an unaccepted preset with an asterisk,
 * while the stored name stays unmarked. DefaultSettings is the shared fallback that DeviceProgram
 * also uses. Because this is a struct, setters and Update methods change only the instance they
 * are called on, so an edited copy taken from a property or list must be stored back.
 */
using System;

namespace GalneNix.Models
{
	public struct DevicePreset : INameable
	{
		string _name;

		public string Name
		{
			get
			{
				// Example: a stored "Home" with Accepted false reads "Home*", and once Accepted is
				// true it reads "Home". A null name stays null.
				if (_name == null || Accepted == true)
				{
					return _name;
				}

				return _name + "*";
			}
			set
			{
				_name = value;
			}
		}

		public DateTime UpdateDateTime { get; private set; }

		public string Link { get; private set; }

		public DeviceSettings Settings { get; set; }

		public DeviceProgram BaseProgram { get; private set; }

		public DevicePresetId Id { get; private set; }

		public bool Accepted { get; set; }

		public string SettingInteractionUri { get; private set; }
		public static readonly DeviceSettings DefaultSettings = new DeviceSettings(
			new DeviceVolume(DeviceVolume.VolumeMiddleValue),
			new DeviceBalance(DeviceBalance.BalanceDefaultValue),
			new Builder.DeviceSpatialConfiguratorBuilder().Build(),
			new DeviceTinnitus(DeviceTinnitus.TinnitusSliderMiddleValue),
			false,
			false,
			new DeviceBandEqualizer(DeviceBandEqualizer.BandEqualizerDefaultValue),
		    new DeviceBandEqualizer(DeviceBandEqualizer.BandEqualizerDefaultValue),
			new DeviceBandEqualizer(DeviceBandEqualizer.BandEqualizerDefaultValue),
			new DeviceBandEqualizer(DeviceBandEqualizer.BandEqualizerDefaultValue));

		public bool IsUnset
		{
			get
			{
				// ValueType.Equals compares every field, so a preset is unset only when all fields
				// hold their defaults, including the raw name and the nested settings.
				var defaultDevicePreset = default(DevicePreset);
				return (object.Equals(this, defaultDevicePreset));
			}
		}

		public DevicePreset(string name, DateTime updateDateTime, string link, DeviceSettings deviceSettings, DeviceProgram baseProgram, DevicePresetId id, bool isAccepted, string settingInteractionUri) : this()
		{
			Name = name;
			UpdateDateTime = updateDateTime;
			Link = link;
			Settings = deviceSettings;
			BaseProgram = baseProgram;
			Id = id;
			Accepted = isAccepted;
			SettingInteractionUri = settingInteractionUri;
		}

		public void UpdateName(string updatedName)
		{
			Name = updatedName;
		}

		public void UpdateProgram(DeviceProgram presetBaseProgram)
		{
			BaseProgram = presetBaseProgram;
		}

		public string ToLog()
		{
			return Environment.NewLine +
			"Name: " + Name +
			Environment.NewLine +
			"UpdateDateTime: " + UpdateDateTime +
			Environment.NewLine +
			"Link: " + Link +
			Environment.NewLine +
			"BaseProgram: " + BaseProgram +
			Environment.NewLine +
			"Accepted: " + Accepted +
			Environment.NewLine +
			"SettingInteractionUri" + SettingInteractionUri +
			Environment.NewLine +
			"Settings:" + Settings;
		}
	}
}
