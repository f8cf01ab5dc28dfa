/*
 * View model for connecting with a web code that is split over two entry fields. ConnectCommand
 * joins both parts, logs in with the result, refreshes backend data and navigates back. It shows
 * an alert for backend or network errors. NavigatedTo accepts a bool payload and forwards it to
 * SetReconnect, which sets the description text.
 */
using System;
using System.Net;
using System.Windows.Input;
using Telravio.Core.Logging;
using Telravio.Core.MVVM;
using Telravio.Core.Navigation;
using GalneNix.Exceptions;
using GalneNix.Resources;
using GalneNix.Services;
using Xamarin.Forms;

namespace GalneNix.ViewModels
{
	public class ConnectHCPViewModel : ViewWithTitleViewModel, INavigateable
	{
		private readonly IUpdateBackendDataService _updateBackendDataService;
		private readonly INavigationService<PropertyChangedHandlerBase> _navigationService;
		private readonly ILocalizationService _localizationService;
		private WebCodeControlViewModel _webCodeViewModel;

	    public ICommand ConnectCommand { get; protected set; }

        public ConnectHCPViewModel(IAuthBackendService authBackendService,
            IAlertMessageService alertMessageService,
            IUpdateBackendDataService updateBackendDataService,
            INavigationService<PropertyChangedHandlerBase> navigationService,
            ILocalizationService localizationService)
        {
            _localizationService = localizationService;
            _navigationService = navigationService;
            _updateBackendDataService = updateBackendDataService;
            _localizationService = localizationService;
            ConnectCommand = new Command(async empty =>
            {
                // Without a web code model the command does nothing.
                if (WebCodeViewModel == null)
                {
                    return;
                }
                // Both parts must be non-null, but empty strings still pass. Example: "AB12" and
                // "CD34" are sent as "AB12CD34".
                if (WebCodeViewModel.LeftEntryText != null && WebCodeViewModel.RightEntryText != null)
                {
                    try
                    {
                        await authBackendService.LoginWithWebCodeAndStoreCredentials(WebCodeViewModel.LeftEntryText + WebCodeViewModel.RightEntryText);
                        await _updateBackendDataService.UpdateBackendData();
                        // Navigation back happens only after both login and the data update
                        // succeed.
                        _navigationService.BackAsync();
                    }
                    
                    catch (BackendException bx)
                    {
                        Log.Exception(bx);
                        alertMessageService.ShowInfoAlert(AppResources.TextWebCodeLoginError);
                    }
                    catch (WebException wEx)
                    {
                        Log.Exception(wEx);
                        alertMessageService.ShowInfoAlert(AppResources.TextConnectionError);
                    }
                }
            });
            Title = AppResources.CaptionConnectHCP;
            // Created in the constructor, so the command and SetReconnect find a web code model
            // unless it is later replaced with null.
            WebCodeViewModel = new WebCodeControlViewModel();
        }

        public void SetReconnect(bool isReconnect)
        {
            if (WebCodeViewModel == null)
            {
                return;
            }
            WebCodeViewModel.DescriptionText = AppResources.TextConnectHCPDescription;
        }

        public WebCodeControlViewModel WebCodeViewModel
        {
            get { return _webCodeViewModel; }
            set { SetValue(ref _webCodeViewModel, value); }
        }

        public void NavigatedTo(BaseNavigationArgs arg)
        {
            var payload = arg.Payload;
            // A null or non-bool payload is ignored.
            if (!(payload is bool))
            {
                return;
            }
            var isReconnect = (bool) payload;
            SetReconnect(isReconnect);
        }

        public void NavigateFrom(BaseNavigationArgs arg)
        {
        }
    }
}
