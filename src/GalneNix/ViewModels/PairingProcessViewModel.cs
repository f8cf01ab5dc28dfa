/*
 * Runs the pairing wizard as a single view model. CurrentPairingProcessState holds the step on
 * screen, and a dictionary maps each step id to the action that builds the step after it, so
 * SwitchCurrentProcessStepToNextStep walks Start, ConfirmationSound, ProgramUsage,
 * HearingPrograms, Tinnitus, TinnitusSelection and Finish. The constructor fills that table, the
 * bottom action button selections and the button pads before it enters the Start step. The Start
 * button advances the wizard and sends a pairing request for the right ear side. The confirmation
 * sound pad then either saves the pairing ids and jumps to Finish, which tracks the pairing for
 * the current customer, or returns to Start.
 */
using Telravio.Core.Logging;
using Telravio.Core.MVVM;
using Telravio.Core.Navigation;
using Foundation.Core.BusinessLayer.DBManager;
using GalneNix.ApplicationLayer.BluetoothLE;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Xamarin.Forms;
using GalneNix.Models;
using GalneNix.Enums;
using Foundation.Core.BusinessLayer.Configuration;
using GalneNix.Resources;
using Foundation.Core.BusinessLayer.CommandProcessor;
using GalneNix.Extensions;
using GalneNix.Models.EventArgs;
using Foundation.Core.BusinessLayer.Manager;
using GalneNix.Services;
using Acoustic.Core.BusinessLayer.DeviceAccess;
using GalneNix.Builder;
using System.Threading.Tasks;
using GalneNix.Models.UserTacking;

namespace GalneNix.ViewModels
{
    /// <summary>
    /// View model for the pairing process pages.
    /// </summary>
    public class PairingProcessViewModel : BaseViewModel, INavigateable
    {
        #region Private Properties
        /// <summary>
        /// Backing field for the step on screen; write it only through CurrentPairingProcessState
        /// so that SetValue raises change notification for the bound pages.
        /// </summary>
        PairingProcessState _currentPairingProcessState;
        readonly INavigationService<PropertyChangedHandlerBase> _navigationService;
        readonly ILocalizationService _localizationService;
        readonly ISharedPairingChannel _sharedPairingChannel;
        readonly IAcousticDeviceAccess _acousticDeviceAccess;
        readonly ICustomerService _customerService;
        ICommand _leftButtonCommand;
        string _leftButtonTitle;
        /// <summary>
        /// Transition table filled once by ConfigurePairingProcessStepSwitches. Each value builds
        /// the next step and assigns CurrentPairingProcessState. A step id without an entry makes
        /// SwitchCurrentProcessStepToNextStep throw KeyNotFoundException.
        /// </summary>
        Dictionary<PairingProcessStateId, Action> _nextStepForCurrentPairingProcessStateId = new Dictionary<PairingProcessStateId, Action>();
        Action _onFinish;
        private readonly IUserTrackingAndFilteringService _userTrackingService;
        private int _selectedPairingChannel;
        /// <summary>
        /// Taken from App.Locator in the constructor and used to resolve the configuration manager
        /// and the status handler at the moment they are needed.
        /// </summary>
        private readonly ILocator _locator;
        #endregion
        #region Public Properties
        public PairingProcessState CurrentPairingProcessState
        {
            get { return _currentPairingProcessState; }
            private set { SetValue(ref _currentPairingProcessState, value); }
        }

        public int NumberOfPairingSteps { get; private set; }
        public int CurrentPairingStep { get; private set; }
        public ICommand LeftButtonCommand
        {
            get { return _leftButtonCommand; } 
            set { SetValue(ref _leftButtonCommand, value); }
        }

        /// <summary>
        /// Raised only by PairingSuccessful and only on iOS; on other platforms the pairing ids are
        /// saved at once without this event.
        /// </summary>
        public event EventHandler OnRequestPermission;

        /// <summary>
        /// Completes the iOS branch of PairingSuccessful. The ids are saved only when granted, but
        /// OnPairingComplete runs either way, so a denial still reaches the Finish step without
        /// stored ids.
        /// </summary>
        public void OnPermissionResult(bool granted)
        {
            if (granted)
            {
                SavePairingId();
            }
            OnPairingComplete();
        }

