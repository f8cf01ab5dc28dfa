/*
 * Runs a remote fitting session through the cloud programmer service. InitializeRemoteFitting
 * creates that service when none was injected. StartRemoteFittingAsync subscribes to its events,
 * passes on the push content and sets up the cloud connection, and StopProgrammerServiceAsync
 * unsubscribes and stops it. During setup the service can ask for the platform and minimum OS
 * version, and for user confirmation, which waits for an alert answer or a timeout. Service events
 * are collected, forwarded through OnRemoteFittingEvent and logged.
 */
using Telravio.Core.Logging;
using GalneNix.Services.Interfaces;
using Microsoft.AppCenter.Analytics;
using DORVINIX.SAT.Fitting.DeviceAccess.CloudProMobile.Models;
using DORVINIX.SAT.Fitting.DeviceAccess.CloudProMobile.Options;
using DORVINIX.SAT.Fitting.DeviceAccess.CloudProMobile.PublicServices;
using DORVINIX.SAT.FittingApps.FitAppBaseContracts;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Telecare.VideoCall.BusinessLayer;
using Xamarin.Forms;
using GalneNix.Resources;
using LogMessage = DORVINIX.SAT.Fitting.DeviceAccess.CloudProMobile.Models.LogMessage;

namespace GalneNix.Services.RemoteFitting
{
    public class RemoteFittingService : IRemoteFittingService
    {
        #region Private Members

        private ICloudProgrammerService _cloudProgrammerService;
        private CloudProgrammerOptions _cloudProgrammerOptions;
        private readonly IAlertMessageService _alertMessageService;
        private readonly IVideoRemoteFittingComponent _videoRemoteFittingComponent;
        private readonly IConfigurationService _configurationService;
        /// <summary>
        /// Holds the user's last answer from the confirmation alert; it is written from the alert
        /// callback.
        /// </summary>
        private bool isConfirmed = false;

        #endregion

        #region Public Properties

        public IList<string> RemoteFittingMessages { get; set; }

        /// <summary>
        /// These five properties return constant strings that do not change with session state.
        /// </summary>
        public string PatientId { get { return "patientId"; } }

        public string ChannelToken { get { return "channelToken"; } }

        public string ConnexxId { get { return "connexxId"; } }

        public string RelayUrl { get { return "relayUrl"; } }

        public string HubName { get { return "hubName"; } }

        /// <summary>
        /// The video component keeps the state, so calls and pushes see the same value.
        /// </summary>
        public bool IsFittingSessionInProcess
        {
            get { return _videoRemoteFittingComponent.IsFittingSessionInProcess; }
            set { _videoRemoteFittingComponent.IsFittingSessionInProcess = value; }
        }

        #endregion

        #region Public Methods


        public RemoteFittingService(ICloudProgrammerService cloudProgrammerService, CloudProgrammerOptions cloudProgrammerOptions, IAlertMessageService alertMessageService, IVideoRemoteFittingComponent videoRemoteFittingComponent, IConfigurationService configurationService)
        {
            _cloudProgrammerOptions = cloudProgrammerOptions;
            _cloudProgrammerService = cloudProgrammerService;
            _alertMessageService = alertMessageService;
            _videoRemoteFittingComponent = videoRemoteFittingComponent;
            _configurationService = configurationService;
            RemoteFittingMessages = new List<string>();
        }

        public void InitializeRemoteFitting(byte[] programmerId)
        {
            try
            {
                Log.Message("InitializeRemoteFitting");
                // Creates the service only when none exists, so with an injected service the
                // programmerId argument is not used. SignalR auto-reconnect is switched on in the
                // options.
                if (_cloudProgrammerService == null)
                {
                    _cloudProgrammerOptions = new CloudProgrammerOptions()
                    {
                        SignalRAutoReconnectEnabled = true,
                        ProgrammerId = programmerId
                    };
                    _cloudProgrammerService = new CloudProgrammerService(_cloudProgrammerOptions);
                }
            }
            catch (Exception e)
            {
                Log.Message("Initialize Remote Fitting Failed : " + e.Message);
                // The failure message is logged and the exception is rethrown to the caller.
                throw e;
            }
        }

        /// <summary>
        /// Needs a non-null cloud programmer service, from the constructor or from
        /// InitializeRemoteFitting. Each call adds the handler again, so calling this twice
        /// delivers every event twice.
        /// </summary>
        public async Task StartRemoteFittingAsync(PushNotificatonContent content)
        {
            Log.Message("StartRemoteFittingAsync");
            /*Setup event handler to get realtime events from CloudProgrammerService*/
            _cloudProgrammerService.OnCloudProgrammerEvent += OnCloudProgrammerServiceEvent;

            /*PushRecevied is used to set the cloud connection data and connexx id from the the push notification content*/
            PushReceived(content);

            /* Connects to the cloud and waits until the connexx app has opened  to get the cloud connection data and connexx id*/
            await SetupCloudConnectionAsync();
        }

        public void OnCloudProgrammerServiceEvent(object sender, LogMessage logMessage)
        {
            // Every message is appended to RemoteFittingMessages, which this class never clears.
            // It is also written through Log.Exception, wrapped in a new Exception.
            RemoteFittingMessages.Add(logMessage.Message);
            if (OnRemoteFittingEvent != null)
            {
                OnRemoteFittingEvent.Invoke(this, logMessage);
            }
            Log.Exception(new Exception(logMessage.Message));
        }

