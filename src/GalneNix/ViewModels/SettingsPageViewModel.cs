/*
 * Builds the settings page's three controls once, at construction: a Bluetooth settings button, a
 * hearing-aid pairing button, and a section holding one analytics on/off switch. Each button's
 * enabled state and command are chosen from service state read during construction (Bluetooth on,
 * prefitting mode, remote fitting), and nothing in this class re-evaluates them later. A button
 * that is not available is disabled and gets a command that shows an info alert instead of
 * navigating. Navigation targets are resolved from the application container only when their
 * command runs. The analytics switch turns user tracking on or off and records the change.
 */
using System;
using System.Windows.Input;
using Autofac;
using Telravio.Core;
using Telravio.Core.Builder;
using Telravio.Core.MVVM.Services;
using Telravio.Core.Navigation;
using Telravio.Core.MVVM;
using GalneNix.Builder;
using GalneNix.Enums;
using GalneNix.Models.UserTacking;
using GalneNix.Services;
using GalneNix.Views;
using GalneNix.Resources;
using Xamarin.Forms;
using System.Collections.Generic;

namespace GalneNix.ViewModels
{
    class SettingsPageViewModel : ViewWithTitleViewModel, INavigateable
    {
        /// <summary>
        /// Used only by NavigateToPairing for the pairing screen's Cancel command; the info button
        /// commands come from _commandFactoryService.
        /// </summary>
        readonly ICommandFactoryService _commandFactory;
        readonly INavigationService<PropertyChangedHandlerBase> _navigationService;
        readonly IHearingDeviceService _deviceSelectionService;
        readonly IUserTrackingAndFilteringService _userTrackingService;
        ICommandFactoryService _commandFactoryService;
        readonly IAlertMessageService _alertMessageService;
        readonly IJourneyService _journeyService;

        public ICommand PairHearingAidsCommand { get; protected set; }
        public ICommand BluetoothSettingsCommand { get; protected set; }

        InfoButtonSectionViewModel _analyticsInfoButtonSectionViewModel;
        public InfoButtonSectionViewModel AnalyticsInfoButtonSectionViewModel
        {
            get => _analyticsInfoButtonSectionViewModel;
            set => SetValue(ref _analyticsInfoButtonSectionViewModel, value);
        }

        InfoButtonViewModel _bTSettingsInfoButtonViewModel;
        public InfoButtonViewModel BTSettingsInfoButtonViewModel
        {
            get => _bTSettingsInfoButtonViewModel;
            set => SetValue(ref _bTSettingsInfoButtonViewModel, value);
        }

        InfoButtonViewModel _pairHearingAidsInfoButtonViewModel;
        public InfoButtonViewModel PairHearingAidsInfoButtonViewModel
        {
            get => _pairHearingAidsInfoButtonViewModel;
            set => SetValue(ref _pairHearingAidsInfoButtonViewModel, value);
        }

        /// <summary>
        /// The services are stored before the Init methods run, because each of those methods reads
        /// these fields or captures them in lambdas. The pairing button is built first, then the
        /// Bluetooth button, then the analytics section.
        /// </summary>
        public SettingsPageViewModel(IUserTrackingAndFilteringService userTrackingService, 
                                     ICommandFactoryService commandFactory, 
                                     INavigationService<PropertyChangedHandlerBase> navigationService, 
                                     IHearingDeviceService deviceSelectionService, 
                                     ICommandFactoryService commandFactoryService, 
                                     IAlertMessageService alertMessageService, 
                                     IJourneyService journeyService)
        {
            _userTrackingService = userTrackingService;
            _commandFactory = commandFactory;
            _navigationService = navigationService;
            _deviceSelectionService = deviceSelectionService;
            _commandFactoryService = commandFactoryService;
            _alertMessageService = alertMessageService;
            _journeyService = journeyService;

            Title = AppResources.SystemWarningBluetoothSettings;

            InitPairHearingAidsInfoButtonViewModel();
            InitBTSettingsInfoButtonViewModel();
            InitAnalyticsSection();
        }
        
        /// <summary>
        /// Wraps the single analytics switch in a list and builds a section around it with an empty
        /// title.
        /// </summary>
        void InitAnalyticsSection()
        {
            //Empty title for now
            var analyticsInfoButton = CreatAppInfoAnalyticsOptOutButton();
            var infoButtons = new List<InfoButtonViewModel>();
            infoButtons.Add(analyticsInfoButton);
            AnalyticsInfoButtonSectionViewModel = new InfoButtonSectionViewModelBuilder()
                .WithTitle("")
                .WithInfoButtons(infoButtons)
                .Build();
        }