        public string LeftButtonTitle
        {
            get { return _leftButtonTitle; }
            set { SetValue(ref _leftButtonTitle, value); }
        }
        #endregion
        #region PairingProcessStateContent ViewModels
        public TwoButtonPadViewModel ConfirmationSoundPad { get; set; }
        public TwoButtonPadViewModel ProgramUsagePad { get; set; }
        public ButtonSelectionPadViewModel HearingButtonsSelectionViewModel { get; set; }
        public TwoButtonPadViewModel TinnitusPadViewModel { get; set; }
        public ButtonSelectionPadViewModel TinnitusSelectionViewModel { get; set; }
        #endregion
        #region BottomActionButtonViewModel
        /// <summary>
        /// Keyed by step id; ConfigureBottomActionButtonViewModel registers selections for Start,
        /// TinnitusSelection and Finish only.
        /// </summary>
        public virtual BottomActionButtonViewModel<PairingProcessStateId> BottomActionButtonViewModel { get; set; }
        #endregion
        /// <summary>
        /// Called by the Finish entry of the transition table, after the modal has been closed.
        /// </summary>
        public Action OnFinish
        {
            get { return _onFinish; }
            set { SetValue(ref _onFinish, value); }
        }

        /// <summary>
        /// Created once and shared by every instance; the Start and ConfirmationSound steps both
        /// use these.
        /// </summary>
        public static readonly ImageSource StartImageSource = ImageSource.FromFile("ic_connect_hcp.png");
        public static readonly ImageSource ConfirmationSoundImageSource = ImageSource.FromFile("ic_connect_hcp.png");

        public PairingProcessViewModel(INavigationService<PropertyChangedHandlerBase> navigationService,
            ILocalizationService localizationService, IUserTrackingAndFilteringService userTrackingService,
            ISharedPairingChannel sharedPairingChannel, IAcousticDeviceAccess acousticDeviceAccess,
            ICustomerService customerService)
        {
            _userTrackingService = userTrackingService;
            _navigationService = navigationService;
            _localizationService = localizationService;
            _sharedPairingChannel = sharedPairingChannel;
            _locator = App.Locator;
            _acousticDeviceAccess = acousticDeviceAccess;
            _customerService = customerService;

            // Order matters: SwitchToStartPairingProcessStep calls SetCurrentSelector on
            // BottomActionButtonViewModel, so the bottom button must be built first or the
            // constructor throws NullReferenceException. The pads must exist before the Start step
            // can lead to them.
            ConfigurePairingProcessStepSwitches();
            // Default left button closes the modal; NavigatedTo replaces it when the navigation
            // payload carries its own command.
            LeftButtonCommand = new Command(() =>
            {
                _navigationService.BackModal();
            });
            ConfigureBottomActionButtonViewModel();
            ConfigurePadsInPairingProcessStates();
            SwitchToStartPairingProcessStep();

            SetTheAppMode();
        }

        /// <summary>
        /// First button of the confirmation sound pad. On iOS, saving waits for the permission
        /// callback; elsewhere it saves and finishes straight away.
        /// </summary>
        private void PairingSuccessful()
        {
            if (AppData.ApplicationPlatform == EnumPlatform.iOS)
            {
                OnRequestPermission?.Invoke(this, EventArgs.Empty);
            }
            else
            {
                SavePairingId();
                OnPairingComplete();
            }
        }

        /// <summary>
        /// Jumps straight to Finish, skipping the program and tinnitus steps. The selector is set
        /// here because SwitchToFinishPairingStep only replaces the state.
        /// </summary>
        private void OnPairingComplete()
        {
            SwitchToFinishPairingStep();
            BottomActionButtonViewModel.SetCurrentSelector(PairingProcessStateId.Finish);
            TrackSuccessfulPairing();
        }