        public event EventHandler<LogMessage> OnRemoteFittingEvent;

        #endregion

        #region Private Methods

        private void PushReceived(PushNotificatonContent content)
        {
            _cloudProgrammerService.PushReceived(content);
        }

        public async Task StopProgrammerServiceAsync()
        {
            try
            {
                // Tracks an analytics event with the local time in yyyy-MM-dd_hh-mm-ss-tt format
                // (a 12-hour clock with an AM/PM designator) and the PatientId property value.
                var eventName = "StopProgrammerService Received";
                var data = new Dictionary<string, string>
                {
                  { "Time",  $"{DateTime.Now:yyyy-MM-dd_hh-mm-ss-tt}"},
                  { "PatientId", PatientId}
                };
                Analytics.TrackEvent(eventName, data);
                // Unsubscribing before stopping keeps events raised during shutdown out of
                // RemoteFittingMessages and OnRemoteFittingEvent.
                _cloudProgrammerService.OnCloudProgrammerEvent -= OnCloudProgrammerServiceEvent;
                await _cloudProgrammerService.StopProgrammerServiceAsync();
            }
            catch (Exception ex)
            {
                var eventName = "StopProgrammerService Exception";
                var data = new Dictionary<string, string>
                {
                  { "Time",  $"{DateTime.Now:yyyy-MM-dd_hh-mm-ss-tt}"},
                  { "Exception", ex.Message}
                };
                Analytics.TrackEvent(eventName, data);
                // The exception message is reported to analytics first, and then the exception is
                // rethrown.
                throw ex;
            }
        }

        private async Task SetupCloudConnectionAsync()
        {
            Log.Message("Start SetupCloudConnectionAsync");
            // Both callbacks are handed to the cloud service, which may invoke them while setting
            // up. The boolean result is only logged.
            var isCloudSetUpOk = await _cloudProgrammerService.SetupCloudConnectionAsync(OnCxxConfirmationRequest, OnGetOperatingSystemVersionRequest);
            Log.Message("End SetupCloudConnectionAsync - Result " + isCloudSetUpOk);
        }

        private Tuple<AppOperatingSystem, int> OnGetOperatingSystemVersionRequest()
        {
            var result = 0;
            var minVersion = _configurationService.GetOSVersionForRemoteFitting();
            // iOS maps to AppOperatingSystem.iOS and every other platform maps to Android, and the
            // int round-trip in the return keeps that mapping. The minimum version is passed on
            // from configuration unchanged.
            result = Xamarin.Forms.Device.OS == TargetPlatform.iOS ? (int)AppOperatingSystem.iOS : (int)AppOperatingSystem.Android;

          return new Tuple<AppOperatingSystem, int>(result == (int)(AppOperatingSystem.Android) ? AppOperatingSystem.Android : AppOperatingSystem.iOS, minVersion);
        }

        private async Task<ConfirmationResult> OnCxxConfirmationRequest(string senderText, int timeOut)
        {
            var inputFromUserTask = OnInputFromUser();
            // Races the user's answer against Task.Delay(timeOut), with timeOut in milliseconds.
            // Example: with timeOut 30000 and no tap within 30 s, Cancel is returned. A later tap
            // still sets isConfirmed, the banner and the pending task, but that result is ignored
            // here.
            if (await Task.WhenAny(inputFromUserTask, Task.Delay(timeOut)) == inputFromUserTask)
            {
                //task completed within timeout
                return await Task.Run(async () => { return await inputFromUserTask; });
            }
            else
            {
                // On timeout the alert is hidden on the main thread so it does not stay open after
                // Cancel has been returned.
                Xamarin.Forms.Device.BeginInvokeOnMainThread(
                  () =>
                  {
                      _alertMessageService.HideCustomInfoAlertWithIamge();
                  });
                //timeout logic
                return await Task.Run(() =>
                {
                    return ConfirmationResult.Cancel;
                });
            }
        }

        private Task<ConfirmationResult> OnInputFromUser()
        {
            ConfirmationResult confirmResult;
            // The TaskCompletionSource turns the alert callback into an awaitable task. Its result
            // is set only by the callback, or it is faulted if showing the alert throws.
            var tcs = new TaskCompletionSource<ConfirmationResult>();
            Xamarin.Forms.Device.BeginInvokeOnMainThread(
                   () =>
                   {
                       try
                       {
                           // The alert is queued onto the main thread, so this method returns the
                           // task at once, before the alert is even shown.
                           _alertMessageService.ShowCustomInfoAlertWithImage(" ", AppResources.videocall_remote_allow_HCP, AppResources.CaptionOk, AppResources.CaptionCancel, isNwpAllowed =>
                           {
                               isConfirmed = isNwpAllowed;
                               confirmResult = isConfirmed ? ConfirmationResult.Confirmed : ConfirmationResult.Cancel;
                               tcs.SetResult(confirmResult);
                               // The fitting banner is shown or hidden from the same answer, after
                               // the task has been completed.
                               _videoRemoteFittingComponent.ShowHideFittingBanner(isNwpAllowed);
                           }, "videocall_startnwp.png");
                       }
                       catch (Exception exce)
                       {
                           tcs.SetException(exce);
                       }
                   });
            return tcs.Task;
        }
        #endregion


    }
}