        /// <summary>
        /// Creates both possible commands up front and attaches one of them, depending on whether
        /// Bluetooth was on when this ran. With Bluetooth on, the button navigates to the Bluetooth
        /// settings page. With Bluetooth off, the button is disabled and its command shows an info
        /// alert.
        /// </summary>
        void InitBTSettingsInfoButtonViewModel()
        {
            Action openBluetoothSettingsPageAction = () =>
            {
                // Resolved when the action runs, not at construction, so each tap uses whatever
                // instance the container returns at that moment.
                var bluetoothSettingsPageVM = AppContainer.Container.Resolve<BluetoothSettingsPageViewModel>();
                _navigationService.Navigate(bluetoothSettingsPageVM);
            };

            var openBluetoothSettingsPageCommand = _commandFactoryService.Create(openBluetoothSettingsPageAction);

            Action callBluetoothDisabledHintAction = () =>
            {
                var title = AppResources.AppInfoBluetoothMoreTitle;
                var message = AppResources.AppinfoMoreBluetoothCaption;
                var okButtonText = AppResources.PreFittingEndButton;
                _alertMessageService.ShowCustomInfoAlertWithImage(title, message, okButtonText, null, null, null);
            };

            var callBluetoothDisabledHintCommand = _commandFactoryService.Create(callBluetoothDisabledHintAction);

            var infoButton = new InfoButtonViewModelBuilder();
            // The builder enables the button unconditionally; the branch below overwrites
            // IsEnabled and sets Command in both cases.
            BTSettingsInfoButtonViewModel = infoButton
                .WithVisibility(true)
                .IsEnabled(true)
                .Build();

            if (_deviceSelectionService.BluetoothEnabled)
            {
                BTSettingsInfoButtonViewModel.IsEnabled = true;
                BTSettingsInfoButtonViewModel.Command = openBluetoothSettingsPageCommand;
            }
            else
            {
                BTSettingsInfoButtonViewModel.IsEnabled = false;
                BTSettingsInfoButtonViewModel.Command = callBluetoothDisabledHintCommand;
            }
        }

        /// <summary>
        /// The pairing button is enabled only when prefitting mode is not active and remote fitting
        /// is enabled. For example, prefitting active with remote fitting enabled still gives a
        /// disabled button whose command shows the pairing info alert. The command stored in
        /// openBluetoothSettingsPageCommand runs NavigateToPairing.
        /// </summary>
        void InitPairHearingAidsInfoButtonViewModel()
        {
            Action pairHearingAidsAction = () =>
            {
                NavigateToPairing();
            };

            var openBluetoothSettingsPageCommand = _commandFactoryService.Create(pairHearingAidsAction);

            Action callRemoteFittingHintAction = () =>
            {
                var title = AppResources.AppInfoPairingMoreTitle;
                var message = AppResources.AppInfoPairingMoreCaption;
                var okButtonText = AppResources.PreFittingEndButton;
                _alertMessageService.ShowCustomInfoAlertWithImage(title, message, okButtonText, null, null, null);
            };

            var callRemoteFittingHintCommand = _commandFactoryService.Create(callRemoteFittingHintAction);

            var infoButton = new InfoButtonViewModelBuilder();
            PairHearingAidsInfoButtonViewModel = infoButton
                .WithVisibility(true)
                .IsEnabled(true)
                .Build();

            // Blocks on the task's Result, so the constructor does not return until the journey
            // service has answered.
            var isPrefittingModeActiveAsync = _journeyService.IsPrefittingModeActiveAsync().Result;
            var remoteFittingEnabled = _deviceSelectionService.RemoteFittingEnabled;

            if (!isPrefittingModeActiveAsync && remoteFittingEnabled)
            {
                PairHearingAidsInfoButtonViewModel.IsEnabled = true;
                PairHearingAidsInfoButtonViewModel.Command = openBluetoothSettingsPageCommand;
            }
            else
            {
                PairHearingAidsInfoButtonViewModel.IsEnabled = false;
                PairHearingAidsInfoButtonViewModel.Command = callRemoteFittingHintCommand;
            }
        }

