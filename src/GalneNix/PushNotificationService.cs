/*
 * Routes each incoming push by type. Preset pushes reset settings or search for new ones. Chat
 * pushes refresh data and show an in-app note. VoIP pushes go to the call service. Remote fitting
 * pushes drive a network programming session. A fitting push unpairs BLE, then starts or restarts
 * the session through IRemoteFittingService, and events from that service or the video component
 * end it later. Ending the session stops the programmer, clears the session, refreshes data, waits
 * and pairs BLE again. IsFittingSessionInProcess and ConnexxId on the video component are shared
 * state, and while the flag is set only fitting pushes get through.
 */
using BluetoothLE.Core.BusinessLayer.Communication;
using BluetoothLE.Core.BusinessLayer.PairingManager;
using Autofac;
using Telravio.Core.Logging;
using Foundation.Core.BusinessLayer.Configuration;
using Foundation.Core.BusinessLayer.DBManager;
using Foundation.Core.BusinessLayer.Logger;
using Microsoft.AppCenter.Analytics;
using DORVINIX.SAT.Fitting.DeviceAccess.CloudProMobile.Models;
using System;
using System.Collections.Generic;
using GalneNix.ApplicationLayer.Utilities;
using static GalneNix.Constants;
using GalneNix.Enums;
using GalneNix.Models;
using GalneNix.Repositories;
using GalneNix.Resources;
using GalneNix.Services;
using GalneNix.Services.Interfaces;
using GalneNix.VideoCall.Services;
using Newtonsoft.Json.Linq;
using System.Text;
using System.Threading.Tasks;
using Telecare.VideoCall.BusinessLayer;
using Xamarin.Forms;
using LogMessage = DORVINIX.SAT.Fitting.DeviceAccess.CloudProMobile.Models.LogMessage;

namespace GalneNix
{
  public class PushNotificationService : IPushNotificationService  
  {
        private readonly IJourneyDataService _journeyDataService;
        private readonly ISettingsService _settingsService;
        private readonly ILifeCycleService _lifeCycleService;
        private readonly IRemoteFittingService _remoteFittingService;
        private readonly IChatRepository _chatRepository;
        private readonly ISerializationService _serializationService;
        private readonly IVoIPCallService _voIpCallService;
        private readonly IVideoRemoteFittingComponent _videoRemoteFittingComponent;
        private readonly ILogger _logger;
        private readonly ILocalValueStoreService _localValueStoreService;
        /// <summary>
        /// Not injected. These are set by ResolveContainerObjects and stay null until the first
        /// fitting push or session end, then are reassigned before each pairing step.
        /// </summary>
        private IBlePairingManager _blePairingManager;
        private IBleConnectionCallback _connectionCallback;
        /// <summary>
        /// Dispatch table filled in the constructor. ProcessPush looks each type up here, and any
        /// type other than CxxRemoteFitting that has no entry is dropped.
        /// </summary>
        private Dictionary<PushNotificationType, Action<PushNotificationType, string>> _actionForPush;
        private readonly IInAppNotificationService _inAppNotificationService;
        private readonly IBleConnectionManager _bleConnectionManager;
        private readonly IFoundationConfigurationManager _configManager;
        /// <summary>
        /// Serializes EndNetworkProgram, so a FittingEnd message and a false event from the video
        /// component ending together run one after the other instead of interleaving their unpair
        /// and pair steps.
        /// </summary>
        private readonly AsyncLock _endNetworkProgramLock = new AsyncLock();

