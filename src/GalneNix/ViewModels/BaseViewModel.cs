/*
 * Base view model that ties each screen's lifetime to two shared UI concerns: an activity
 * indicator and an in-app notification banner. OnViewAppearing loads the brand color, restores any
 * persistent notification, subscribes to MessagingCenter notification messages and registers for
 * communication status. OnViewDisappearing records the time and undoes each of these steps.
 * Notification args flow through HandleNotificationContent, which builds an
 * InAppNotificationViewModel, arms an optional dismissal timer and shows the banner; null args
 * dismiss it instead. Services come from the global AppContainer.
 */
using System;
using Autofac;
using Xamarin.Forms;
using Telravio.Core;
using Telravio.Core.MVVM;
using Telravio.Core.Logging;
using Telravio.Core.Services;
using Telravio.Core.MVVM.Services;
using GalneNix.Services;
using GalneNix.Models;

namespace GalneNix.ViewModels
{
    public abstract class BaseViewModel : PropertyChangedHandlerBase, IHandleViewAppearing, IHandleViewDisappearing
    {
        /// <summary>
        /// If the view reappears within this many milliseconds of disappearing, the persistent
        /// notification is not reloaded; see ShouldInitializeNotificationContent.
        /// </summary>
        private const int DisapperingThresholdInMs = 500;
        /// <summary>
        /// The subscribe and unsubscribe calls use this same message name, so the subscription made
        /// on appearing is the one removed on disappearing.
        /// </summary>
        private const string InAppNotificationKey = "InAppNotification";
        /// <summary>
        /// Stays null until the view first disappears, so the first appearance always loads the
        /// persistent notification.
        /// </summary>
        private DateTime? _disappearingDate;
        private Color _primaryAppColor;

        private bool _isActivityIndicatorRunning;
        private bool _isNotificationVisible;
        private InAppNotificationViewModel _inAppNotificationViewModel;
        /// <summary>
        /// Identity token for the active dismissal timer; a timer only dismisses while it is still
        /// the one stored here.
        /// </summary>
        private Widgets.Timer _dismissalTimer;
        private readonly IUiThreadProviderService _uiThreadService;
        private readonly IActivityIndicationService _indicationService;
        private readonly IHiCommunicationNotifier _hiCommunicationNotifier;

        public Color PrimaryAppColor
        {
            get => _primaryAppColor;
            set => SetValue(ref _primaryAppColor, value);
        }

        public bool IsActivityIndicatorRunning
        {
            get => _isActivityIndicatorRunning;
            private set => SetValue(ref _isActivityIndicatorRunning, value);
        }

        public bool IsNotificationVisible
        {
            get => _isNotificationVisible;
            set => SetValue(ref _isNotificationVisible, value);
        }

        public InAppNotificationViewModel InAppNotificationViewModel
        {
            get => _inAppNotificationViewModel;
            set => SetValue(ref _inAppNotificationViewModel, value);
        }

        protected BaseViewModel()
        {
            // Without a container the three services stay null and the constructor sets nothing
            // else up.
            if (AppContainer.Container == null)
            {
                return;
            }

            _uiThreadService = AppContainer.Container.Resolve<IUiThreadProviderService>();
            _indicationService = AppContainer.Container.Resolve<IActivityIndicationService>();
            _hiCommunicationNotifier = AppContainer.Container.Resolve<IHiCommunicationNotifier>();
        }

        private void InitActivityIndication()
        {
            // Paired with UnregisterOfStatusChanged in DismissActivityIndicationEvent, which runs
            // when the view disappears.
            _hiCommunicationNotifier.RegisterForStatusChanged(OnHiCommunicationStatusChanged);
        }

        private void DismissActivityIndicationEvent()
        {
            IsActivityIndicatorRunning = false;
            _indicationService.IndicatorStatusChanged -= HandleActivityIndicationUpdate;
            _hiCommunicationNotifier.UnregisterOfStatusChanged(OnHiCommunicationStatusChanged);
        }

        private void HandleActivityIndicationUpdate(object sender, ActivityIndicationStateArgs args)
        {
            // Any state other than Running hides the indicator.
            if (args.State == ActivityIndicationState.Running)
            {
                ShowActivityIndicator();
                return;
            }
            HideActivityIndicator();
        }

        public void ShowActivityIndicator()
        {
            // The setter raises a property change, so it is marshalled to the UI thread for bound
            // views.
            _uiThreadService.ExecuteOnUiThread(() => IsActivityIndicatorRunning = true);
        }

        public void HideActivityIndicator()
        {
            _uiThreadService.ExecuteOnUiThread(() => IsActivityIndicatorRunning = false);
        }

        private void OnHiCommunicationStatusChanged(object sender, TeleCare.Models.HiCommunicationStatus status)
        {
            // Only Sending and Idle change the indicator; any other type leaves it as it is.
            switch (status.Type)
            {
                case Enums.HiCommunicationType.Sending:
                    ShowActivityIndicator();
                    break;
                case Enums.HiCommunicationType.Idle:
                    HideActivityIndicator();
                    break;
            }
        }