        /// <summary>
        /// Builds a switch-type info button whose command receives the switch state as its
        /// parameter. The initial switch position mirrors the tracking service: it is on unless
        /// tracking is disabled.
        /// </summary>
        InfoButtonViewModel CreatAppInfoAnalyticsOptOutButton()
        {
            var title = AppResources.UserGuideAnalyticsTitle;

            Action<object> functionalityToPerform = obj =>
            {
                // A null parameter changes nothing. Any non-null value must be a boxed bool, or
                // the cast below throws InvalidCastException.
                if (obj == null)
                {
                    return;
                }
                var switchIsOn = (bool)(obj);
                if (switchIsOn)
                {
                    // When switching on, tracking is enabled before the change is recorded. When
                    // switching off, the change is recorded before tracking is disabled. In both
                    // directions, Track is called while tracking is enabled.
                    _userTrackingService.Enable();
                    TrackAnalyticsStateChange(true);
                }
                else
                {
                    TrackAnalyticsStateChange(false);
                    _userTrackingService.Disable();
                }
            };

            // Created through a new FormsCommandFactoryService instance from an Action<object>, so
            // the view's command parameter reaches the lambda above.
            ICommand command = new FormsCommandFactoryService().Create(functionalityToPerform);

            return new InfoButtonViewModelBuilder()
                .WithTitle(title)
                .WithImageSource(Constants.OptOutAnalyticsImageSource)
                .WithInfoButtonType(InfoButtonType.Switch)
                .WithCommand(command)
                .WithIconTint(Color.Transparent)
                .IsSwitchOn(!_userTrackingService.IsDisabled)
                .Build();
        }

        /// <summary>
        /// Opens one of two modal flows. With Bluetooth off, it shows the pairing process screen
        /// with a Cancel button that closes the modal. With Bluetooth on, it shows the Bluetooth
        /// instructions screen, and skipping pairing there closes the modal.
        /// </summary>
        void NavigateToPairing()
        {
            var container = AppContainer.Container;

            if (!_deviceSelectionService.BluetoothEnabled)
            {
                var pairingProcessViewModel = container.Resolve<PairingProcessViewModel>();
                var leftButtonTitle = AppResources.CaptionCancel;
                Action leftButtonAction = () => { _navigationService.BackModal(); };
                var leftButtonCommand = _commandFactory.Create(leftButtonAction);
                var pairingProcessOnNavigatedToArgs = new PairingProcessOnNavigatedToArgsBuilder()
                    .WithLeftButtonCommand(leftButtonCommand)
                    .WithLeftButtonTitle(leftButtonTitle)
                    .Build();
                // The pairing arguments are wrapped as the payload of base navigation arguments
                // that are passed to NavigateModal.
                var pairingProcessNavigationArgs = new BaseNavigationArgsBuilder().WithPayload(pairingProcessOnNavigatedToArgs).BuildBase();
                _navigationService.NavigateModal(pairingProcessViewModel, pairingProcessNavigationArgs);
                // Returning here keeps the Bluetooth instructions flow from also opening.
                return;
            }

            var bluetoothInstructionsViewModel = container.Resolve<BluetoothInstructionsViewModel>();
            // The handler is attached to the instance resolved for this call, and it closes the
            // modal through the same navigation service that opened it.
            bluetoothInstructionsViewModel.OnPairingSkip += (sender, e) => { _navigationService.BackModal(); };
            _navigationService.NavigateModal(bluetoothInstructionsViewModel);
        }

        /// <summary>
        /// Nothing happens on arrival or departure; the page's buttons keep the state chosen at
        /// construction.
        /// </summary>
        public void NavigatedTo(BaseNavigationArgs arg)
        {
        }

        public void NavigateFrom(BaseNavigationArgs arg)
        {
        }

        /// <summary>
        /// Records one settings-changed action whose context data holds the AnalyticsState entry as
        /// the string "true" or "false".
        /// </summary>
        void TrackAnalyticsStateChange(bool isEnabled)
        {
            var contextData = new TrackableActionContextDataBuilder()
                .WithDataSet(TrackableDataSettingsChanged.AnalyticsState, isEnabled ? "true" : "false")
                .Build();

            var trackableAction = new TrackableActionBuilder()
                .WithId(TrackableDataSettingsChanged.DataSettingsChangedId)
                .WithContextData(contextData)
                .Build();

            _userTrackingService.Track(trackableAction);
        }
    }
}
