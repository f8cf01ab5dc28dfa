using Telravio.Core.Navigation;

namespace GalneNix.Models.Navigation
{
    /// <summary>
    /// Arguments for opening the band equalizer page for one setting.
    /// </summary>
    public class BandEqualizerNavigationArgs : BaseNavigationArgs
    {
        public ISetting Setting { get; set; }

        // Send these bands only once we do not want test replaying every time the user go back to the page as people ca be spammed
        // on activities.
        public bool SendBandsOnNavigatedTo { get; set; }
    }
}
