/*
 * Builds BandEqualizerNavigationArgs by adding an ISetting and a flag for sending the bands on
 * navigation to the common navigation values held in BaseNavigationArgsBuilder.
 */
using Telravio.Core.Builder;
using GalneNix.Models;
using GalneNix.Models.Navigation;

namespace GalneNix.Builder
{
    public class BandEqualizerNavigationArgsBuilder : BaseNavigationArgsBuilder
    {
        private ISetting _setting;
        private bool _sendBandsOnNavigatedTo;

        public BandEqualizerNavigationArgs Build()
        {
            // _payload, _navigationMode, _navigationFeature and _toolbarItem come from the base
            // builder; only the setting and the flag are set in this class, and the flag stays
            // false unless WithSendBandsOnNavigatedTo is called.
            return new BandEqualizerNavigationArgs
            {
                Setting = _setting,
                Payload = _payload,
                NavigationMode = _navigationMode,
                NavigationFeature = _navigationFeature,
                ToolbarItem = _toolbarItem,
                SendBandsOnNavigatedTo = _sendBandsOnNavigatedTo
            };
        }

        public BandEqualizerNavigationArgsBuilder WithSetting(ISetting setting)
        {
            _setting = setting;
            return this;
        }

        public BandEqualizerNavigationArgsBuilder WithSendBandsOnNavigatedTo(bool sendBandsOnNavigatedTo)
        {
            _sendBandsOnNavigatedTo = sendBandsOnNavigatedTo;
            return this;
        }
    }
}
