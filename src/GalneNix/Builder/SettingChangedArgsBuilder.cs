/*
 * Pairs a setting link with the kind of change in a SettingChangedArgs; an unset link is null and
 * an unset type is the enum's zero value.
 */
using GalneNix.Enums;
using GalneNix.Models;

namespace GalneNix.Builder
{
    public class SettingChangedArgsBuilder
    {
        private string _settingLink;
        private SettingChangeType _type;
        public SettingChangedArgs Build()
        {
            return new SettingChangedArgs(_settingLink, _type);
        }

        public SettingChangedArgsBuilder WithSettingLink(string settingLink)
        {
            _settingLink = settingLink;
            return this;
        }

        public SettingChangedArgsBuilder WithType(SettingChangeType type)
        {
            _type = type;
            return this;
        }
    }
}
