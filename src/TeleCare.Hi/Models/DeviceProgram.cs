/*
 * Describes one device program: name, number, link, user settings, employee settings, tinnitus
 * flag and the state of a pending program update. A program has an unapplied update when it has a
 * setting interaction URI but is not accepted, and then its Name gains a trailing star. It
 * converts implicitly to string through ToString, which returns the starred Name. ToLog lists the
 * fields for logging.
 */
using System;
using Telravio.Core.Patterns;
using GalneNix.Device.Models;

namespace TeleCare.Hi.Models
{
    public struct DeviceProgram : INameable
    {
        public static readonly string EmptyName = String.Empty;

        string _name;
        public string Name
        {
            get
            {
                // Example: _name "Music" with SettingInteractionUri set and Accepted false gives
                // "Music*". Setting Accepted or clearing the URI drops the star.
                if (_name == null || !HasNotAppliedProgramUpdate)
                {
                    return _name;
                }
                return _name + "*";
            }
            set { _name = value; }
        }
       
        public bool HasNotAppliedProgramUpdate
		{
			// Both parts are needed: an accepted update, or a program without a URI, counts as
			// applied.
			get { return SettingInteractionUri != null && !Accepted; }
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
        /// <summary>
        /// Uses field-by-field equality with default(DeviceProgram), so any non-default field makes
        /// it false, even UpdateDate alone.
        /// </summary>
        public bool IsUnset { get { return Equals(this, default(DeviceProgram)); } }

        public DeviceProgram(String name, DateTime updateDate, string link, int number, bool tinnitusEnabled, 
            DeviceSettings settings, Maybe<DeviceSettings> defaultSettings, bool isAccepted, string settingInteractionUri,
            string presetLink) : this()
        {
            Name = name;
            UpdateDate = updateDate;
            Link = link;
            Number = number;
            TinnitusEnabled = tinnitusEnabled;
            Settings = settings;
            // When defaultSettings tests true, its Object is used. Otherwise the shared
            // DevicePreset.DefaultSettings fills EmployeeSettings, so this constructor does not
            // leave it empty when no settings are given.
            EmployeeSettings = defaultSettings ? defaultSettings.Object : DevicePreset.DefaultSettings;
            Accepted = isAccepted;
            SettingInteractionUri = settingInteractionUri;
            PresetLink = presetLink;
        }

        public override string ToString()
        {
            return Name;
        }

        /// <summary>
        /// Lets a program be passed where a string is expected. The result includes the star of a
        /// pending update, so it is not always the raw name.
        /// </summary>
        public static implicit operator string(DeviceProgram deviceProgram)
        {
            return deviceProgram.ToString();
        }

        public string ToLog()
        {
            return
                String.Concat(
                    Environment.NewLine, "Name: ", Name,
                    Environment.NewLine, "Program Number: ", Number,
                    Environment.NewLine, "UserSettings: ", Settings,
                    Environment.NewLine, "TinnitusEnabled: ", TinnitusEnabled,
                    Environment.NewLine, "EmployeeSettings: ", EmployeeSettings,
                    Environment.NewLine, "Accepted: ", Accepted,
                    Environment.NewLine, "SettingInteractionUri:", SettingInteractionUri,
                    Environment.NewLine, "PresetLink (ProgramUpdate): ", PresetLink
                    );
        }

        /// <summary>
        /// These update methods change the struct in place, which affects only the variable they
        /// are called on and no copies already handed out.
        /// </summary>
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
