/*
 * Exposes the app info from IAppInfoService as drawer text, calling ToString again on every read.
 */
using GalneNix.Services;

namespace GalneNix.ViewModels
{
    public class NavigationDrawerViewModel : BaseViewModel
    {
        private readonly IAppInfoService _appInfoService;

        public NavigationDrawerViewModel(IAppInfoService appInfoService)
        {
            _appInfoService = appInfoService;
        }

        public string AppInfoText => _appInfoService.Info.ToString();
    }
}
