using GalneNix.Enums;

namespace GalneNix.Models
{
    /// <summary>
    /// Raised when a setting was added, updated or reset; the link is null for a reset of the
    /// whole list.
    /// </summary>
    public class SettingChangedArgs : System.EventArgs
    {
        public SettingChangedArgs(string settingLink, SettingChangeType type)
        {
            SettingLink = settingLink;
            Type = type;
        }

        public string SettingLink { get; private set; }

        public SettingChangeType Type { get; private set; }
    }
}
