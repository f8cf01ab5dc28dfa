/*
 * Filters user tracking actions and adds context data before forwarding them to
 * IUserTrackingService. Nothing is forwarded while the service is disabled. A track-once action is
 * forwarded only the first time its id (the action id or the context data id) is seen; a Resume
 * lifecycle event clears the seen ids. Default context data, when set, is merged into each
 * forwarded action. Enable and Disable also write the tracking state to the configuration
 * repository, and the initial disabled state comes from the latest stored configuration.
 */
using System.Collections.Generic;
using System.Globalization;

using Autofac;

using GalneNix.Enums;
using GalneNix.Models;
using GalneNix.Models.UserTacking;
using GalneNix.Builder;
using GalneNix.Repositories;

namespace GalneNix.Services
{
    public class UserTrackingAndFilteringService : EnableableService, IUserTrackingAndFilteringService
    {
        /// <summary>
        /// Ids already sent under a track-once rule; cleared on each Resume event.
        /// </summary>
        private readonly IList<string> _trackingIdsToSurpass;
        private readonly IUserTrackingService _userTrackingService;
        private readonly ILifeCycleService _lifeCycleService;
        private readonly IConfigurationRepository _configurationRepository;
        private TrackableActionContextData _defaultContextData;

        public UserTrackingAndFilteringService(IUserTrackingService userTrackingServer,
            ILifeCycleService lifeCycleService, IConfigurationRepository configurationRepository)
        {
            _userTrackingService = userTrackingServer;
            _lifeCycleService = lifeCycleService;
            _configurationRepository = configurationRepository;
            _trackingIdsToSurpass = new List<string>();

            // Removing the handler first keeps LifeCycleEventRaised attached to the event at most
            // once from this constructor.
            _lifeCycleService.OnLifeCycleEvent -= LifeCycleEventRaised;
            _lifeCycleService.OnLifeCycleEvent += LifeCycleEventRaised;

            InitState();
        }

        /// <summary>
        /// Not awaited by the constructor, so until the configuration arrives, IsDisabled keeps
        /// whatever value the base class gives it.
        /// </summary>
        private async void InitState()
        {
            Configuration configuration = await _configurationRepository.GetLatestConfiguration();

            // Any tracking state other than Activated disables tracking.
            IsDisabled = (configuration.TrackingState != AdobeTrackingState.Activated);
        }

        private void LifeCycleEventRaised(object sender, LifeCycleEvent lifeCycleEvent)
        {
            switch (lifeCycleEvent)
            {
                // The seen ids are cleared before the lifecycle event is tracked, so track-once
                // actions can be sent again after each resume.
                case LifeCycleEvent.Resume:
                    ClearCachedTracking();
                    TrackLifeCycleEvent();
                    break;

                default:
                    return;
            }
        }

        public override void Enable()
        {
            base.Enable();

            _configurationRepository.SetTrackingState(AdobeTrackingState.Activated);
        }

        public override void Disable()
        {
            base.Disable();

            _configurationRepository.SetTrackingState(AdobeTrackingState.Deactivated);
        }

        public void Track(TrackableAction toBeTracked)
        {
            if (!ShouldTrack(toBeTracked))
                return;

            TrackableAction trackableAction = GetTrackableActionWithDefaultContextDataAttached(toBeTracked);
            _userTrackingService.Track(trackableAction);
        }

        private TrackableAction GetTrackableActionWithDefaultContextDataAttached(TrackableAction toBeTracked)
        {
            // With no defaults set, the original action instance is forwarded unchanged.
            if (_defaultContextData == null)
                return toBeTracked;

            // The action's own context data is copied first and the defaults are added after it.
            TrackableActionContextDataBuilder builder = GetCurrentContextDataBuilder(toBeTracked);

            foreach (var pair in _defaultContextData.GetContextData())
            {
                builder.WithDataSet(pair.Key, pair.Value);
            }

            var trackableActionContextData = builder.Build();

            // The rebuilt action carries over only Id, TrackOnce and the merged context data.
            var trackableAction = new TrackableActionBuilder()
                .WithId(toBeTracked.Id)
                .WithTrackOnce(toBeTracked.TrackOnce)
                .WithContextData(trackableActionContextData)
                .Build();
            return trackableAction;
        }

