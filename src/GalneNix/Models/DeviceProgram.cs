/*
 * Device program struct holding a name, number, link, user and employee settings, a tinnitus flag
 * and update state. An update is pending when SettingInteractionUri is set but Accepted is false;
 * the Name getter, ToString and the string conversion then append an asterisk.
 * UpdateSettingInteraction and UpdateAccepted change that state. Because this is a struct, those
 * changes apply only to the instance they are called on.
 */
using System;
using Telravio.Core.Patterns;

namespace GalneNix.Models
{
	public struct DeviceProgram : INameable
	{
		string _name;

		public static readonly string EmptyName = string.Empty;

		public string Name
		{
			get
			{
				// Example: a stored "P1" with a URI set and Accepted false reads "P1*"; after
				// UpdateAccepted(true), or with a null URI, it reads "P1".
				if (_name == null || HasNotAppliedProgramUpdate == false)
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

		public bool HasNotAppliedProgramUpdate
		{
			get
			{
				return SettingInteractionUri != null && Accepted == false;
			}
		}

		public DateTime UpdateDate { get; set; }

		public string Link { get; private set; }

		public int Number { get; private set; }

		public bool TinnitusEnabled { get; set; }

		public DeviceSettings Settings { get; set; }

		public DeviceSettings EmployeeSettings { get; set; }

		public bool Accepted { get; set; }

		public string SettingInteractionUri { get; set; }

		public string PresetLink { get; set; }

		public bool IsUnset
		{
			get
			{
				var defaultDeviceProgram = default(DeviceProgram);
				// Compares field by field against default, so the raw name and all settings must
				// also be at their defaults.
				return object.Equals(this, defaultDeviceProgram);
			}
		}

		public DeviceProgram(string name, DateTime updateDate, string link, int number, bool tinnitusEnabled, DeviceSettings settings, Maybe<DeviceSettings> defaultSettings, bool isAccepted, string settingInteractionUri, string presetLink) : this()
		{
			Name = name;
			UpdateDate = updateDate;
			Link = link;
			Number = number;
			TinnitusEnabled = tinnitusEnabled;
			Settings = settings;
			// When defaultSettings converts to true, its Object is used; otherwise
			// EmployeeSettings falls back to the shared DevicePreset.DefaultSettings.
			EmployeeSettings = defaultSettings ? defaultSettings.Object : DevicePreset.DefaultSettings;
		    Accepted = isAccepted;
			SettingInteractionUri = settingInteractionUri;
			PresetLink = presetLink;
		}

		public override string ToString()
		{
			return Name;
		}

		public static implicit operator string(DeviceProgram deviceProgram)
		{
			return deviceProgram.ToString();
		}

		public string ToLog()
		{
			return Environment.NewLine +
			"Name: " + Name +
			Environment.NewLine +
			"Program Number: " + Number +
			Environment.NewLine +
			"UserSettings: " + Settings +
			Environment.NewLine +
			"TinnitusEnabled: " + TinnitusEnabled +
			Environment.NewLine +
			"EmployeeSettings: " + EmployeeSettings +
			Environment.NewLine +
			"Accepted: " + Accepted +
			Environment.NewLine +
			"SettingInteractionUri:" + SettingInteractionUri +
			Environment.NewLine +
			"PresetLink (ProgramUpdate): " + PresetLink;
		}

		public void UpdateName(string updatedName)
		{
			Name = updatedName;
		}

		public void UpdateSettingInteraction(string settingInteractionUri)
		{
			SettingInteractionUri = settingInteractionUri;
		}

		public void UpdateAccepted(bool accepted)
		{
			Accepted = accepted;
		}
	}
}