        public PushNotificationService(IJourneyDataService journeyDataService, ISettingsService settingsService,
                                       ILifeCycleService lifeCycleService, IChatRepository chatRepository,
                                       IInAppNotificationService inAppNotificationService, IRemoteFittingService remoteFittingService, IVideoRemoteFittingComponent videoRemoteFittingComponent,
                                       IVoIPCallService voIpCallService, ILogger logger, ISerializationService serializationService, ILocalValueStoreService localValueStoreService, IBleConnectionManager bleConnectionManager
,
                                       IFoundationConfigurationManager configManager)
        {
            _inAppNotificationService = inAppNotificationService;
            _journeyDataService = journeyDataService;
            _settingsService = settingsService;
            _lifeCycleService = lifeCycleService;
            _chatRepository = chatRepository;
            _remoteFittingService = remoteFittingService;
            _videoRemoteFittingComponent = videoRemoteFittingComponent;
            _voIpCallService = voIpCallService;
            _logger = logger;
            _serializationService = serializationService;
            _voIpCallService = voIpCallService;
            _localValueStoreService = localValueStoreService;
            _bleConnectionManager = bleConnectionManager;
            _configManager = configManager;
            // ActivateSetting and ActivateProgram share one handler that switches on the type;
            // every handler gets the payload already converted to a string.
            _actionForPush = new Dictionary<PushNotificationType, Action<PushNotificationType, string>>()
            {
                { PushNotificationType.ActivateSetting,  ProcessRemoteFittingPush },
                { PushNotificationType.ActivateProgram,  ProcessRemoteFittingPush },
                { PushNotificationType.Chat,  ProcessChatPush },
                { PushNotificationType.CxxRemoteFitting,  ProcessNetworkProgramPush },
                { PushNotificationType.VoIP, ProcessVoIPPush },
                { PushNotificationType.JourneyStarted,  ProcessJourneyStartPush }
            };
        }

        /// <summary>
        /// The payload reaches the handler through ToString. A CxxRemoteFitting push is dispatched
        /// even while a fitting session runs, which is what lets the same HCP restart a session.
        /// Any other type is dropped while IsFittingSessionInProcess is true. Example: a Chat push
        /// arriving mid-fitting does nothing.
        /// </summary>
        public void ProcessPush(PushNotificationType type, object param)
        {
             if (PushNotificationType.CxxRemoteFitting == type)
             {
                 _actionForPush[type].Invoke(type, param.ToString());
                }
             else
             {
                 if (_videoRemoteFittingComponent.IsFittingSessionInProcess || !_actionForPush.ContainsKey(type))
                     return;
                 _actionForPush[type].Invoke(type, param.ToString());
             }
         }



        /// <summary>
        /// async void so it matches the Action signature; the caller cannot observe its exceptions,
        /// so they are caught and logged here. ActivateSetting ignores the identification string.
        /// </summary>
        private async void ProcessRemoteFittingPush(PushNotificationType type, string identification)
        {
            try
            {
                switch (type)
                {
                    case PushNotificationType.ActivateProgram:
                        await HandleActivateProgram(identification);
                        break;
                    case PushNotificationType.ActivateSetting:
                        HandleActivatePreset();
                        break;
                }
            }
            catch (Exception ex)
            {
                Log.Exception(ex);
            }
        }


        private void ProcessVoIPPush(PushNotificationType type, string info)
        {
            _voIpCallService.ReceivedIncomingVoIPAsync(info, true);
        }

        /// <summary>
        /// The notification is shown only after both refreshes complete; if either throws, the
        /// exception is logged and no notification appears.
        /// </summary>
        private async void ProcessChatPush(PushNotificationType type, string chatMessage)
        {
            try
            {
                await _journeyDataService.GetJourneyDataOnlineAsync();
                await _chatRepository.UpdateInteractionsAsync();
                _inAppNotificationService.ShowInfoNotification(chatMessage);
            }
            catch (Exception ex)
            {
                Log.Exception(ex);
            }
        }
        
        private void ProcessJourneyStartPush(PushNotificationType type, string message)
        {
            _journeyDataService.GetJourneyDataOnlineAsync();
        }

        /// <summary>
        /// The JSON key names come from IRemoteFittingService properties. A malformed payload, or a
        /// value that can't convert to Guid or string, throws before IsFittingSessionInProcess is
        /// set, so the catch only logs and other pushes keep flowing.
        /// </summary>
        private async void ProcessNetworkProgramPush(PushNotificationType type, string payloadJson)
        {
            Log.Message("Start ProcessNetworkProgramPush");
            try
            {
                var payload = JObject.Parse(payloadJson); 
                var pushNotificationContent = new PushNotificatonContent()
                {
                    PatientAppId = (Guid)payload[_remoteFittingService.PatientId],
                    ChannelToken = (string)payload[_remoteFittingService.ChannelToken],
                    HcpConnexxId = (Guid)payload[_remoteFittingService.ConnexxId],
                    SignalrEndpoint = (string)payload[_remoteFittingService.RelayUrl],
                    SignalrHubName = (string)payload[_remoteFittingService.HubName]
                };
                // Set before StartEndNetworkProgram because both of its start branches require the
                // flag, and it makes ProcessPush drop other pushes while the session starts.
                _videoRemoteFittingComponent.IsFittingSessionInProcess = true;
                
                await StartEndNetworkProgram(pushNotificationContent);
                // No session took the push (no call to fit in, or its start failed before the
                // session was stored), so the other pushes are let through again.
                if (_videoRemoteFittingComponent.ConnexxId == Guid.Empty)
                    _videoRemoteFittingComponent.IsFittingSessionInProcess = false;
            }
            catch (Exception ex)
            {
                Log.Message("Error in parsing Cxx Remote Fitting payload data : " + ex);
            }
        }