        private static TrackableActionContextDataBuilder GetCurrentContextDataBuilder(TrackableAction toBeTracked)
        {
            var currentContextData = toBeTracked.ContextData;
            var trackableActionContextDataBuilder = new TrackableActionContextDataBuilder();

            if (currentContextData == null)
                return trackableActionContextDataBuilder;

            return trackableActionContextDataBuilder.WithData(currentContextData.GetContextData());
        }

        public void TrackFromBackground(TrackableAction toBeTracked)
        {
            if (!ShouldTrack(toBeTracked))
                return;

            var trackableAction = GetTrackableActionWithDefaultContextDataAttached(toBeTracked);
            _userTrackingService.TrackFromBackground(trackableAction);
        }

        /// <summary>
        /// Services are resolved from the container at call time. If GetCustomerAsync returns null,
        /// nothing is tracked, even though the visitor and language data were already gathered.
        /// </summary>
        public async void TrackLifeCycleEvent()
        {
            CultureInfo currentCulture = AppContainer.Container.Resolve<ICultureService>().GetCurrentCultureInfo();

            var lifecycleContextDataBuilder = new TrackableActionContextDataBuilder();
            lifecycleContextDataBuilder.WithDataSet(TrackableLifecycleEvent.VisitorIdentifierDataSetId, TrackableLifecycleEvent.VisitorIdConstant);

            if (currentCulture != null && !string.IsNullOrEmpty(currentCulture.TwoLetterISOLanguageName))
                lifecycleContextDataBuilder.WithDataSet(TrackableLifecycleEvent.CurrentLanguageDataSetId,
                    currentCulture.TwoLetterISOLanguageName);

            Customer customer = await AppContainer.Container.Resolve<ICustomerService>().GetCustomerAsync();

            if (customer == null)
                return;

            // A customer without an Id is tracked with an empty string as its id.
            string customerId = customer.Id.HasValue ? customer.Id.Value.ToString() : string.Empty;
            lifecycleContextDataBuilder.WithDataSet(TrackablePrefittingEnded.CustomerIdDataSetId, customerId);

            var trackableActionContextData = lifecycleContextDataBuilder.Build();
            var trackableAction = new TrackableActionBuilder()
                .WithContextData(trackableActionContextData)
                .Build();

            // The filter runs after the customer lookup has been awaited, so a Disable that
            // happens during that wait still stops this event.
            if (!ShouldTrack(trackableAction))
                return;

            var trackableActionWithDefaultContextData
                = GetTrackableActionWithDefaultContextDataAttached(trackableAction);

            _userTrackingService.TrackLifecycleData(trackableActionWithDefaultContextData);
        }

        private void ClearCachedTracking()
        {
            _trackingIdsToSurpass.Clear();
        }

        /// <summary>
        /// For example, with OnceForAction and id "x", the first call records "x" and returns true;
        /// later calls return false until the next Resume. An empty or null id is never recorded,
        /// and the action is always rejected.
        /// </summary>
        private bool ShouldTrack(TrackableAction toBeTracked)
        {
            if (IsDisabled)
                return false;

            if (Equals(toBeTracked.TrackOnce, TrackOnceType.None))
                return true;

            string trackingIdToBeUsed = GetTrackOnceIdToBeUsed(toBeTracked);

            // The seen-id check comes before the empty check, but empty ids are never added, so
            // they always fall through to the rejection below.
            if (_trackingIdsToSurpass.Contains(trackingIdToBeUsed))
                return false;

            if (string.IsNullOrEmpty(trackingIdToBeUsed))
                return false;

            _trackingIdsToSurpass.Add(trackingIdToBeUsed);

            return true;
        }

        /// <summary>
        /// OnceForContextData uses the context data's Id; every other mode uses the action's own
        /// Id.
        /// </summary>
        private static string GetTrackOnceIdToBeUsed(TrackableAction action)
        {
            switch (action.TrackOnce)
            {
                case TrackOnceType.None:
                default:
                    return action.Id;

                case TrackOnceType.OnceForAction:
                    return action.Id;

                case TrackOnceType.OnceForContextData:
                    var contextData = action.ContextData;
                    return contextData.Id;
            }
        }

        /// <summary>
        /// Replaces any earlier defaults; passing null turns merging off again.
        /// </summary>
        public void AddDefaultContextData(TrackableActionContextData defaultContextData)
        {
            _defaultContextData = defaultContextData;
        }
    }
}