        /// <summary>
        /// async void, so the caller does not wait and sees no exception from GetCustomerAsync.
        /// Tracking happens after the Finish step is already shown, and nothing is tracked when
        /// there is no customer.
        /// </summary>
        private async void TrackSuccessfulPairing()
        {
            var customer = await _customerService.GetCustomerAsync();
            if (customer == null)
            {
                return;
            }
            // A customer without an id is tracked with an empty string; an id of 42 is sent as
            // "42".
            var customerIdString = customer.Id.HasValue ? customer.Id.Value.ToString() : string.Empty;
            var actionData = new TrackableActionContextDataBuilder().
                WithDataSet(TrackableDevicePairing.DevicePairedModeDataSetId, TrackableDevicePairing.DevicePairedModeManualId).
                WithDataSet(TrackablePrefittingEnded.CustomerIdDataSetId, customerIdString).
                Build();
            var trackableAction = new TrackableActionBuilder().WithId(TrackableDevicePairing.DevicePairedId).WithContextData(actionData).Build();
            _userTrackingService.Track(trackableAction);
        }

        /// <summary>
        /// Reads the left and right acoustic addresses from the configuration manager and stores
        /// each as the pairing id for its ear side on the shared channel.
        /// </summary>
        private void SavePairingId()
        {
            var foundationConfigurationManager = _locator.Resolve<IFoundationConfigurationManager>();
            _sharedPairingChannel.SavePairingId(foundationConfigurationManager.AcousticAddressLeft, EnumEarSide.Left);
            _sharedPairingChannel.SavePairingId(foundationConfigurationManager.AcousticAddressRight, EnumEarSide.Right);
        }

        #region Pairing process logic
        /// <summary>
        /// Pairing request goes to the right ear side only; Item2 of the result is the processing
        /// status and Item1 is passed on to SaveAcousticPairingAddress.
        /// </summary>
        void DoPairing()
        {
            var pairingActionResult = _acousticDeviceAccess.SendPairingRequest(EnumEarSide.Right);
            if (pairingActionResult.Item2 != CommandProcessingStatus.ProcessingOk)
            {
                //There was a failure processing the pairing request
                var commandProcessingStatusHandler = _locator.Resolve<CommandProcessingStatusHandler>();
                // DoPairing itself is handed to the status handler as the callback in the event
                // args, and nothing is saved on this path.
                var args = new CommandProcessStatusEventArgs(pairingActionResult.Item2, DoPairing);
                commandProcessingStatusHandler.OnCommandProcessed(this, args);
                return;
            }
            _acousticDeviceAccess.SaveAcousticPairingAddress(pairingActionResult.Item1, pairingActionResult.Item1);
        }
        #endregion

        private void ConfigurePadsInPairingProcessStates()
        {
            // First button records a successful pairing; second button restarts the wizard at the
            // Start step.
            ConfirmationSoundPad = new TwoButtonPadViewModelBuilder().
                WithFirstButtonCommand(PairingSuccessful).
                WithSecondButtonCommand(SwitchToStartPairingProcessStep).
                Build();
            // Any button on this pad, and on the tinnitus pad below, simply advances to the next
            // step; the choice itself is not stored.
            ProgramUsagePad = new TwoButtonPadViewModelBuilder().
                WithOnAnyButtonPressed(SwitchCurrentProcessStepToNextStep).
                Build();
            ConfigureHearingProgramsSelection();
            TinnitusPadViewModel = new TwoButtonPadViewModelBuilder().
                WithOnAnyButtonPressed(SwitchCurrentProcessStepToNextStep).
                Build();
            ConfigureTinnitusProgramsSelection();
        }

        void ConfigureHearingProgramsSelection()
        {
            // One command instance, built by ToCombinedCommand with
            // SwitchCurrentProcessStepToNextStep, is shared by all six hearing program buttons.
            var hearingProgramsSelectedCommand = new Action(() =>
            {
            }).ToCombinedCommand(SwitchCurrentProcessStepToNextStep);
            HearingButtonsSelectionViewModel = new ProgramSelectionPadViewModelBuilder().
                WithButtonSelectionPadItem(AppResources.PairingProcessProgramSelectionFirst, hearingProgramsSelectedCommand).
                WithButtonSelectionPadItem(AppResources.PairingProcessProgramSelectionSecond, hearingProgramsSelectedCommand).
                WithButtonSelectionPadItem(AppResources.PairingProcessProgramSelectionThird, hearingProgramsSelectedCommand).
                WithButtonSelectionPadItem(AppResources.PairingProcessProgramSelectionForth, hearingProgramsSelectedCommand).
                WithButtonSelectionPadItem(AppResources.PairingProcessProgramSelectionFifth, hearingProgramsSelectedCommand).
                WithButtonSelectionPadItem(AppResources.PairingProcessProgramSelectionSixth, hearingProgramsSelectedCommand).
                Build();
        }

