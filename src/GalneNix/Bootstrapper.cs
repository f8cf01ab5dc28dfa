/*
 * Registers navigation, notification and deep-link services in the locator, then wires app-wide
 * reactions to HI communication status. App bootstrapping calls Init after the platform
 * bootstrapper. The type mappings are registered before the navigation mappings are resolved and
 * initialized. The static fields hold services captured during Init for the static handlers, so
 * those handlers depend on Init having run first.
 */
using Telravio.Core.MVVM;
using System.Collections.Generic;
using Telravio.Core.Logging;
using GalneNix.Services;
using GalneNix.Enums;
using GalneNix.ApplicationLayer.BluetoothLE;
using Telravio.Core.Notifications;
using System;
using Telravio.Core.Locator.Factories;
using Telravio.Core.Navigation;
using Xamarin.Forms;
using TeleCare.Models;

namespace GalneNix
{
	internal static class Bootstrapper
	{
		static IInAppNotificationService _inAppNotificationService;
		static IActivityIndicationService _activityIndicationService;

		public static void Init(ILocator locator)
		{
			// Each entry maps an implementation to its service interface.
			// NavigationMappingsService has no interface and is resolved by its concrete type in
			// InitNavigationMappings.
			var mappings = new Dictionary<Type, Type>
			{
				{ typeof(ResolveViewForViewModelService), typeof(IResolveViewForViewModelService) },
				{ typeof(XamarinNotificationService), typeof(INotificationService) },
				{ typeof(NavigationService<PropertyChangedHandlerBase, Page>), typeof(INavigationService<PropertyChangedHandlerBase>) },
				{ typeof(DeepLinkToPendingActionsTranslationService), typeof(IDeepLinkToPendingActionsTranslationService) },
				{ typeof(DeepLinkResolvingService), typeof(IDeepLinkResolvingService) },
				{ typeof(NavigationMappingsService), null }
			};

			ILocator loc = locator;
			loc.RegisterMultiple(mappings);

			// Must follow RegisterMultiple, since NavigationMappingsService is only resolvable
			// after the mappings are registered.
			InitNavigationMappings(locator);

            ConnectInappNotificationService(locator);

            RegisterForCommandProcessingStatus(locator);

            // The result is discarded, so the notification service is constructed during Init
            // rather than on first use.
            locator.Resolve<INotificationService>();
            InitHiActivityIndicator(locator);

        }

        private static void InitHiActivityIndicator(ILocator locator)
		{
			var activityIndicatorService = locator.Resolve<IHiActivityIndicatorService>();
			activityIndicatorService.Init();
		}

		static void InitNavigationServices(ILocator locator)
		{
			locator.Register<NavigationService<PropertyChangedHandlerBase, Page>, INavigationService<PropertyChangedHandlerBase>>();
			locator.Register<DeepLinkToPendingActionsTranslationService, IDeepLinkToPendingActionsTranslationService>();
			locator.Register<DeepLinkResolvingService, IDeepLinkResolvingService>();
		}

		static void InitNavigationMappings(ILocator locator)
		{
			NavigationMappingsService notoficationService = locator.Resolve<NavigationMappingsService>();
			notoficationService.InitializeNavigationMappings();
		}

		static void HandleSpeakerConnected()
		{
			string title = Resources.AppResources.ExternalAudioConnectedHeadline;
			string message = Resources.AppResources.ExternalAudioConnected;
			_inAppNotificationService.ShowPersistentNotification(title, message, PersistentNotification.Speaker);
		}

		static void HandleSpeakerDisconnected()
		{
			_inAppNotificationService.ClearPersistentNotification(PersistentNotification.Speaker);
		}

		/// <summary>
		/// Captures the activity indication service in a static field before subscribing, so the
		/// status handler has it when the first status arrives.
		/// </summary>
		static void ConnectInappNotificationService(ILocator locator)
		{
            IHiCommunicationNotifier hiNotifier = locator.Resolve<IHiCommunicationNotifier>();
			_activityIndicationService = locator.Resolve<IActivityIndicationService>();

			hiNotifier.RegisterForStatusChanged(OnHiCommunicationStatusChanged);
		}

		/// <summary>
		/// Sending shows the activity overlay and Idle dismisses it. Any other status type leaves
		/// the overlay as it is.
		/// </summary>
		static void OnHiCommunicationStatusChanged(object sender, HiCommunicationStatus status)
		{
			switch (status.Type)
			{
				case (HiCommunicationType.Sending):
					{
						_activityIndicationService.ShowActivityIndicationOverlay();
						break;
					}
				case (HiCommunicationType.Idle):
					{
						_activityIndicationService.DismissActivityIndicationOverlay();
						break;
					}
			}
		}

        /// <summary>
        /// Resolves the command processing status handler and has it register itself for status
        /// updates.
        /// </summary>
        static void RegisterForCommandProcessingStatus(ILocator locator)
        {
            var statusHandler = locator.Resolve<CommandProcessingStatusHandler>();
            statusHandler.RegisterForCommandProcessingStatus();
        }
	}
}
