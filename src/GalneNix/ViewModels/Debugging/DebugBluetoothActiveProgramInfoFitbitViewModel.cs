/*
 * Builds a debug screen of buttons and labels for a Bluetooth hearing-instrument setup: pairing,
 * starting and stopping Aad, sending sample logging packages, and reading Fb4H data from the
 * master instrument. The constructor stores its services, subscribes to active-program-info and
 * Aad activity events, and then creates every button and label view model. Button commands come
 * from the command factory and call into the pairing manager, navigation service, Aad manager,
 * data-fetching service or data-logging service. Incoming events and fetch results are written
 * back as text on the label view models.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Autofac;
using Telravio.Core.Logging;
using Telravio.Core.MVVM;
using Telravio.Core.MVVM.Services;
using Telravio.Core.Navigation;
using BluetoothLE.Core.BusinessLayer.Communication;
using BluetoothLE.Core.BusinessLayer.DataFetchingService;
using BluetoothLE.Core.BusinessLayer.DataStructures;
using BluetoothLE.Core.BusinessLayer.DataStructures.ActiveProgramInfo;
using BluetoothLE.Core.BusinessLayer.Manager;
using BluetoothLE.Core.BusinessLayer.PairingManager;
using Foundation.Core.BusinessLayer.Commands;
using Foundation.Core.BusinessLayer.Configuration;
using Foundation.Core.BusinessLayer.DBManager;
using GalneNix.ApplicationLayer.BluetoothLE;
using GalneNix.Builder;
using GalneNix.Models.DataLogging;
using GalneNix.Services;

namespace GalneNix.ViewModels.Debugging
{
    public class DebugBluetoothActiveProgramInfoFitbitViewModel : BaseViewModel
    {
        /// <summary>
        /// Backing fields for the bindable button and label view models; they are assigned once,
        /// during construction.
        /// </summary>
        private ButtonViewModel _pairBothButton;
        private readonly ICommandFactoryService _commandFactoryService;
        private readonly IAadManager _aadManager;
        private readonly IBlePairingManager _blePairingManager;
        private readonly IBleNotificationCallbackHandler _bleNotificationCallbackHandler;
        private readonly INavigationService<PropertyChangedHandlerBase> _navigationService;
        /// <summary>
        /// Supplies the master instrument that the Fitbit fetch reads from.
        /// </summary>
        private readonly PairedHis _pairedHis;
        private ButtonViewModel _fetchActiveProgramInfo;
        private ButtonViewModel _fetchFitbitDataButtonViewModel;
        private LabelViewModel _activeProgramInfoTitleLabel;
        private LabelViewModel _activeProgramInfoContent;
        private readonly IDataFetchingService _dataFetchingService;
        private LabelViewModel _fitBitDataLabelViewModel;
        private LabelViewModel _fitBitDataContentViewModel;
        private ButtonViewModel _enableAadButtonViewModel;
        private ButtonViewModel _disableAadButtonViewModel;
        private LabelViewModel _aadCurrentActivityLabelViewModel;
        private readonly IDataLoggingService _dataLoggingService;

        /// <summary>
        /// Each view model property below writes through SetValue from BaseViewModel rather than
        /// assigning the field directly.
        /// </summary>
        public ButtonViewModel PairBothButton
        {
            get { return _pairBothButton; }
            set { SetValue(ref _pairBothButton, value); }
        }

        public ButtonViewModel FetchActiveProgramInfoViewModel
        {
            get { return _fetchActiveProgramInfo; }
            set { SetValue(ref _fetchActiveProgramInfo, value); }
        }

        public ButtonViewModel FetchFitBitDataButtonViewModel
        {
            get { return _fetchFitbitDataButtonViewModel; }
            set { SetValue(ref _fetchFitbitDataButtonViewModel, value); }
        }

        public LabelViewModel ActiveProgramInfoTitleLabel
        {
            get { return _activeProgramInfoTitleLabel; }
            set { SetValue(ref _activeProgramInfoTitleLabel, value); }
        }

        public LabelViewModel ActiveProgramInfoContent
        {
            get { return _activeProgramInfoContent; }
            set { SetValue(ref _activeProgramInfoContent, value); }
        }

        public LabelViewModel FitBitDataLabelViewModel
        {
            get { return _fitBitDataLabelViewModel; }
            set { SetValue(ref _fitBitDataLabelViewModel, value); }
        }

        public LabelViewModel FitBitDataContentViewModel
        {
            get { return _fitBitDataContentViewModel; }
            set { SetValue(ref _fitBitDataContentViewModel, value); }
        }

        public ButtonViewModel EnableAadButtonViewModel
        {
            get { return _enableAadButtonViewModel; }
            set { SetValue(ref _enableAadButtonViewModel, value); }
        }

        public ButtonViewModel DisableAadButtonViewModel
        {
            get { return _disableAadButtonViewModel; }
            set { SetValue(ref _disableAadButtonViewModel, value); }
        }

        public LabelViewModel AadCurrentActivityLabelViewModel
        {
            get { return _aadCurrentActivityLabelViewModel; }
            set { SetValue(ref _aadCurrentActivityLabelViewModel, value); }
        }

        public DebugBluetoothActiveProgramInfoFitbitViewModel(ICommandFactoryService commandFactoryService,
            IDataFetchingService dataFetchingService,
            IAadManager aadManager,
            IDataLoggingService dataLoggingService,
            IBlePairingManager blePairingManager,
            IBleNotificationCallbackHandler bleNotificationCallbackHandler,
            PairedHis pairedHis,
            INavigationService<PropertyChangedHandlerBase> navigationService)
        {
            _dataLoggingService = dataLoggingService;
            _aadManager = aadManager;
            _dataFetchingService = dataFetchingService;
            _commandFactoryService = commandFactoryService;
            _blePairingManager = blePairingManager;
            _bleNotificationCallbackHandler = bleNotificationCallbackHandler;
            _pairedHis = pairedHis;
            _navigationService = navigationService;
            // Removing the handler before adding it leaves this instance with exactly one
            // subscription to each event.
            _bleNotificationCallbackHandler.ActiveProgramInfoUpdate -= OnActiveProgramInfoReceived;
            _bleNotificationCallbackHandler.ActiveProgramInfoUpdate += OnActiveProgramInfoReceived;
            _aadManager.ActivityTypeChanged -= OnAadActivityChanged;
            _aadManager.ActivityTypeChanged += OnAadActivityChanged;
            // InitUiViewModels contains no await, so it runs to completion here and all view model
            // properties are set before the constructor returns.
            InitUiViewModels();
        }

        private void OnAadActivityChanged(object sender, EnumActivityType activity)
        {
            // Shows the enum member name, so an activity value appears as its identifier text.
            AadCurrentActivityLabelViewModel.Text = activity.ToString();
        }

        private async void InitUiViewModels()
        {
            // Passing null to Pair is the direct pairing path, used only on iOS.
            Action ppPairBoth = async () =>
            {
                await _blePairingManager.Pair(null);
            };
            // On the other platforms, pairing is handed to a modal BluetoothInstructionsViewModel
            // instead of being started here.
            Action ppPairBothViaAppSettings = () =>
            {
                var settingsViewModel =
                    BaseViewModel.CreateViewModel<BluetoothInstructionsViewModel>();
                _navigationService.NavigateModal(settingsViewModel);
            };
            if (AppData.ApplicationPlatform == EnumPlatform.iOS)
            {
                InitPairButton(ppPairBoth);
            }
            else
            {
                InitPairButton(ppPairBothViaAppSettings);
            }

            InitFetchProgramInfo();
            InitFitbitButton();
            InitAad();
            InitLabels();
        }

        /// <summary>
        /// Start and Stop each only forward to the Aad manager; the activity label starts as "Unset
        /// Activity" and is replaced by OnAadActivityChanged when the manager raises
        /// ActivityTypeChanged.
        /// </summary>
        private void InitAad()
        {
            Action startAadAction = () =>
            {
                _aadManager.StartAad();
            };
            var startAadCommand = _commandFactoryService.Create(startAadAction);

            EnableAadButtonViewModel = new ButtonViewModelBuilder()
                .WithText("Start Aad")
                .WithCommand(startAadCommand)
                .Build();

            Action stopAadAction = () =>
            {
                _aadManager.StopAad();
            };
            var stopAadCommand = _commandFactoryService.Create(stopAadAction);

            DisableAadButtonViewModel = new ButtonViewModelBuilder()
                .WithText("Stop Aad")
                .WithCommand(stopAadCommand)
                .Build();

            AadCurrentActivityLabelViewModel = new LabelViewModelBuilder()
                .WithText("Unset Activity")
                .Build();
        }

        /// <summary>
        /// The same "Pair both" button is used on every platform; only the action passed in
        /// differs.
        /// </summary>
        private void InitPairButton(Action onPair)
        {
            var pairBothCommand = _commandFactoryService.Create(onPair);

            PairBothButton = new ButtonViewModelBuilder().WithCommand(pairBothCommand).WithText("Pair both")
                .Build();
        }

        /// <summary>
        /// Despite the button text, this button does not read from a device; it posts locally built
        /// packages through SendActiveProgramInfoAndFitBitData.
        /// </summary>
        private void InitFetchProgramInfo()
        {
            Action initFetchAction = () =>
            {
                SendActiveProgramInfoAndFitBitData();
            };
            var fetchProgramInfoCommand = _commandFactoryService.Create(initFetchAction);
            FetchActiveProgramInfoViewModel = new ButtonViewModelBuilder()
                .WithCommand(fetchProgramInfoCommand)
                .WithText("Fetch ProgInfo")
                .Build();
        }

        private void InitLabels()
        {
            ActiveProgramInfoTitleLabel = new LabelViewModelBuilder()
                .WithText("Active Program Info")
                .Build();

            ActiveProgramInfoContent = new LabelViewModelBuilder()
                .WithText("No data yet received")
                .Build();

            FitBitDataLabelViewModel = new LabelViewModelBuilder()
                .WithText("Left HI Fitbit Data")
                .Build();

            FitBitDataContentViewModel = new LabelViewModelBuilder()
                .WithText("No Fitbit data yet received")
                .Build();
        }

        private void InitFitbitButton()
        {
            // Reads the master instrument's Fb4H packages, logs the operation time counter of the
            // last package, works out the ear side from the instrument id, and stores the packages
            // through ReadFitBit before showing their text. Any exception, including the one Last
            // throws on an empty list, is caught and only its message is logged, so the label
            // keeps its previous text.
            Action initFitbitAction = async () =>
            {
                try
                {
                    var masterHi = _pairedHis.GetMasterHi();
                    List<Fb4HPackage> packages = await _dataFetchingService.ReadFb4HData(masterHi);
                    if (packages != null)
                    {
                        int operationTimer = packages.Last().OperationTimeCounter;
                        Log.Message("operationTimer : "+operationTimer);
                        // The ear side comes from comparing the instrument id with the configured
                        // RF addresses, so an unconfigured instrument is tagged UNSET.
                        var earSide = GetEarSide(masterHi.Id.ToString());
                        string fitBiString = await ReadFitBit(packages, earSide);
                        FitBitDataContentViewModel.Text = fitBiString;
                    }
                    else
                    {
                        Log.Message("Invalid fitbit data");
                    }
                }
                catch (Exception ex)
                {
                    Log.Message(ex.Message);
                }
            };
            var fetchFitbitCommand = _commandFactoryService.Create(initFitbitAction);
            FetchFitBitDataButtonViewModel = new ButtonViewModelBuilder()
                .WithCommand(fetchFitbitCommand)
                .WithText("Fetch FitBit")
                .Build();
        }

        /// <summary>
        /// Turns each Fb4H package into a FitBitData record and passes the records to the logging
        /// service one at a time, waiting for each call before starting the next. All records from
        /// one call share one new Id and the last active program id for that side, and OrderId
        /// counts up from 1 in enumeration order. For example, three packages on the left side
        /// become records with OrderId 1, 2 and 3, the same Id, and HearingDeviceSide "LEFT".
        /// Returns each package's text followed by a blank line.
        /// </summary>
        private async Task<string> ReadFitBit(IEnumerable<Fb4HPackage> fb4HPackages, EnumEarSide hearingDeviceSide)
        {
            var fitBitDataConcatinated = string.Empty;
            // Fetched once before the loop, so every record in this batch points to the same
            // active program id.
            string dummyActiveProgramInfoId = await _dataLoggingService.GetLastActiveProgramId(hearingDeviceSide);
            // Generated once per batch, not once per package; OrderId is what tells the records
            // apart.
            string dummyFitBitId = Guid.NewGuid().ToString();
            int orderId = 1;
            foreach (var package in fb4HPackages)
            {
                fitBitDataConcatinated += package.ToString() + Environment.NewLine + Environment.NewLine;
                FitBitData fb = FitBitData.From(package);
                fb.ActiveProgramInfoId = dummyActiveProgramInfoId;
                fb.Id = dummyFitBitId;
                fb.OrderId = orderId++;
                // Upper-invariant so the stored side text does not depend on the current culture.
                fb.HearingDeviceSide = hearingDeviceSide.ToString().ToUpperInvariant();
                await _dataLoggingService.ProcessFitBitDataPackage(fb);
            }
            return fitBitDataConcatinated;
        }

        /// <summary>
        /// Runs whenever the notification handler raises ActiveProgramInfoUpdate; a null payload is
        /// shown as a message instead of calling ToString on it.
        /// </summary>
        private void OnActiveProgramInfoReceived(object sender, ActiveProgramInfo activeProgramInfo)
        {
            if (activeProgramInfo == null)
            {
                ActiveProgramInfoContent.Text = "Received null object";
                return;
            }
            ActiveProgramInfoContent.Text = activeProgramInfo.ToString();
        }

        /// <summary>
        /// Posts one ActiveProgramData and one FitBitData, each with a new random Id and a fixed
        /// timestamp string. The FitBitData's ActiveProgramInfoId is another new GUID, so it does
        /// not point to the ActiveProgramData sent just before it.
        /// </summary>
        private void SendActiveProgramInfoAndFitBitData()
        {
            _dataLoggingService.ProcessActiveProgramInfoPackage(new ActiveProgramData
            {
                Id = Guid.NewGuid().ToString(),
                RecordCreationTime = "2017-03-23T17:13:23+08:00"
            });
            _dataLoggingService.ProcessFitBitDataPackage(new FitBitData
            {
                Id = Guid.NewGuid().ToString(),
                ActiveProgramInfoId = Guid.NewGuid().ToString(),
                RecordCreationTime = "2017-03-23T17:13:23+08:00"
            });
        }

        /// <summary>
        /// Resolves the configuration manager from a new Autofac lifetime scope and compares the id
        /// with the left address first and then the right one. Equals here is an ordinal,
        /// case-sensitive string comparison. If both addresses equal the id, LEFT wins because it
        /// is checked first, and an id that matches neither address returns UNSET.
        /// </summary>
        private EnumEarSide GetEarSide(string hiId)
        {
            IFoundationConfigurationManager _foundationConfigurationManager;
            using (var scope = AutofacContainer.IoCContainer.BeginLifetimeScope())
            {
                _foundationConfigurationManager = scope.Resolve<IFoundationConfigurationManager>();
            }

            if (hiId.Equals(_foundationConfigurationManager.RfAddressLeft)) return EnumEarSide.LEFT;
            if (hiId.Equals(_foundationConfigurationManager.RfAddressRight)) return EnumEarSide.RIGHT;

            return EnumEarSide.UNSET;
        }
    }
}
