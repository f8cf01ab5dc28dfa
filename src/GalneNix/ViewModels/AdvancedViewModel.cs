using GalneNix.Resources;

namespace GalneNix.ViewModels
{
    /// <summary>
    /// Screen of the advanced settings (AdvancedPage). It is registered and mapped, but nothing
    /// navigates to it; it offers only its title.
    /// </summary>
    public class AdvancedViewModel : ViewWithTitleViewModel
    {
        public AdvancedViewModel()
        {
            Title = AppResources.AdvancedViewOverallTitle;
        }
    }
}