        #region RemotePresetsHandlers

        /// <summary>
        /// The journey refresh starts only after the settings reset completes. If the reset throws,
        /// the refresh is skipped and ProcessRemoteFittingPush logs the exception.
        /// </summary>
        private async Task HandleActivateProgram(string identification)
        {
            var apiLink = new ApiLink(identification);

            await _settingsService.ResetSettingsAsync(apiLink);
            UpdateJourneyDataOnline();
        }

        /// <summary>
        /// Returns without effect when the app is not in the foreground. FindNewSettingsAsync is
        /// not awaited, so the journey refresh runs alongside it rather than after it.
        /// </summary>
        private void HandleActivatePreset()
        {
            if (!_lifeCycleService.IsInForeground())
                return;

            _settingsService.FindNewSettingsAsync();
            UpdateJourneyDataOnline();
        }

        /// <summary>
        /// Wrapper that catches and logs failures, so callers can start the refresh without
        /// awaiting it and no exception escapes.
        /// </summary>
        private async void UpdateJourneyDataOnline()
        {
            try
            {
                await _journeyDataService.GetJourneyDataOnlineAsync();
            }
            catch (Exception ex)
            {
                Log.Exception(ex);
            }
        }

        #endregion

        #region NetworkProgrammer Service

        /// <summary>
        /// If Network programming was not started earlier then we need to start it.
        /// </summary>
        private async Task StartEndNetworkProgram(PushNotificatonContent pushNotificationContent)
        {
            // Unpairing comes first and its failure is only logged, so the session start below
            // still runs. NotPaired is reported only when Unpair succeeds.
            try
            {
                ResolveContainerObjects();
                await _blePairingManager.Unpair();
                _connectionCallback.ConnectionChanged(EnumBleConnectionState.NotPaired);
            }
            catch (Exception ex)
            {
                Log.Message("BLE pairing could not be stopped : " + ex);
            }

            try
            {
                // Logs the flags and both IDs before a branch is chosen, which shows in the log
                // why a push did or didn't start a session.
                var sb = new StringBuilder("StartEndNetworkProgram");
                sb.AppendLine("FittingSessionInProcess: " + _videoRemoteFittingComponent.IsFittingSessionInProcess.ToString());
                sb.AppendLine("VideoCallInProcess : " + _videoRemoteFittingComponent.IsVideoCallInProcess.ToString());
                sb.AppendLine("stored Cxx Id: " + _videoRemoteFittingComponent.ConnexxId);
                sb.AppendLine("push cxx id: " + pushNotificationContent.HcpConnexxId);
                Log.Message(sb.ToString());
                
                // Fetched once and shared by both start paths. If no video call is in progress, or
                // the stored ConnexxId is neither empty nor the push's ID, neither branch runs and
                // no session starts.
                var programmerId = GetProgrammerId();
                // Start Network programming only for 1st time.(No any existing HCP active session)
                if (_videoRemoteFittingComponent.IsFittingSessionInProcess && _videoRemoteFittingComponent.IsVideoCallInProcess && _videoRemoteFittingComponent.ConnexxId == Guid.Empty)
                {

                    // Subscribe only once. And use the status updates later.
                    _remoteFittingService.OnRemoteFittingEvent += RemoteFittingServiceMessageEvent;
                    _videoRemoteFittingComponent.OnRemoteFittingEvent += VideoRemoteFittingComponentEvent;
                    // Store connexxID.
                    _videoRemoteFittingComponent.ConnexxId = pushNotificationContent.HcpConnexxId;
                    // InitializeRemoteFitting must precede StartRemoteFittingAsync so the service
                    // has the programmer ID before the session begins.
                    _remoteFittingService.InitializeRemoteFitting(programmerId);
                    await _remoteFittingService.StartRemoteFittingAsync(pushNotificationContent);
                }
                else if (_videoRemoteFittingComponent.IsFittingSessionInProcess && _videoRemoteFittingComponent.IsVideoCallInProcess&&  _videoRemoteFittingComponent.ConnexxId == pushNotificationContent.HcpConnexxId)
                {
                    // If already an active session is going on and HCP wants fit then take a new session
                    await _remoteFittingService.StopProgrammerServiceAsync();
                    // Restart path for the same ConnexxId. Handlers are not added again here, so
                    // the ones added by the first start keep serving the restarted session.
                    _remoteFittingService.InitializeRemoteFitting(programmerId);
                    await _remoteFittingService.StartRemoteFittingAsync(pushNotificationContent);
                }
            }
            catch (Exception ex)
            {
                // Failures from either start path are logged and sent to App Center Analytics with
                // a local timestamp and the exception message; they do not reach
                // ProcessNetworkProgramPush.
                Log.Message("Error during Network Programming Start/End: " + ex);
                var eventName = "Start/End NetworkProgrammer Exception";
                var properties = new Dictionary<string, string>
                {
                    { "Time", $"{DateTime.Now:yyyy-MM-dd_hh-mm-ss-tt}" },
                    { "Exception", ex.Message }
                };
                Analytics.TrackEvent(eventName, properties);
            }
        }


