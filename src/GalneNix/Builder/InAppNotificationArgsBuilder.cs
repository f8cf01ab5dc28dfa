/*
 * Builds InAppNotificationArgs from a setting and the display name to show for it; the name is
 * stored separately and is not derived from the setting here.
 */
using GalneNix.Models;
using GalneNix.Models.EventArgs;

namespace GalneNix.Builder
{
    public class InAppNotificationArgsBuilder
    {
        #region Private Members
        private ISetting _setting;
        private string _settingNameToBeShown;
        #endregion

        #region Public Methods

        public InAppNotificationArgs Build()
        {
            // Setting first, then display name; either one is passed on at its default when not
            // set.
            return new InAppNotificationArgs(_setting, _settingNameToBeShown);
        }

        public InAppNotificationArgsBuilder WithSetting(ISetting setting)
        {
            _setting = setting;

            return this;
        }

        public InAppNotificationArgsBuilder WithSettingNameToBeShown(string settingNameToBeShown)
        {
            _settingNameToBeShown = settingNameToBeShown;

            return this;
        }
        #endregion
    }
}
