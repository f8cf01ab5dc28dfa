/*
 * Turns deep link URIs into deferred actions that the resolving service runs once navigation is
 * allowed. Each non-null URI adds one closure to the pending list. When run, the closure
 * dispatches on the URI host: it switches the app's page, opens the chat view model through the
 * navigation service, or hands a remote fitting push to the push notification service. Unknown
 * hosts do nothing.
 */
using System;
using System.Collections.Generic;
using Telravio.Core.Navigation;
using Telravio.Core.MVVM;
using Telravio.Core.Logging;
using GalneNix.Enums;
using GalneNix.ViewModels;
using Xamarin.Forms;
using Autofac;

namespace GalneNix.Services
{
	public class DeepLinkToPendingActionsTranslationService : IDeepLinkToPendingActionsTranslationService
	{
		#region private members

		private readonly INavigationService<PropertyChangedHandlerBase> _navigationService;
		private readonly IPushNotificationService _pushNotificationService;
		/// <summary>
		/// Grows by one entry per received link until ClearPendingDeepLinkActions replaces it.
		/// Duplicates are kept, so the same link received twice runs twice.
		/// </summary>
		private IList<Action> _pendingDeepLinkActions;
		#endregion

		#region properties

		public IList<Action> PendingDeepLinkActions
		{
			get { return _pendingDeepLinkActions; }
			private set { _pendingDeepLinkActions = value; }
		}

		#endregion
		#region public methods

		/// <summary>
		/// service translating deep link uri (received from platform) into some actions 
		/// performed by master detail network.
		/// nearly all actions are based on navigation, restricted by authentification.
		/// therefore most processes are invoked with a delay (PendingDeepLinkActions).
		/// </summary>
	    public DeepLinkToPendingActionsTranslationService(INavigationService<PropertyChangedHandlerBase> navigationService, IPushNotificationService pushNotificationService)
		{
			_navigationService = navigationService;
			_pushNotificationService = pushNotificationService;
			_pendingDeepLinkActions = new List<Action>();
		}

		public void TranslateDeepLinkToPendingActions(Uri deepLink)
		{
			if (deepLink == null)
			{
				return;
			}

            // Captures the URI; nothing about it is inspected until the action runs.
            Action processDeepLinkDelayed = () => ProcessDeepLinkDelayed(deepLink);

			PendingDeepLinkActions.Add(processDeepLinkDelayed);
		}

		/// <summary>
		/// Installs a new empty list instead of emptying the existing one, so a reference obtained
		/// earlier from PendingDeepLinkActions keeps its actions.
		/// </summary>
		public void ClearPendingDeepLinkActions()
		{
			var list = new List<Action>(PendingDeepLinkActions);
			list.Clear();
			PendingDeepLinkActions = list;
		}

		#endregion
		#region private methods

		/// <summary>
		/// resolves deep link (platform) uri into navigation.
		/// delayed due to authentification.
		/// </summary>
		/// <param name="deepLink">Deep link URI</param>
        private void ProcessDeepLinkDelayed(Uri deepLink)
		{
			string host = deepLink.Host;
			var pathComponents = deepLink.GetPaths();

            // An exact string switch on Uri.Host; any host other than these four is ignored.
            switch (host)
            {
                case "home":
                    ProcessHomeHost(pathComponents);
                    break;
                case "signin":
                    ProcessSigninHost(pathComponents);
                    break;
                case "chat":
                    ProcessChatHost();
                    break;
                case "remotefitting":
                    ProcessRemoteFittingHost(deepLink);
                    break;
                default:
                    break;
            }
		}

        /// <summary>
        /// The page index defaults to 0. A first path component of "device" selects 1, while
        /// "lessons", any other value or no components at all keep 0. For example, components
        /// starting with "device" navigate to page index 1.
        /// </summary>
        private void ProcessHomeHost(IList<string> pathComponents)
        {
      
              var page = 0;

              if (pathComponents != null && pathComponents.Count > 0)
              {
                  switch (pathComponents[0])
                  {
                      case "lessons":
                          page = 0;
                          break;
                      case "device":
                          page = 1;
                          break;
                  }

                }
                App.Instance.GoToPageIndex(page);
        }

        /// <summary>
        /// Always switches to page index 1 first. It then calls ProcessPush only when the
        /// parameters contain non-null "type" and "uri" values and "type" parses as a
        /// PushNotificationType name or number. Otherwise the page change is the only effect.
        /// </summary>
        private void ProcessRemoteFittingHost(Uri deepLink)
        {
            App.Instance.GoToPageIndex(1);

            var parameters = deepLink.GetParameters();

            PushNotificationType pushType;
            if (parameters != null && 
                parameters.ContainsKey("type") && parameters.ContainsKey("uri") &&
                parameters["type"] != null && parameters["uri"] != null && 
                Enum.TryParse<PushNotificationType>(parameters["type"], out pushType))
            {
                _pushNotificationService.ProcessPush(pushType, parameters["uri"]);
            }
        }

        private void ProcessChatHost()
        {
           // Resolves a new ChatViewModel from the root container on each call, then navigates to
           // it.
           var chatViewModel = AppContainer.Container.Resolve<ChatViewModel>();
                _navigationService.Navigate(chatViewModel);
        }

        private void ProcessSigninHost(IList<string> pathComponents)
        {
            if (pathComponents != null && pathComponents.Count > 1)
            {
                var url = pathComponents[1];
            }
        }

        #endregion
    }
}
