/*
 * Creates a SettingInteraction whose Uri is the string given to WithUri, or null when that method
 * is never called.
 */
using GalneNix.Models;

namespace GalneNix.Builder
{
    public class SettingInteractionBuilder
    {
        private string _settingInteractionUri;

        public SettingInteraction Build()
        {
            return new SettingInteraction
            {
                Uri = _settingInteractionUri
            };
        }

        public SettingInteractionBuilder WithUri (string settingInteractionUri)
        {
            _settingInteractionUri = settingInteractionUri;
            return this;
        }
    }
}
