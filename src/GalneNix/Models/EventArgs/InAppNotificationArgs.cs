/*
 * Event arguments naming a setting to show: the ISetting itself and a separate display name, both
 * fixed at construction.
 */
using System;

namespace GalneNix.Models.EventArgs
{
    public class InAppNotificationArgs : System.EventArgs
    {
        public ISetting SettingToShow { get; private set; }

        public string SettingNameToShow { get; private set; }

        public InAppNotificationArgs(ISetting settingToShow, string settingNameToShow)
        {
            SettingToShow = settingToShow;
            SettingNameToShow = settingNameToShow;
        }
    }
}