        private void HandleNotificationContent(ShowNotificationArgs? notificationArgs)
        {
            // Null args mean there is nothing to show, and the current banner is removed.
            if (notificationArgs.HasValue)
            {
                var showNotificationArgs = notificationArgs.Value;
                var commandExecutionService = AppContainer.Container.Resolve<ICommandExecutionService>();
                // This callback is handed to the builder; invoking it runs
                // DismissInAppNotification.
                Action dismissNotificationCallback = () => { DismissInAppNotification(); };
                var commandFactory = AppContainer.Container.Resolve<ICommandFactoryService>();
                InAppNotificationViewModel =
                    new Builder.InAppNotificationViewModelBuilder(commandFactory, commandExecutionService,
                            dismissNotificationCallback)
                        .WithContent(showNotificationArgs)
                        .Build();

                HandleDismissalDuration(showNotificationArgs.DurationInMs);
                ShowInAppNotification();
            }
            else
            {
                DismissInAppNotification();
            }
        }

        /// <summary>
        /// With no duration the notice stays until it is dismissed or the screen disappears. Each
        /// call starts its own timer; only the latest one dismisses.
        /// </summary>
        private void HandleDismissalDuration(int? durationInMs)
        {
            // Clearing first turns any earlier timer into a no-op, because its Elapsed check no
            // longer matches.
            _dismissalTimer = null;
            if (durationInMs.HasValue)
            {
                var dispatcherTimer = new Widgets.Timer(durationInMs.Value);
                _dismissalTimer = dispatcherTimer;
                dispatcherTimer.Elapsed += (sender, args) =>
                {
                    // Example: a 3000 ms notice is followed 1000 ms later by a 5000 ms one. When
                    // the first timer fires, _dismissalTimer holds the second, so nothing happens
                    // until the second fires.
                    if (_dismissalTimer == dispatcherTimer)
                    {
                        DismissInAppNotification();
                    }
                };
                dispatcherTimer.Start();
            }
        }

        private void ShowInAppNotification()
        {
            IsNotificationVisible = true;
        }

        private void DismissInAppNotification()
        {
            // Dropping the reference makes any still-pending timer skip its dismissal.
            _dismissalTimer = null;
            IsNotificationVisible = false;
            // With this left null, the next OnViewAppearing may restore the persistent
            // notification.
            InAppNotificationViewModel = null;
        }

        private void SubscribeToInAppNotifications()
        {
            MessagingCenter.Subscribe<IInAppNotificationService, InAppNotificationMessage>(this, InAppNotificationKey,
                (sender, notificationMessage) =>
                {
                    // Handling is posted to the main thread because it sets bound properties.
                    Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
                    {
                        // A null message yields null args and so dismisses the banner.
                        HandleNotificationContent(notificationMessage?.Args);
                    });
                });
        }

        private bool ShouldInitializeNotificationContent()
        {
            // Example with the 500 ms threshold: if the view disappears at t and appears again at
            // t+200 ms, this returns false; at t+800 ms it returns true.
            if (_disappearingDate.HasValue)
            {
                if (_disappearingDate.HasValue)
                {
                    return Math.Abs((DateTime.UtcNow.ToUniversalTime() - _disappearingDate.Value.ToUniversalTime())
                                .TotalMilliseconds) > DisapperingThresholdInMs;
                }
                return false;
            }
            return true;
        }

        public virtual void OnViewAppearing(VisualElement view)
        {
            GetAppColor();
            // Reloading is skipped when a notice is already shown or the view came back within the
            // threshold.
            if (InAppNotificationViewModel == null && ShouldInitializeNotificationContent())
            {
                var notificationArgs = AppContainer.Container.Resolve<IInAppNotificationService>().PersistentNotification;
                HandleNotificationContent(notificationArgs);
            }
            // Subscribed after the persistent notice is handled and removed again in
            // OnViewDisappearing.
            SubscribeToInAppNotifications();
            InitActivityIndication();
        }

        private void GetAppColor()
        {
            var brandColor = AppContainer.Container.Resolve<IBrandService>();
            PrimaryAppColor = brandColor.PrimaryAppColor;
        }

        public virtual void OnViewDisappearing(VisualElement view)
        {
            // ShouldInitializeNotificationContent reads this stamp on the next appearance.
            _disappearingDate = DateTime.UtcNow;
            MessagingCenter.Unsubscribe<IInAppNotificationService, InAppNotificationMessage>(this, InAppNotificationKey);
            DismissActivityIndicationEvent();
            DismissInAppNotification();
        }

        public static TViewModel CreateViewModel<TViewModel>()
        {
            // The view model is resolved from a child lifetime scope, and that scope is disposed
            // when the method returns.
            using (var scope = AppContainer.Container.BeginLifetimeScope())
            {
                var viewModel = scope.Resolve<TViewModel>();
                return viewModel;
            }
        }

        [Obsolete("This breakage of MVVM will be removed, don't use it any more")]
        public INavigation Navigation { get; set; }

        [Obsolete("This breakage of MVVM will be removed, don't use it any more")]
        public virtual void Init()
        {
        }

        /// <summary>
        /// Empty by default; ChatViewModel overrides it to reload its messages.
        /// </summary>
        public virtual void ReloadData()
        {
        }

        [Obsolete("This breakage of MVVM will be removed, don't use it any more")]
        public virtual void OnAppearing()
        {
        }

        [Obsolete("This breakage of MVVM will be removed, don't use it any more")]
        public virtual void OnDisappearing()
        {
        }
    }
}