        /// <summary>
        /// Only false ends the session; a true value is ignored and the session continues.
        /// </summary>
        private void VideoRemoteFittingComponentEvent(object sender, bool endNetworkProgram)
        {
            try
            {
                // Doctor ends a call with  setting false .
                if(endNetworkProgram == false)
                    EndNetworkProgram();
            }
            catch (Exception ex)
            {
                Log.Message("Error during End Network Programming: " + ex);
            }
        }

        /// <summary>
        /// Every message goes to both the logger and its file log before its code is checked; codes
        /// other than FittingEnd and HiNotFound are only logged.
        /// </summary>
        private void RemoteFittingServiceMessageEvent(object sender, LogMessage logMessage)
        {
            // Log message
            var message = logMessage.ToString();
            _logger.Log("NetWork Programing", message);
            _logger.FileLog.Log("NetWork Programing", message);

            try
            {
                if (logMessage.MessageCode == MessageCode.FittingEnd)
                {
                    EndNetworkProgram();
                }
                else if (logMessage.MessageCode == MessageCode.HiNotFound)
                {
                    ShowHiNotFoundPopUp();
                }
            }
            catch (Exception ex)
            {
                Log.Message("Error during End NWP: " + ex);
            }
             
        }

        /// <summary>
        /// async void so the event handlers can call it without awaiting. The stop step is skipped
        /// whenever IsFittingSessionInProcess is already false.
        /// </summary>
        private async void EndNetworkProgram()
        {
            // Disposing the lock handle releases the lock on every exit, including the early
            // return and the caught failure below.
            using (await _endNetworkProgramLock.LockAsync())
            {
                // Handlers are removed first so that events arriving during this teardown do not
                // start another end through them.
                _remoteFittingService.OnRemoteFittingEvent -= RemoteFittingServiceMessageEvent;
                _videoRemoteFittingComponent.OnRemoteFittingEvent -= VideoRemoteFittingComponentEvent;

                try
                {
                    // Sometimes programmer might stop programmer and he might close the session with setting = false.
                    // In such cases, if we send second one stop command then we might get a exception
                    if(_videoRemoteFittingComponent.IsFittingSessionInProcess)
                        await _remoteFittingService.StopProgrammerServiceAsync();
                }
                catch (Exception ex)
                {
                    Log.Message("Stop Programmer Service Exception: " + ex);
                    var eventName = "StopNetworkProgrammerService Exception";
                    var properties = new Dictionary<string, string>
                    {
                        { "Time", $"{DateTime.Now:yyyy-MM-dd_hh-mm-ss-tt}" },
                        { "Exception", ex.Message }
                    };
                    Analytics.TrackEvent(eventName, properties);
                }

                // Runs even when stopping failed, since that exception is caught above.
                _videoRemoteFittingComponent.ClearSession();
                try
                {
                    // The settings search is not awaited and the journey refresh logs its own
                    // errors, so neither outcome affects the BLE steps that follow the delay.
                    _settingsService.FindNewSettingsAsync();
                    UpdateJourneyDataOnline();
                    //Fitting at doctor side is not done yet(setting false sent), doctor might send another session to same patient connexId soon. We need 10 seconds gap here as Network programmer takes minimum of 6 seconds disconnect all hearing aids.
                    await Task.Delay(10000);
                    // The pairing objects are resolved again before use, replacing the ones set
                    // when the session started.
                    ResolveContainerObjects();
                    await _blePairingManager.Unpair();
                    var pairStatus = await _blePairingManager.Pair();
                    // For any status other than PairedToAnyDevice, ReconnectHis runs on a
                    // thread-pool thread, and NotPaired is reported only in Service app mode.
                    // Example: Pair returns PairedToAnyDevice, so Paired is reported and no
                    // reconnect runs.
                    if (pairStatus != EnumBlePairingStatus.PairedToAnyDevice)
                    {
                        await Task.Run(() => _bleConnectionManager.ReconnectHis());
                        if (_configManager.AppMode == EnumAppMode.Service)
                        {
                            _connectionCallback.ConnectionChanged(EnumBleConnectionState.NotPaired);
                        }
                    }
                    else
                    {
                        _connectionCallback.ConnectionChanged(EnumBleConnectionState.Paired);
                    }

                    return;
                }
                catch (Exception ex )
                {
                    // A failure in the delay, unpair, pair or reconnect lands here and is only
                    // logged, and no connection state is reported in that case.
                    Log.Message("BLE pairing could not be stopped : " + ex);
                }
            }
        }