        void ConfigureTinnitusProgramsSelection()
        {
            // These six buttons get no command; the wizard leaves this step through the
            // TinnitusSelection bottom action button.
            TinnitusSelectionViewModel = new ProgramSelectionPadViewModelBuilder().
                WithButtonSelectionPadItem(AppResources.PairingProcessProgramSelectionFirst).
                WithButtonSelectionPadItem(AppResources.PairingProcessProgramSelectionSecond).
                WithButtonSelectionPadItem(AppResources.PairingProcessProgramSelectionThird).
                WithButtonSelectionPadItem(AppResources.PairingProcessProgramSelectionForth).
                WithButtonSelectionPadItem(AppResources.PairingProcessProgramSelectionFifth).
                WithButtonSelectionPadItem(AppResources.PairingProcessProgramSelectionSixth).
                Build();
        }

        private void ConfigurePairingProcessStepSwitches()
        {
            // Linear chain of steps; each entry only builds the target state, and
            // SwitchCurrentProcessStepToNextStep updates the bottom button afterwards.
            _nextStepForCurrentPairingProcessStateId[PairingProcessStateId.Start] = SwitchToConfirmationSoundStep;
            _nextStepForCurrentPairingProcessStateId[PairingProcessStateId.ConfirmationSound] = SwitchToProgramUsageStep;
            _nextStepForCurrentPairingProcessStateId[PairingProcessStateId.ProgramUsage] = SwitchToHearingProgramsStep;
            _nextStepForCurrentPairingProcessStateId[PairingProcessStateId.HearingPrograms] = SwitchToTinnitusProgramStep;
            _nextStepForCurrentPairingProcessStateId[PairingProcessStateId.Tinnitus] = SwitchToTinnitusProgramSelectionStep;
            _nextStepForCurrentPairingProcessStateId[PairingProcessStateId.TinnitusSelection] = SwitchToFinishPairingStep;
            // Finish does not replace the state; it closes the modal and then calls OnFinish, so
            // the following SetCurrentSelector call is made with Finish again.
            _nextStepForCurrentPairingProcessStateId[PairingProcessStateId.Finish] = () =>
            {
                _navigationService.BackModal();
                OnFinish?.Invoke();
            };
        }

        #region BottomActionButton configuration
        void ConfigureBottomActionButtonViewModel()
        {
            // Built empty; the Add methods below register one selection per step that shows the
            // bottom button.
            BottomActionButtonViewModel = new BottomActionButtonViewModelBuilder<PairingProcessStateId>().Build();
            AddStartSelection();
            AddTinnitusSelectionSelection();
            AddFinishSelection();
        }

        void AddStartSelection()
        {
            var title = AppResources.PairingProcessStartBottomActionButtonTitle;
            var args = new BottomActionButtonArgsBuilder<PairingProcessStateId>().
                WithTitle(title).
                WithVisibility(true).
                WithAction(StartButtonWithPairingAction).
                Build();
            // Start is the only selection whose action also triggers the pairing request.
            BottomActionButtonViewModel.AddSelection(PairingProcessStateId.Start, args);
        }

        /// <summary>
        /// Runs as async void from the button: the step changes at once, DoPairing runs about 500
        /// ms later, and exceptions from DoPairing are not passed back to the button.
        /// </summary>
        async void StartButtonWithPairingAction()
        {
            //move to the next step first since it's the start step waiting for the pairing client
            SwitchCurrentProcessStepToNextStep();

            //then add small delay, since without it, bit is not moving fast enough from the start state
            await Task.Delay(500);

            DoPairing();
        }

