/*
 * Runs the onboarding flow as a state machine over OnboardingStep: each assignment to State
 * appends that step's page to ChildrenPages and calls ChangeCurrentStepTo so the host view can
 * show it. At the connect step, the two web-code entries are joined and used to log in. After
 * login, journey data is fetched, the current hearing device is chosen from the journey, and a
 * modal consent page is shown unless consent was already stored. After consent, prefitting mode
 * ends the flow at the completion page; otherwise a pairing page or a Bluetooth instructions page
 * is shown, and the pages before it are trimmed. The host must set ChildrenPages, both entries,
 * the step pages and ChangeCurrentStepTo before calling Init or setting State.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Telravio.Core.Builder;
using Telravio.Core.Logging;
using Telravio.Core.MVVM;
using Telravio.Core.MVVM.Services;
using Telravio.Core.Navigation;
using Foundation.Core.BusinessLayer.DBManager;
using GalneNix.Builder;
using GalneNix.Enums;
using GalneNix.Models;
using GalneNix.Models.UserTacking;
using GalneNix.Resources;
using GalneNix.Services;
using GalneNix.Views;
using GalneNix.Views.Onboarding;
using GalneNix.Widgets;
using Xamarin.Forms;

namespace GalneNix.ViewModels
{
    public class OnBoardingPageViewModel : BaseViewModel
    {
        /// <summary>
        /// Written directly rather than through State, so no page is added at construction; Init
        /// adds the welcome page itself.
        /// </summary>
        private OnboardingStep _state = OnboardingStep.Welcome;
        /// <summary>
        /// Set by the host before Init, which subscribes to its TextChanged; OnConnect reads its
        /// Text as the first half of the web code.
        /// </summary>
        public WebCodeEntry LeftCodeEntry { get; set; }
        public WebCodeEntry RightCodeEntry { get; set; }
        public Image WelcomeImage { get; set; }

        #region Commands

        public ICommand WelcomeStartCommand { get; protected set; }
        public ICommand ConnectNextCommand { get; protected set; }
        public ICommand TrainNextCommand { get; protected set; }
        public ICommand TrainSkipCommand { get; protected set; }
        public ICommand NewspaperNextCommand { get; protected set; }
        public ICommand CompleteNextCommand { get; protected set; }

        #endregion

        #region Properties

        /// <summary>
        /// Pages the host displays in order; OnStateChanged appends to it, and the pairing and
        /// Bluetooth paths cut it down to its last page plus the new one.
        /// </summary>
        public IList<ContentPage> ChildrenPages { get; set; }
        public ContentPage CurrentPage { get; set; }
        private bool _isConnectButtonEnabled = true;
        /// <summary>
        /// Becomes true once the left entry holds at least three characters; the connect button is
        /// enabled only while both flags are true.
        /// </summary>
        private bool _isLeftCodeEntryFilled;
        private bool _isRightCodeEntryFilled;

        /// <summary>
        /// Called by OnStateChanged after every step change, and directly before the pairing and
        /// Bluetooth steps, so it must be set before State is first assigned.
        /// </summary>
        public Action<OnboardingStep> ChangeCurrentStepTo { get; set; }
        public int CurrentPageIndex { get; set; }
        public WelcomeOnBoarding WelcomeOnboarding { get; set; }
        public ConnectOnBoarding ConnectOnBoarding { get; set; }
        public TrainOnBoarding TrainOnBoarding { get; set; }
        public NewspaperOnBoarding NewspaperOnBoarding { get; set; }
        public CompleteOnBoarding CompleteOnBoarding { get; set; }
        public BluetoothInstructionsPage BluetoothInstructionsPage { get; set; }

        /// <summary>
        /// The setter runs OnStateChanged on every assignment, even when the value is unchanged, so
        /// setting the same step again appends its page again.
        /// </summary>
        public OnboardingStep State
        {
            get { return _state; }
            set
            {
                _state = value;
                OnStateChanged();
            }
        }

        /// <summary>
        /// Set to false while a login is running and set back to true only when the login throws.
        /// </summary>
        public bool IsConnectButtonEnabled
        {
            get { return _isConnectButtonEnabled; }
            set { SetValue(ref _isConnectButtonEnabled, value); }
        }

        #endregion

        #region Services

        private readonly IAlertMessageService _alertMessageService;
        private readonly ILocalValueStoreService _localValueStore;
        private readonly INavigationService<PropertyChangedHandlerBase> _navigationService;
        private readonly IHearingDeviceService _hearingDeviceService;
        private readonly ICommandFactoryService _commandFactoryService;
        private readonly IAuthBackendService _authBackendService;
        private readonly IUserTrackingAndFilteringService _userTrackingService;

        private IFoundationConfigurationManager _configManager;
        private readonly IJourneyService _journeyService;
        private readonly ILocator _locator;
        private readonly ICustomerService _customerService;
        private readonly IJourneyDataService _journeyDataService;
        private readonly ISettingsService _settingsService;
        /// <summary>
        /// Bluetooth state for the pairing choice is read from this service, while the device and
        /// remote-fitting flag after login come from _hearingDeviceService.
        /// </summary>
        private readonly IHearingDeviceService _deviceSelectionService;

        #endregion

        #region Con-/Destructors

        public OnBoardingPageViewModel(
            IAuthBackendService authBackendService,
            IAlertMessageService alertMessageService,
            ILocalValueStoreService localValueStoreService,
            INavigationService<PropertyChangedHandlerBase> navigationService,
            IHearingDeviceService hearingDeviceService,
            ICommandFactoryService commandFactoryService,
            IUserTrackingAndFilteringService userTrackingService,
            ICustomerService customerService,
            IJourneyDataService journeyDataService,
            ISettingsService settingsService,
            IHearingDeviceService deviceSelectionService,
            IFoundationConfigurationManager configManager,
            IJourneyService journeyService)
        {
            _journeyDataService = journeyDataService;
            _customerService = customerService;
            _userTrackingService = userTrackingService;
            _authBackendService = authBackendService;
            _commandFactoryService = commandFactoryService;
            _navigationService = navigationService;
            _hearingDeviceService = hearingDeviceService;
            // Taken from App.Locator rather than from a parameter; used to create the Bluetooth
            // instructions view model.
            _locator = App.Locator;
            _settingsService = settingsService;
            _deviceSelectionService = deviceSelectionService;
            _configManager = configManager;
            _journeyService = journeyService;
            _alertMessageService = alertMessageService;
            _localValueStore = localValueStoreService;
            _configManager = configManager;

            // Moving to Connect appends the connect page through OnStateChanged.
            WelcomeStartCommand = new Command(empty =>
            {
                State = OnboardingStep.Connect;
            });

            InitConnectNextCommand();

            // Moving to Lesson appends the newspaper page and subscribes to quiz results; see
            // OnStateChanged.
            TrainNextCommand = new Command(empty =>
            {
                State = OnboardingStep.Lesson;
            });

            TrainSkipCommand = new Command(empty =>
            {
                State = OnboardingStep.Complete;
            });

            NewspaperNextCommand = new Command(empty =>
            {
                State = OnboardingStep.Complete;
            });

            // Hands control back to the app's first page, which ends this flow.
            CompleteNextCommand = new Command(async empty =>
            {
                await App.Instance.ShowFirstPage(false, false);
            });

            // A submitted quiz result moves the flow to Complete. The guard stops the completion
            // page from being appended a second time if the message arrives while the flow is
            // already at Complete.
            MessagingCenter.Subscribe<ISubmitQuizResultService, AssignmentResultSubmittedMessage>(
                this, typeof(AssignmentResultSubmittedMessage).Name, (sender, args) =>
                {
                    if (State != OnboardingStep.Complete)
                        State = OnboardingStep.Complete;
                });
        }

        #endregion

        private void InitConnectNextCommand()
        {
            // The factory wraps OnConnect; the button's enabled state is driven separately by
            // IsConnectButtonEnabled and EnableConnectButtonForEntry.
            ICommand executeTestCommand = _commandFactoryService.Create(OnConnect);
            ConnectNextCommand = executeTestCommand;
        }

        /// <summary>
        /// Returns without doing anything if either entry is null. Otherwise it disables the
        /// button, logs in with the joined code, and on failure logs the error, shows an alert and
        /// re-enables the button. On success it runs the post-login steps and then sends the
        /// tracking event.
        /// </summary>
        private async void OnConnect()
        {
            // Only null is rejected here; the three-character rule applies to the button's enabled
            // state, not to this command.
            if (RightCodeEntry.Text == null ||
                LeftCodeEntry.Text == null)
            {
                return;
            }
            IsConnectButtonEnabled = false;
            // Left then right, with no separator: for example "ABC" and "123" give "ABC123".
            string concatinatedCodes = LeftCodeEntry.Text + RightCodeEntry.Text;
            try
            {
                await DoLogin(concatinatedCodes);
            }
            catch (Exception e)
            {
                Log.Exception(e);
                _alertMessageService.ShowInfoAlert(AppResources.TextWebCodeLoginError);
                IsConnectButtonEnabled = true;
                return;
            }
            // Reached only when login did not throw; HandleSuccessfulLogin catches its own errors.
            await HandleSuccessfulLogin();
            
            // Not awaited, because TrackConnectedToHcp is async void, so failures in the customer
            // lookup are not seen by this method.
            TrackConnectedToHcp(concatinatedCodes);
        }

        /// <summary>
        /// Fetches the journey online and waits for it before reading the offline journey, so the
        /// device is chosen after the fetch has finished. The consent step runs in every case,
        /// including after an error alert.
        /// </summary>
        private async Task HandleSuccessfulLogin()
        {
            try
            {
                await _journeyDataService.GetJourneyDataOnlineAsync();

                Journey journey = _journeyDataService.GetOfflineJourney();
                _hearingDeviceService.SetCurrentHearingDevice(journey);

                // With remote fitting off, the flow jumps straight to the step after connect
                // (Complete); with it on, State stays at Connect until consent and pairing move it
                // on.
                if (!_hearingDeviceService.RemoteFittingEnabled)
                {
                    State = GetNextStepAfterConnect();
                }
            }
            catch (Exception e)
            {
                Log.Exception(e);
                _alertMessageService.ShowInfoAlert(AppResources.TextWebCodeLoginError);
            }
            finally
            {
                // Runs whether or not the data fetch or device selection threw.
                ShowConsentPage();
            }
        }

        private async Task DoLogin(string concatinatedCodes)
        {
            await _authBackendService.LoginWithWebCodeAndStoreCredentials(concatinatedCodes);
        }

        #region Tracking

        /// <summary>
        /// Builds the connected-to-HCP action from the customer context and hands it to the
        /// tracking service.
        /// </summary>
        private async void TrackConnectedToHcp(string webCode)
        {
            var trackableActionContextData = await CreateContextDataForTrackableConnectedToHcp(webCode);
            var trackableActionConnected = new TrackableActionBuilder()
                .WithId(TrackableConntectedHcp.HCPConnectedId)
                .WithContextData(trackableActionContextData)
                .Build();
            _userTrackingService.Track(trackableActionConnected);
        }

        /// <summary>
        /// If no customer is found, only the connection code is recorded. Otherwise it also records
        /// the customer id, HCP id and HCP shop name, using empty strings for missing ids.
        /// </summary>
        private async Task<TrackableActionContextData> CreateContextDataForTrackableConnectedToHcp(string webCode)
        {
            Customer customer = await _customerService.GetCustomerAsync();
            if (customer == null)
            {
                Log.Error("Could not create context data for tracking, customer is null -> propably journey as well");
                return new TrackableActionContextDataBuilder()
                .WithDataSet(TrackableConntectedHcp.ConnectionCodeDataSetId, webCode)
                .Build();
            }

            HCP hcp = _customerService.GetHcpInCustomer(customer);
            // An absent HCP, or an HCP whose Id has no value, gives an empty string.
            string hcpId = hcp != null && hcp.Id.HasValue ? hcp.Id.ToString() : string.Empty;
            string hcpShopName = _customerService.GetHcpShopName(hcp);
            string customerId = customer.Id != null && customer.Id.HasValue ? customer.Id.Value.ToString() : string.Empty;

            return new TrackableActionContextDataBuilder()
                .WithDataSet(TrackableConntectedHcp.ConnectionCodeDataSetId, webCode)
                .WithDataSet(TrackableConntectedHcp.CustomerIdDataSetId, customerId)
                .WithDataSet(TrackableConntectedHcp.HcpId, hcpId)
                .WithDataSet(TrackableConntectedHcp.HcpShopName, hcpShopName)
                .Build();
        }

        #endregion

        /// <summary>
        /// Replaces everything except the current last page with the Bluetooth instructions page,
        /// then moves to BLEInstructions. Skipping pops the top modal and finishing removes the
        /// instructions page; both then move on to the step after connect.
        /// </summary>
        private void PrepareForBLEPairing()
        {
            var viewModel = _locator.CreateInstance<BluetoothInstructionsViewModel>();
            viewModel.OnPairingSkip += (sender, e) =>
            {
                _navigationService.BackModal();
                State = GetNextStepAfterConnect();
            };

            var bluetoothInstructionsPage = new BluetoothInstructionsPage
            {
                BindingContext = viewModel
            };

            viewModel.OnFinish += (sender, e) =>
            {
                // Removed before State changes, so the next step's page is appended after the page
                // that was kept.
                ChildrenPages.Remove(bluetoothInstructionsPage);
                State = GetNextStepAfterConnect();
            };

            // Removes every page except the last one, working from the end so indexes stay valid.
            for (int i = ChildrenPages.Count - 2; i >= 0; i--)
            {
                ChildrenPages.RemoveAt(i);
            }

            // OnStateChanged adds no page for BLEInstructions, so the page must be added here.
            ChildrenPages.Add(bluetoothInstructionsPage);
            // The host is switched here and then again through OnStateChanged, both times to
            // BLEInstructions.
            ChangeCurrentStepTo(OnboardingStep.BLEInstructions);
            State = OnboardingStep.BLEInstructions;
        }

        /// <summary>
        /// Does nothing if the flow is already at Complete, for example after login without remote
        /// fitting set Complete. Otherwise it builds a pairing view model whose left button skips
        /// to the step after connect.
        /// </summary>
        private void PrepareForPairingProcess()
        {
            if (State == OnboardingStep.Complete)
            {
                return;
            }

            var viewModel = BaseViewModel.CreateViewModel<PairingProcessViewModel>();
            viewModel.LeftButtonTitle = AppResources.TextOnBoardingSkip;

            Action executeCancel = () =>
            {
                State = GetNextStepAfterConnect();
            };
            ICommand cancelCommand = _commandFactoryService.Create(executeCancel);
            viewModel.LeftButtonCommand = cancelCommand;

            HandlePairingStepAsNextStep(viewModel);
        }

        private void HandlePairingStepAsNextStep(PairingProcessViewModel pairingProcessViewModel)
        {
            var pairingProcessPage = new PairingProcessPage
            {
                BindingContext = pairingProcessViewModel
            };

            // Assigned with =, so any earlier finish handler on this view model is replaced.
            // Finishing removes the pairing page before moving on.
            pairingProcessViewModel.OnFinish = () =>
            {
                ChildrenPages.Remove(pairingProcessPage);
                State = GetNextStepAfterConnect();
            };

            // The same trimming as in PrepareForBLEPairing: only the page at the end survives
            // ahead of the pairing page.
            for (int i = ChildrenPages.Count - 2; i >= 0; i--)
            {
                ChildrenPages.RemoveAt(i);
            }

            ChildrenPages.Add(pairingProcessPage);
            ChangeCurrentStepTo(OnboardingStep.Pairing);
            State = OnboardingStep.Pairing;
        }

        /// <summary>
        /// Every path after connect (skip, finish, no remote fitting, prefitting mode) goes through
        /// this method, which returns Complete.
        /// </summary>
        private OnboardingStep GetNextStepAfterConnect()
        {
            return OnboardingStep.Complete;
        }

        /// <summary>
        /// Shows the welcome page first and starts with the connect button disabled and both entry
        /// flags cleared. It then wires both entries so that the button is enabled only when each
        /// holds at least three characters.
        /// </summary>
        public override void Init()
        {
            base.Init();

            ChildrenPages.Add(WelcomeOnboarding);
            ConnectOnBoarding.ConnectButton.IsEnabled = false;

            _isLeftCodeEntryFilled = false;
            _isRightCodeEntryFilled = false;

            LeftCodeEntry.TextChanged += (sender, e) =>
            {
                if (e.NewTextValue != null)
                {
                    // For example "AB" leaves the flag false and "ABC" sets it true and moves
                    // focus to the right entry. Focus moves again on each later change while the
                    // text stays three or more characters long.
                    _isLeftCodeEntryFilled = e.NewTextValue.Length >= 3 ? true : false;
                    if (_isLeftCodeEntryFilled)
                    {
                        RightCodeEntry.Focus();
                    }
                }

                EnableConnectButtonForEntry(LeftCodeEntry);
            };
            RightCodeEntry.TextChanged += (sender, e) =>
            {
                // A null new value leaves the flag as it was.
                if (e.NewTextValue != null)
                {
                    _isRightCodeEntryFilled = e.NewTextValue.Length >= 3 ? true : false;
                }

                EnableConnectButtonForEntry(RightCodeEntry);
            };

            ConnectOnBoarding.ConnectHCPWidget.DescriptionLabel.Text = AppResources.TextConnectHCPDescription;
        }

        private void EnableConnectButtonForEntry(WebCodeEntry webCodeEntry)
        {
            // Both halves must be filled; the enabled state also goes out through MessagingCenter
            // with the entry as sender, so a keyboard-side connect button can follow it.
            var enabled = _isLeftCodeEntryFilled && _isRightCodeEntryFilled;
            ConnectOnBoarding.ConnectButton.IsEnabled = enabled;
            MessagingCenter.Send(webCodeEntry, "EnableKeyboardConnectButton", enabled);
        }

        private void OnStateChanged()
        {
            // BLEInstructions, and any step not listed such as Pairing, adds no page here, because
            // those pages are added by the methods that switch to them.
            switch (_state)
            {
                case OnboardingStep.Connect:
                   ChildrenPages.Add(ConnectOnBoarding);
                    break;
                case OnboardingStep.Training:
                    ChildrenPages.Add(TrainOnBoarding);
                    break;
                case OnboardingStep.Lesson:
                    ChildrenPages.Add(NewspaperOnBoarding);
                    // Subscribes with the same message name as the constructor. After the first
                    // result, the handler moves to Complete and unsubscribes this instance under
                    // that name, so later results do nothing.
                    MessagingCenter.Subscribe<ISubmitQuizResultService, AssignmentResultSubmittedMessage>(
                        this, typeof(AssignmentResultSubmittedMessage).Name, (sender, args) =>
                    {
                        if (this.State != OnboardingStep.Complete)
                            this.State = OnboardingStep.Complete;
                        MessagingCenter.Unsubscribe<ISubmitQuizResultService, AssignmentResultSubmittedMessage>(this, typeof(AssignmentResultSubmittedMessage).Name);
                    });
                    break;
                case OnboardingStep.Complete:
                    ChildrenPages.Add(CompleteOnBoarding);
                    break;
                case OnboardingStep.BLEInstructions:
                    break;
            }

            ChangeCurrentStepTo(_state);
        }

        /// <summary>
        /// Returns early if a consent page is already on the modal stack inside a navigation page,
        /// so it is never shown twice. If either stored acceptance flag is true, it skips consent
        /// and continues to pairing. Otherwise it opens the consent page modally, and both its
        /// accept event and its toolbar action call OnConsentStatementAccept.
        /// </summary>
        private void ShowConsentPage()
        {
            var page = Navigation.ModalStack.FirstOrDefault(p => p is NavigationPage && ((NavigationPage)p).CurrentPage is ConsentPage);
            if (page != null)
            {
                return;
            }

            // Only a stored value of true counts as already shown.
            var consentStatementShown = _localValueStore.ReadBoolValue(Constants.LocalValueKey.TermsAndConditionsAcceptance) == true;
            var firmwareUpdateStatementShown = _localValueStore.ReadBoolValue(Constants.LocalValueKey.FirmwareUpdate322Acceptance) == true;

            if (consentStatementShown || firmwareUpdateStatementShown)
            {
                ContinuteToPairingStep();
                return;
            }

            var viewModel = CreateViewModel<ConsentViewModel>();
            viewModel.OnAccept += (sender, e) => OnConsentStatementAccept();

            var toolbarArgs = new ToolbarArgsBuilder()
                .WithTitle(AppResources.TitleAccept)
                .WithAction(OnConsentStatementAccept)
                .Build();
            var navigationArgs = new BaseNavigationArgsBuilder()
                .WithNavigationMode(NavigationMode.InterruptAsModalInNewRoot)
                .WithNavigationFeature(NavigationFeature.DeepNavigation)
                .WithToolbar(toolbarArgs)
                .BuildBase();
            _navigationService.NavigateModal(viewModel, navigationArgs);
        }

        /// <summary>
        /// Starts the pairing step, pops the consent modal, then stores both acceptance flags so
        /// that ShowConsentPage skips consent next time.
        /// </summary>
        private void OnConsentStatementAccept()
        {
            ContinuteToPairingStep();
            _navigationService.BackModal();
            _localValueStore.StoreBoolValue(Constants.LocalValueKey.TermsAndConditionsAcceptance, true);
            _localValueStore.StoreBoolValue(Constants.LocalValueKey.FirmwareUpdate322Acceptance, true);
        }

        /// <summary>
        /// Prefitting mode ends the flow at the step after connect; otherwise, with Bluetooth off
        /// the pairing process page is shown, and with Bluetooth on the Bluetooth instructions page
        /// is shown.
        /// </summary>
        private async void ContinuteToPairingStep()
        {
            if (await _journeyService.IsPrefittingModeActiveAsync())
            {
                State = GetNextStepAfterConnect();
                return;
            }

            if (!_deviceSelectionService.BluetoothEnabled)
            {
                PrepareForPairingProcess();
                return;
            }

            PrepareForBLEPairing();
        }

        /// <summary>
        /// Switches the host and State to BLEInstructions without adding any page.
        /// </summary>
        private void ShowBleInstructionsPage()
        {
            ChangeCurrentStepTo(OnboardingStep.BLEInstructions);
            State = OnboardingStep.BLEInstructions;
        }
    }
}
