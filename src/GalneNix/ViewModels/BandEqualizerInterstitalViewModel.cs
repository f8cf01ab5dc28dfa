/*
 * Lets the user hear a four-band equalizer setting on the hearing device and then accept or
 * decline it. NavigatedTo stores the setting from its navigation arguments and, when asked to,
 * queues SendTone on the acoustic command key. SendTone switches the device to the setting's
 * program and sends its four band values. NoCommand replays the tone; YesCommand saves and accepts
 * the setting, reloads journey data and closes the modal; both report a tracking event. A status
 * notifier drives IsPlayingCommand, which switches between spinner and confirmation, and
 * NavigatedTo must set _setting before either command runs.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Telravio.Core;
using Telravio.Core.Builder;
using Telravio.Core.Logging;
using Telravio.Core.MVVM;
using Telravio.Core.MVVM.Services;
using Telravio.Core.Navigation;
using Telravio.Core.Services;
using MyHearing.Core;
using TeleCare.Models;
using GalneNix.Builder;
using GalneNix.Enums;
using GalneNix.Models;
using GalneNix.Models.Navigation;
using GalneNix.Models.UserTacking;
using GalneNix.Services;

namespace GalneNix.ViewModels
{
    public class BandEqualizerInterstitalViewModel : ViewWithTitleViewModel, INavigateable
    {
        public ICommand NoCommand { get; private set; }
        public ICommand YesCommand { get; private set; }
        /// <summary>
        /// Counts tracking events sent by this instance, so the first is tagged "first" and later
        /// ones "repeat"; it starts at 0 through InitTrackLog.
        /// </summary>
        public int CountTrackLog { get; set; }

        /// <summary>
        /// Null until NavigatedTo assigns it, which is why it is not readonly; SendTone and
        /// YesCommand dereference it.
        /// </summary>
        private ISetting _setting;
        private readonly IHiCommunicationNotifier _hiCommunicationNotifier;
        private readonly INavigationService<PropertyChangedHandlerBase> _navigationService;
        private readonly ISettingsService _settingsService;
        private readonly IJourneyDataService _journeyDataService;
        private readonly ICommandFactoryService _commandFactoryService;
        private readonly ICommandExecutionService _commandExecutionService;
        private readonly IDeviceAccess _deviceAccess;
        private readonly IUserTrackingAndFilteringService _userTrackingAndFilteringService;
        private readonly IJourneyBackendService _journeyBackendService;
        private readonly IJourneyLocalDataService _journeyLocalDataService;

        private bool _isPlayingCommand;


        public BandEqualizerInterstitalViewModel(
            IHiCommunicationNotifier hiCommunicationNotifier,
            INavigationService<PropertyChangedHandlerBase> navigationService,
            ISettingsService settingsService,
            IJourneyDataService journeyDataService,
            ICommandFactoryService commandFactoryService,
            ICommandExecutionService commandExecutionService,
            IDeviceAccess deviceAccess,
            IUserTrackingAndFilteringService userTrackingAndFilteringService,
            IJourneyBackendService journeyBackendService,
            IJourneyLocalDataService journeyLocalDataService)
        {
            _commandFactoryService = commandFactoryService;
            _hiCommunicationNotifier = hiCommunicationNotifier;
            _navigationService = navigationService;
            _settingsService = settingsService;
            _journeyDataService = journeyDataService;
            _commandExecutionService = commandExecutionService;
            _userTrackingAndFilteringService = userTrackingAndFilteringService;
            _journeyBackendService = journeyBackendService;
            _journeyLocalDataService = journeyLocalDataService;

            // Registered in the constructor, so status changes can arrive before NavigatedTo; the
            // handler only touches IsPlayingCommand, which does not need _setting.
            _hiCommunicationNotifier.RegisterForStatusChanged(HiNotificationHandler);
            _deviceAccess = deviceAccess;
            InitNoCommand();
            InitYesCommand();
            InitTrackLog();
        }



        private void InitTrackLog()
        {
            CountTrackLog = 0;
        }

        private void InitNoCommand()
        {
            // An async lambda stored as an Action runs as async void. The command returns at the
            // first await, and tracking runs once SendTone has queued its command, not after the
            // tone has been sent.
            Action action = async () =>
            {
                await Task.Run(() =>
                {
                    SendTone();
                });
                UserTrackingForFourBand("No");
            };
            var command = _commandFactoryService.Create(action);
            NoCommand = command;
        }

        private void InitYesCommand()
        {
            Action action = () =>
            {
                // This task is not awaited, so BackModal runs at once while the save continues in
                // the background. Inside, the steps run in order: AutomaticallyPlayOnSelection is
                // cleared before the select call, the setting is accepted after it is selected,
                // journey data is reloaded, and "Yes" is tracked last.
                Task.Run(async () =>
                    {
                        _setting.AutomaticallyPlayOnSelection = false;
                        await _settingsService.SelectSettingAsync(_setting);
                        await _settingsService.AcceptSettingAsync(_setting);
                        await _journeyDataService.GetJourneyDataOnlineAsync();
                        UserTrackingForFourBand("Yes");
                    });
                _navigationService.BackModal();
            };
            var command = _commandFactoryService.Create(action);
            YesCommand = command;
        }

        /// <summary>
        /// Builds one tracking event per call. For example, the first call with IsAcousticMode true
        /// sends state "first" and type "ARC"; a second call in Bluetooth mode sends "repeat" and
        /// "BT".
        /// </summary>
        public void UserTrackingForFourBand(string action)
        {
            CountTrackLog++;
            string remoteState = CountTrackLog == 1 ? "first" : "repeat";
            string remoteTransmissionType = _deviceAccess.IsAcousticMode ? "ARC" : "BT";
            string right = "";
            string left = "";


            try
            {
                // Reads the local journey on a pool thread and blocks on Result. Only if that
                // result is null does it block again on the backend journey.
                Task<Journey> journeyLocalDataTask =
                   Task.Run(() =>
                   {
                       return _journeyLocalDataService.DataItem;
                   });

                if (journeyLocalDataTask.Result == null)
                {
                    journeyLocalDataTask =
                        Task.Run(() =>
                        {
                            return _journeyBackendService.GetJourney();
                        });
                }

                // An empty or null DeviceSelections list, or a null journey, throws here. The
                // catch below logs it and both models stay as empty strings, while a missing
                // single-side device gives null for that side only.
                var deviceSelect = journeyLocalDataTask.Result.DeviceSelections[0] ?? null;
                right = deviceSelect.RightDevice != null ? deviceSelect.RightDevice.Model : null;
                left = deviceSelect.LeftDevice != null ? deviceSelect.LeftDevice.Model : null;
            }
            catch (System.Exception e)
            {
                Log.Message("Journey Data is not avilable, Device is null : " + e);
            }

            // Five context entries keyed by TrackableFourBandEqualizer constants are attached to
            // one RemoteTuningUsed action.
            var data = new TrackableActionContextDataBuilder()
                .WithDataSet(TrackableFourBandEqualizer.RemoteAction, action)
                .WithDataSet(TrackableFourBandEqualizer.RemoteState, remoteState)
                .WithDataSet(TrackableFourBandEqualizer.RemoteTransmissionType, remoteTransmissionType)
                .WithDataSet(TrackableFourBandEqualizer.LeftHearingDeviceModel, left)
                .WithDataSet(TrackableFourBandEqualizer.RightHearingDeviceModel, right)
                .Build();
            var actionfor4Band = new TrackableActionBuilder()
                .WithId(TrackableFourBandEqualizer.RemoteTuningUsed)
                .WithContextData(data)
                .Build();

            _userTrackingAndFilteringService.Track(actionfor4Band);
        }


        private void SendTone()
        {
            // deviceSettings is read when SendTone is called, but _setting.ProgramNumber is read
            // only when the queued body runs.
            var deviceSettings = _setting.Data;
            var backgroundCommand = new EnqueableCommandBuilder()
               .WithKey(ServiceThreadId.AccusticCommand.ToString())
               .WithBody(() =>
               {
                   // The program switch is sent before the band values within the same queued
                   // body, so the bands are written after the program has been selected.
                   _deviceAccess.SendProgramCommand(_setting.ProgramNumber);
                   var fourBandEqualizerDictionary = new System.Collections.Generic.Dictionary<Foundation.Core.BusinessLayer.Commands.EnumFourBandEqualizer, int>();
                   fourBandEqualizerDictionary.Add(Foundation.Core.BusinessLayer.Commands.EnumFourBandEqualizer.Band1, deviceSettings.Equalizer1.Value);
                   fourBandEqualizerDictionary.Add(Foundation.Core.BusinessLayer.Commands.EnumFourBandEqualizer.Band2, deviceSettings.Equalizer2.Value);
                   fourBandEqualizerDictionary.Add(Foundation.Core.BusinessLayer.Commands.EnumFourBandEqualizer.Band3, deviceSettings.Equalizer3.Value);
                   fourBandEqualizerDictionary.Add(Foundation.Core.BusinessLayer.Commands.EnumFourBandEqualizer.Band4, deviceSettings.Equalizer4.Value);
                   _deviceAccess.SendFourBandEqualizerCommand(fourBandEqualizerDictionary);
               })
               .Build();
            // Not awaited, so SendTone returns as soon as the command is queued under the acoustic
            // command key.
            _commandExecutionService.EnqueueAsync(backgroundCommand);
        }

        private void HiNotificationHandler(object sender, HiCommunicationStatus hiCommunicationStatus)
        {
            // Any status type other than Sending sets this to false, which shows the confirmation
            // again.
            IsPlayingCommand = hiCommunicationStatus.Type == HiCommunicationType.Sending;
        }

        public void NavigatedTo(BaseNavigationArgs arg)
        {
            // arg must be a BandEqualizerNavigationArgs; with any other type, the as cast gives
            // null and the next line throws.
            var args = arg as BandEqualizerNavigationArgs;
            _setting = args.Setting;

            if (!args.SendBandsOnNavigatedTo)
            {
                return;
            }
            // This queued body is SendTone itself, so the tone goes out through a second command
            // that it queues under the same key.
            var backgroundCommand = new EnqueableCommandBuilder()
                .WithKey(ServiceThreadId.AccusticCommand.ToString())
                .WithBody(SendTone)
                .Build();
            _commandExecutionService.EnqueueAsync(backgroundCommand);
        }

        public void NavigateFrom(BaseNavigationArgs arg)
        {
        }

        public bool IsPlayingCommand
        {
            get
            {
                return _isPlayingCommand;
            }

            set
            {
                // IsSpinnerVisible and IsConfirmationVisible have no fields of their own, so their
                // change notifications are raised here on every set.
                SetValue(ref _isPlayingCommand, value);
                NotifyPropertyChange("IsSpinnerVisible");
                NotifyPropertyChange("IsConfirmationVisible");
            }
        }

        /// <summary>
        /// Always the opposite of IsConfirmationVisible, so exactly one of the two is shown.
        /// </summary>
        public bool IsSpinnerVisible
        {
            get
            {
                return IsPlayingCommand;
            }
        }

        public bool IsConfirmationVisible
        {
            get
            {
                return !IsPlayingCommand;
            }
        }
    }
}