        void AddTinnitusSelectionSelection()
        {
            var title = AppResources.PairingProcessTinnitusSelectionBottomActionButtonTitle;
            var args = new BottomActionButtonArgsBuilder<PairingProcessStateId>().
                WithTitle(title).
                WithVisibility(true).
                WithAction(SwitchCurrentProcessStepToNextStep).
                Build();
            // Only way forward from TinnitusSelection, since that pad's buttons have no command.
            BottomActionButtonViewModel.AddSelection(PairingProcessStateId.TinnitusSelection, args);
        }

        void AddFinishSelection()
        {
            var title = AppResources.PairingProcessFinishBottomActionButtonTitle;
            var args = new BottomActionButtonArgsBuilder<PairingProcessStateId>().
                WithTitle(title).
                WithVisibility(true).
                WithAction(SwitchCurrentProcessStepToNextStep).
                Build();
            // Pressing it on the Finish step runs the Finish table entry, which closes the modal
            // and calls OnFinish.
            BottomActionButtonViewModel.AddSelection(PairingProcessStateId.Finish, args);
        }
        #endregion
        #region PairingProcessStateIds

        /// <summary>
        /// Reached from TinnitusSelection through the table and directly from OnPairingComplete;
        /// the callers set the bottom selector.
        /// </summary>
        void SwitchToFinishPairingStep()
        {
            var title = AppResources.PairingProcessFinishTitle;
            var subtitle = AppResources.PairingProcessFinishSubtitle;
            var imageSource = ImageSource.FromFile("ic_onboarding_complete.png");
            CurrentPairingProcessState = new PairingProcessStateBuilder().
                WithId(PairingProcessStateId.Finish).
                WithHeaderTitle(title).
                WithHeaderSubtitle(subtitle).
                WithImageSource(imageSource).
                Build();
        }

        /// <summary>
        /// Moves CurrentPairingProcessState to the next step and updates the bottom action button accordingly.
        /// </summary>
        public void SwitchCurrentProcessStepToNextStep()
        {
            // The id is read before and after the invoke because the table action replaces
            // CurrentPairingProcessState. Example: on ConfirmationSound the table runs
            // SwitchToProgramUsageStep, and the selector is then set to ProgramUsage.
            var id = CurrentPairingProcessState.StateId;
            _nextStepForCurrentPairingProcessStateId[id].Invoke();
            var stateId = CurrentPairingProcessState.StateId;
            BottomActionButtonViewModel.SetCurrentSelector(stateId);
        }

        /// <summary>
        /// Passes a prebuilt header text object instead of separate title and subtitle.
        /// </summary>
        void SwitchToConfirmationSoundStep()
        {
            var title = AppResources.PairingProcessConfirmationSoundTitle;
            var subtitle = AppResources.PairingProcessConfirmationSoundSubtitle;
            var headerText = new PairingProcessHeaderTextBuilder().
                WithTitle(title).
                WithSubtitle(subtitle).
                Build();
            CurrentPairingProcessState = new PairingProcessStateBuilder().
                WithId(PairingProcessStateId.ConfirmationSound).
                WithImageSource(ConfirmationSoundImageSource).
                WithHeaderText(headerText).
                Build();
        }

        void SwitchToProgramUsageStep()
        {
            var title = AppResources.PairingProcessProgramUsageTitle;
            var subtitle = AppResources.PairingProcessProgramUsageSubtitle;
            var imageSource = ImageSource.FromFile("ic_pairing_programUsage.png");
            CurrentPairingProcessState = new PairingProcessStateBuilder().
                WithId(PairingProcessStateId.ProgramUsage).
                WithHeaderTitle(title).
                WithHeaderSubtitle(subtitle).
                WithImageSource(imageSource).
                Build();
        }

        /// <summary>
        /// Like ProgramUsage, but it also carries a help text and shares the same image file.
        /// </summary>
        private void SwitchToHearingProgramsStep()
        {
            var title = AppResources.PairingProcessHearingProgramsTitle;
            var subtitle = AppResources.PairingProcessHearingProgramsSubtitle;
            var helpText = AppResources.PairingProcessHearingProgramsHelpText;
            var imageSource = ImageSource.FromFile("ic_pairing_programUsage.png");
            CurrentPairingProcessState = new PairingProcessStateBuilder().
                WithId(PairingProcessStateId.HearingPrograms).
                WithHeaderTitle(title).
                WithHeaderSubtitle(subtitle).
                WithHeaderHelpText(helpText).
                WithImageSource(imageSource).
                Build();
        }