        /// <summary>
        /// The alert service is resolved on the calling thread, but the alert is shown on the main
        /// thread as Xamarin.Forms UI requires. Exceptions are logged inside the lambda because
        /// they would not reach this method.
        /// </summary>
        private void ShowHiNotFoundPopUp()
        {
            var alertMessageService = AppContainer.Container.Resolve<IAlertMessageService>();
            Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
            {
                try
                {
                    var title = AppResources.HearingAidsNotPaired;
                    var message = AppResources.InformHearingCareProfession;
                    var image = "VideoCall_hi_not_paired.png";
                    alertMessageService.ShowCustomInfoAlertWithImage(title, message, AppResources.CaptionOk, null, null, image);
                }
                catch (Exception ex)
                {
                    Log.Exception(ex);
                }
            });
        }

        #endregion

        #region helpers

        /// <summary>
        /// Returns the stored programmer ID. A stored value of exactly one byte counts as not set,
        /// so a random byte array replaces it and is stored. If storing fails, the random array is
        /// still returned but was not kept.
        /// </summary>
        private byte[] GetProgrammerId()
        {
            var programmerId = _localValueStoreService.ReadByteValue(Constants.LocalValueKey.NetworkProgrammerId);
            if (programmerId.Length == 1)
            {
                var randomNumberGeneratorUtils = new RandomNumberGeneratorUtils();
                var randomByteArray = randomNumberGeneratorUtils.GetRandomNumberInByteArray();

                try
                {
                    _localValueStoreService.StoreByteValue(LocalValueKey.NetworkProgrammerId, randomByteArray);
                }
                catch (Exception ex)
                {
                    Log.Exception(ex);
                }
                programmerId =randomByteArray;
            }
            return programmerId;
        }

        /// <summary>
        /// Each scope is disposed right after resolving while the objects stay in the fields. It is
        /// called before every unpair and pair so the fields are set again before use.
        /// </summary>
        public void ResolveContainerObjects()
        {
            using (var scope = AutofacContainer.IoCContainer.BeginLifetimeScope())
            {
                _blePairingManager = scope.Resolve<IBlePairingManager>();
                _connectionCallback = scope.Resolve<IBleConnectionCallback>();
            }
        }

        #endregion
    }
}
