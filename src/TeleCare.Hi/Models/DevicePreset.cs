/*
 * Describes a stored preset: its name, link, settings, base program, id and accepted flag.
 * DefaultSettings is a shared baseline that DeviceProgram also uses when no employee settings are
 * supplied. Name marks presets not yet accepted with a trailing star. ToLog joins the fields into
 * one multi-line string for logging.
 */
using System;
using GalneNix.Device.Models;
using TeleCare.Hi.Builder;

namespace TeleCare.Hi.Models
{
	public struct DevicePreset : INameable
	{
		/// <summary>
		/// Volume and tinnitus at their middle value 7 and balance at its default. The spatial
		/// configurator comes from a fresh builder, IsPersistent and IsCreatedByHcp are false, and
		/// all four equalizer bands are at their default value.
		/// </summary>
		public static readonly DeviceSettings DefaultSettings = new DeviceSettings(
			new DeviceVolume(DeviceVolume.VolumeMiddleValue),
			new DeviceBalance(DeviceBalance.BalanceDefaultValue),
			new DeviceSpatialConfiguratorBuilder().Build(),
			new DeviceTinnitus(DeviceTinnitus.TinnitusSliderMiddleValue),
			false,
			false,
			new DeviceBandEqualizer(DeviceBandEqualizer.BandEqualizerDefaultValue),
			new DeviceBandEqualizer(DeviceBandEqualizer.BandEqualizerDefaultValue),
			new DeviceBandEqualizer(DeviceBandEqualizer.BandEqualizerDefaultValue),
			new DeviceBandEqualizer(DeviceBandEqualizer.BandEqualizerDefaultValue));

		private string _name;

		public string Name
		{
		    get
		    {
		        // The star is added on each read, not stored: _name "Home" with Accepted false
		        // reads as "Home*". Passing a read Name back to UpdateName therefore stores the
		        // star as part of the name.
		        if (_name == null || Accepted)
		        {
		            return _name;
                }

		        return _name + "*";
		    }

            set { _name = value; }
		}

		public DateTime UpdateDateTime { get; private set; }
		public string Link { get; private set; }
		public DeviceSettings Settings { get; set; }
		public DeviceProgram BaseProgram { get; private set; }
		public DevicePresetId Id { get; private set; }
		public bool Accepted { get; set; }
		public string SettingInteractionUri { get; private set; }
		/// <summary>
		/// Compares every field with default(DevicePreset), including the raw _name rather than the
		/// starred Name. Any set field makes it false.
		/// </summary>
		public bool IsUnset { get { return Equals(this, default(DevicePreset)); } }

		public DevicePreset(string name, DateTime updateDateTime, string link, DeviceSettings deviceSettings,
			DeviceProgram baseProgram, DevicePresetId id, bool isAccepted, 
            string settingInteractionUri) : this()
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

		/// <summary>
		/// As a struct method, this changes only the variable it is called on. A copy taken earlier
		/// from a property or collection stays unchanged.
		/// </summary>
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
			return
				String.Concat(Environment.NewLine,
					"Name: ", Name, Environment.NewLine,
					"UpdateDateTime: ", UpdateDateTime, Environment.NewLine,
					"Link: ", Link, Environment.NewLine,
					"BaseProgram: ", BaseProgram, Environment.NewLine,
					"Accepted: ", Accepted, Environment.NewLine,
					"SettingInteractionUri", SettingInteractionUri, Environment.NewLine,
					"Settings:", Settings);
		}
	}
}