        void SwitchToTinnitusProgramStep()
        {
            var imageSource = GetTinitusImageSource();
            var title = AppResources.PairingProcessTinnitusTitle;
            var subtitle = AppResources.PairingProcessTinnitusSubtitle;
            CurrentPairingProcessState = new PairingProcessStateBuilder().
                WithId(PairingProcessStateId.Tinnitus).
                WithHeaderTitle(title).
                WithHeaderSubtitle(subtitle).
                WithImageSource(imageSource).
                Build();
        }

        /// <summary>
        /// Shared by the Tinnitus and TinnitusSelection steps; each call creates a new image
        /// source.
        /// </summary>
        static ImageSource GetTinitusImageSource()
        {
            return ImageSource.FromFile("ic_pairing_tinitus.png");
        }

        void SwitchToTinnitusProgramSelectionStep()
        {
            var imageSource = GetTinitusImageSource();
            var title = AppResources.PairingProcessTinnitusSelectionTitle;
            var subtitle = AppResources.PairingProcessTinnitusSlectionSubtitle;
            CurrentPairingProcessState = new PairingProcessStateBuilder().
                WithId(PairingProcessStateId.TinnitusSelection).
                WithHeaderTitle(title).
                WithHeaderSubtitle(subtitle).
                WithHeaderHelpText(AppResources.PairingProcessTinnitusSelectionHelpText).
                WithImageSource(imageSource).
                Build();
        }

        /// <summary>
        /// Entered from the constructor and again from the confirmation sound pad's second button.
        /// Because those calls bypass SwitchCurrentProcessStepToNextStep, it sets the bottom
        /// selector itself. The step has empty content and a bottom action title.
        /// </summary>
        void SwitchToStartPairingProcessStep()
        {
            var title = AppResources.PairingProcessStartTitle;
            var headerText = new PairingProcessHeaderTextBuilder().
                WithTitle(title).
                Build();
            var content = new PairingProcessStateContentBuilder<object>().
                Build();
            const PairingProcessStateId stateId = PairingProcessStateId.Start;
            var text = AppResources.PairingProcessStartBottomActionButtonText;
            CurrentPairingProcessState = new PairingProcessStateBuilder().
                WithId(stateId).
                WithImageSource(StartImageSource).
                WithHeaderText(headerText).
                WithContent(content).
                WithBottomActionTitle(text).
                Build();
            BottomActionButtonViewModel.SetCurrentSelector(stateId);
        }
        #endregion

        /// <summary>
        /// The default application mode is FittingApp. This does not work for remote controll. We will switch to Customer App Mode now.
        /// Otherwise the Get / Set states are not working.
        /// </summary>
        private void SetTheAppMode()
        {
            // Resolved on each call and changed globally on the shared configuration manager, not
            // only for this wizard.
            var configManager = _locator.Resolve<IFoundationConfigurationManager>();
            configManager.AppMode = EnumAppMode.CustomerApp;
        }

        #region INavigateable
        /// <summary>
        /// The payload must be a PairingProcessOnNavigatedToArgs; any other type, or null, is
        /// logged, and the constructor's left button title and command stay in place.
        /// </summary>
        public void NavigatedTo(BaseNavigationArgs arg)
        {
            var args = arg.Payload;
            if (!(args is PairingProcessOnNavigatedToArgs))
            {
                Log.Error("Got wrong parameter type");
                return;
            }
            var parameter = (PairingProcessOnNavigatedToArgs)args;
            LeftButtonTitle = parameter.LeftButtonTitle;
            LeftButtonCommand = parameter.LeftButtonCommand;
        }

        /// <summary>
        /// Leaving the page changes nothing, so the current step and the left button remain for the
        /// next visit.
        /// </summary>
        public void NavigateFrom(BaseNavigationArgs arg)
        {
        }
        #endregion
    }
}
