/*
 * Connects to a SignalR hub named by the last push content, registers the client there, and
 * answers requests that arrive through the hub proxy. PushReceived must store valid push content
 * before RegisterAndConnectToHub. That call builds a wrapper, starts the hub and waits for an
 * AckRegister reply or a timeout. When the hub reports Connected, the handlers are subscribed and
 * the client registers. Most incoming handlers check the DTO version, and some also check the
 * confirmed session. They then call the hearing aid data store and reply through InternalCallHub.
 * The push content, the proxy, the confirmed session and the last sender id are the state shared
 * between these calls.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNet.SignalR.Client;
using DORVINIX.SAT.Fitting.DeviceAccess.CloudProMobile.Contracts;
using DORVINIX.SAT.Fitting.DeviceAccess.CloudProMobile.Models;
using DORVINIX.SAT.Fitting.DeviceAccess.CloudProMobile.Options;
using DORVINIX.SAT.FittingApps.FitAppBaseContracts;
using FitAppBaseShared.CloudPro;

namespace DORVINIX.SAT.Fitting.DeviceAccess.CloudProMobile.Services
{
    public partial class CloudConnectionService : ICloudConnectionService
    {
        /// <summary>
        /// Injected collaborators, stored by the constructor and never replaced.
        /// </summary>
        private readonly ILogger _logger;
        private readonly IHearingAidDataStore _hearingAidDataStore;
        private readonly IHubConnectionWrapperFactory _hubConnectionWrapperFactory;
        private readonly IGetOperatingSystemVersion _getOperatingSystemVersion;

        /// <summary>
        /// Replaced on every connect and set to null by PrepareNewHubConnection. Every hub call
        /// goes through _hubProxy, so it must be set before any handler replies.
        /// </summary>
        private IHubConnectionWrapper _hubWrapper;
        private IHubProxy _hubProxy;

        /// <summary>
        /// True once a registration has run. RegisterAndConnectToHub reads it to decide whether an
        /// earlier connection must be torn down first.
        /// </summary>
        private bool _initialized;
        private CloudProgrammerOptions _options;
        /// <summary>
        /// Written only by PushReceived. It supplies the endpoint and hub name for connecting, and
        /// the HcpConnexxId and PatientAppId passed in every hub call.
        /// </summary>
        private PushNotificatonContent _pushContent;
        /// <summary>
        /// Sender of the last accepted IIC frame request. ExecuteSendFrameRequest addresses its
        /// answer to this field rather than to a parameter.
        /// </summary>
        private string _connexxId;
        /// <summary>
        /// Awaited with the HCP name and timeout from a confirmation request; its result decides
        /// whether the session becomes confirmed.
        /// </summary>
        private Func<string, int, Task<ConfirmationResult>> _onCxxConfirmation;
        /// <summary>
        /// A new source is created for each connect attempt. OnAckRegister completes it with true,
        /// and InitConnection completes it with false on timeout.
        /// </summary>
        private TaskCompletionSource<bool> _registeredToHubTsc;
        
        /// <summary>
        /// Null until the first confirmed request. A later confirmation replaces the earlier
        /// session, and a refused one leaves it unchanged.
        /// </summary>
        public Guid? CurrentConfirmedSession { get; private set; }
        /// <summary>
        /// Only IIC frame requests read or update this value, in CheckForValidRequest.
        /// </summary>
        private Guid LastReceivedValidMessageId { get; set; }


        /// <summary>
        /// Only stores the collaborators; nothing connects until RegisterAndConnectToHub is called.
        /// </summary>
        public CloudConnectionService(ILogger logger, IHearingAidDataStore hearingAidDataStore, IHubConnectionWrapperFactory hubConnectionWrapperFactory, IGetOperatingSystemVersion getOperatingSystemVersion)
        {
            _logger = logger;
            _hearingAidDataStore = hearingAidDataStore;
            _hubConnectionWrapperFactory = hubConnectionWrapperFactory;
            _getOperatingSystemVersion = getOperatingSystemVersion;
        }

        /// <summary>
        /// Passes only when push content exists and reports itself valid. Otherwise it logs and
        /// throws, so RegisterAndConnectToHub fails before it changes any state.
        /// </summary>
        private void SanityCheck()
        {
            if (_pushContent != null && _pushContent.IsValid())
            {
                return;
            }

            var message = "Sanity check failed - no push content present";
            _logger.LogLocalAndAnalytics(new LogMessage(message, LogMessageType.Error), null, nameof(SanityCheck));
            throw new Exception(message);
        }

        /// <summary>
        /// Returns true only if the hub acknowledged the registration within
        /// SignalRReconnectTimeout. It returns false on a timeout or a setup error, and throws from
        /// SanityCheck when no valid push content has been received.
        /// </summary>
        public async Task<bool> RegisterAndConnectToHub(CloudProgrammerOptions options, Func<string, int, Task<ConfirmationResult>> onCxxConfirmationRequest)
        {
            SanityCheck();

            // Clean first, if a new connection should be established.
            if (_initialized)
            {
                // On a repeated registration, the old wrapper's handlers are detached first so
                // they cannot fire against the new connection. The old wrapper is then stopped.
                PrepareNewHubConnection();
            }

            // Stored before connecting because OnHubStateChanged and the message handlers read the
            // options and the callback as soon as the hub starts.
            _options = options;
            _onCxxConfirmation = onCxxConfirmationRequest;
            _initialized = true;

            return await InitConnection();
        }

        /// <summary>
        /// Exceptions from unsubscribing or stopping are logged and not rethrown. The fields and
        /// _initialized are left as they are, so a later RegisterAndConnectToHub still tears this
        /// wrapper down.
        /// </summary>
        public void Cleanup()
        {
            _logger.LogLocalAndAnalytics(new LogMessage("Cleanup of CloudConnection Svc called", LogMessageType.Debug), null, nameof(Cleanup));

            try
            {
                _hubWrapper.UnsubscribeFromStateChanged(OnHubStateChanged);
                _hubWrapper.UnsubscribeFromError(OnHubError);
                _hubWrapper?.Stop();
            }
            catch (Exception ex)
            {
                _logger.LogLocalAndAnalytics(new LogMessage($"Error during Cleanup: {ex.Message}", LogMessageType.Error), new System.Collections.Generic.Dictionary<string, string>{ { "Handled Exception type", ex.GetType().ToString()} }, nameof(Cleanup));
            }
        }

        /// <summary>
        /// Every step is null-conditional, so this also works before any connection exists. It
        /// clears _initialized, and each caller sets it back to true itself.
        /// </summary>
        private void PrepareNewHubConnection()
        {
            _hubWrapper?.UnsubscribeFromStateChanged(OnHubStateChanged);
            _hubWrapper?.UnsubscribeFromError(OnHubError);
            _hubWrapper?.Stop();
            _hubProxy = null;
            _hubWrapper = null;
            _initialized = false;
        }

        /// <summary>
        /// The result is the value of the registration source. That is true for an acknowledgement
        /// and false for a timeout, while an exception during setup returns false directly.
        /// </summary>
        private async Task<bool> InitConnection()
        {
            try
            {
                // A new wrapper is built on every connect. The state handler and a fresh source
                // are in place before the hub starts, so neither Connected nor AckRegister is
                // missed. AckRegister completes the source with true, and it is read below as the
                // result of this connect.
                _hubWrapper = _hubConnectionWrapperFactory.CreateHubConnectionWrapper(_pushContent.SignalrEndpoint); //Set url
                _hubWrapper.SubscribeToStateChanged(OnHubStateChanged);
                _hubWrapper.SubscribeToError(OnHubError);
                _registeredToHubTsc = new TaskCompletionSource<bool>();
                await InitHub(_pushContent.SignalrHubName); //set hub

                // The delay is wrapped in ContinueWith so that cancelling it still yields a
                // completed task. Cancelling after WhenAny stops the timer when the
                // acknowledgement arrived first.
                using (var cts = new CancellationTokenSource(_options.SignalRReconnectTimeout))
                {
                    await Task.WhenAny(
                                _registeredToHubTsc.Task,
                                Task.Delay(_options.SignalRReconnectTimeout, cts.Token)
                                    .ContinueWith(t => { }));
                    cts.Cancel();
                }

                // TrySetResult is used because an acknowledgement can land between this check and
                // the call. In that case the source keeps true and the connect still succeeds.
                if (!_registeredToHubTsc.Task.IsCompleted)
                {
                    _logger.LogLocalAndAnalytics(new LogMessage("Timeout of InitConnection() in CloudConnectionService", LogMessageType.Error), null, nameof(InitConnection));
                    _registeredToHubTsc.TrySetResult(false);
                }
            }
            catch (Exception ex)
            {
                // A failure in the factory, in subscribing or in InitHub ends here without
                // completing the source.
                _logger.LogLocalAndAnalytics(new LogMessage("An error in CloudConnectionService - InitConnection()", LogMessageType.Error), new System.Collections.Generic.Dictionary<string, string> { { "Handled Exception type", ex.GetType().ToString() } }, nameof(InitConnection));
                return false;
            }

            // The source is already complete at this point, so this await returns at once.
            return await _registeredToHubTsc.Task;
        }

        /// <summary>
        /// Overwrites any earlier content and does not connect. Later hub calls use the
        /// PatientAppId from whichever content was received last.
        /// </summary>
        public void PushReceived(PushNotificatonContent content)
        {
            _pushContent = content; // Save the push message information about hub endpoints
            _logger.LogLocalAndAnalytics(new LogMessage("Received push content", $"SignalR Endpoint: {_pushContent.SignalrEndpoint}", LogMessageType.Debug), new System.Collections.Generic.Dictionary<string, string> { { "SignalR Endpoint", _pushContent.SignalrEndpoint } }, nameof(PushReceived));
        }

        // ------------------------------------------------------------------------------------------
        // ----------------------------- Receiving messages from Hub --------------------------------
        // ------------------------------------------------------------------------------------------

        private async void OnHubStateChanged(StateChange obj)
        {
            // Very useful for debugging
            _logger.LogLocalAndAnalytics(new LogMessage("Hub State changed", $"from {obj.OldState} to {obj.NewState}", LogMessageType.Debug),
                new System.Collections.Generic.Dictionary<string, string> { { nameof(_options.SignalRAutoReconnectEnabled), _options.SignalRAutoReconnectEnabled.ToString() } },
                nameof(OnHubStateChanged));

            // When connection was established - register client with notification hub and subscribe to messages from any HCP
            if (obj.NewState == ConnectionState.Connected)
            {
                // Coming back from Reconnecting keeps the same proxy and its subscriptions, so
                // registering again is skipped. From any other earlier state, the handlers are
                // subscribed and the client registers.
                if (obj.OldState == ConnectionState.Reconnecting)
                {
                    return; // Iama already connected
                }

                // Handlers are attached before registering so the AckRegister reply already has a
                // handler when it arrives.
                SubscribeToHubMessages();
                InternalCallHub("RegisterClientWithNotification", _pushContent.HcpConnexxId, _pushContent.PatientAppId);
            }
            else if (obj.NewState == ConnectionState.Disconnected)
            {
                // With auto reconnect off, a Disconnected state leaves the connection down.
                if (!_options.SignalRAutoReconnectEnabled)
                {
                    return; // ignored. Reconnect is managed by the backend
                }

                // The reconnect timeout is handled in the _hubProxy.On - Callback
                await Task.Delay(_options.SignalRReconnectTimeout);

                // After the wait, the wrapper is rebuilt from the current push content.
                // _initialized is set again because PrepareNewHubConnection cleared it. The
                // boolean result of InitConnection is not used here.
                PrepareNewHubConnection();
                _initialized = true;
                await this.InitConnection();
            }
        }

        /// <summary>
        /// Maps each hub method name to a handler. The first string argument is the sender id,
        /// which the handlers use as the reply target.
        /// </summary>
        private void SubscribeToHubMessages()
        {
            _hubProxy.On<string, IICSendFrameRequestDto>("IICSendFrameReceived", OnIicSendFrameReceived);
            _hubProxy.On<string, ConfirmationRequestDto>("ConfirmationRequestReceived", OnConfirmationRequestReceived);
            _hubProxy.On<string>("AckRegister", OnAckRegister);
            _hubProxy.On<string, PingMessageDto>("PingAnswerReceived", OnPingAnswerReceived);
            _hubProxy.On<string, RssiStrengthRequestDto>("GetRssiRequestReceived", GetRssiRequestReceived);
            _hubProxy.On<string, CloudProSignalDto>("SignalReceived", OnSignalReceived);
            _hubProxy.On<string, ConnectToHearingAidsRequestDto>("ConnectToHearingAidsReceived", OnConnectToHearingAidsReceived);
        }

        /// <summary>
        /// Copies the session and message ids so the sender can match the reply, and sets
        /// DtoNotSupported. The reply is sent under the hub method name ConnectToHearingAidsAnswer,
        /// whatever answer type is passed in.
        /// </summary>
        private void SendDtoNotSupportedAnswer(CloudBaseDto answer, CloudBaseDto requestDto, string sender)
        {
            answer.SessionId = requestDto.SessionId;
            answer.MessageId = requestDto.MessageId;
            answer.ErrorCode = CloudProErrorCode.DtoNotSupported;
            InternalCallHub("ConnectToHearingAidsAnswer", sender, _pushContent.PatientAppId, answer);
        }

        /// <summary>
        /// A version mismatch gets a reply, while a failed session or duplicate check is dropped
        /// silently. The frame bytes are logged as hex, so the bytes 0x01 and 0xAB appear as
        /// "01-AB".
        /// </summary>
        private async void OnIicSendFrameReceived(string sender, IICSendFrameRequestDto requestDto)
        {
            if (!IsDtoVersionSupported(requestDto))
            {
                SendDtoNotSupportedAnswer(new IICSendFrameRequestAnswerDto(), requestDto, sender);
                return;
            }

            if (!CheckForValidRequest(requestDto))
            {
                return;
            }

            var message = BitConverter.ToString(requestDto.RequestData);
            _logger.Log(new LogMessage($"IIC Data received: {message} Side: {requestDto.Side}", LogMessageType.Information));
            _connexxId = sender; // Save current sender, so an answer could be transfered later

            await ExecuteSendFrameRequest(requestDto);
        }

        /// <summary>
        /// No session check is made here, because this request is what establishes a confirmed
        /// session.
        /// </summary>
        private async void OnConfirmationRequestReceived(string sender, ConfirmationRequestDto requestDto)
        {
            if (!IsDtoVersionSupported(requestDto))
            {
                SendDtoNotSupportedAnswer(new ConfirmationRequestAnswerDto(), requestDto, sender);
                return;
            }

            // First answer the confirmation request
            InternalCallHub("AckMessage", sender, _pushContent.PatientAppId, new AckMessageDto { SessionId = requestDto.SessionId, MessageId = requestDto.MessageId});

            _logger.LogLocalAndAnalytics(new LogMessage("ConfirmationRequestReceived", requestDto.HcpName, LogMessageType.Information), new System.Collections.Generic.Dictionary<string, string>{ { "HcpName", requestDto.HcpName } }, nameof(OnConfirmationRequestReceived));
            // Show system dialog, then check and answer the request 
            var result = await _onCxxConfirmation(requestDto.HcpName, requestDto.Timeout);
            // Any result other than Confirmed leaves CurrentConfirmedSession as it was. The answer
            // below is sent with the result in every case.
            if (result == ConfirmationResult.Confirmed)
            {
                CurrentConfirmedSession = requestDto.SessionId;
                _logger.LogLocalAndAnalytics(new LogMessage("Session confirmed", requestDto.HcpName, LogMessageType.Information), null, nameof(OnConfirmationRequestReceived));
            }

            InternalCallHub("ConfirmationRequestAnswer", sender, _pushContent.PatientAppId, new ConfirmationRequestAnswerDto { Result = result, SessionId = requestDto.SessionId, MessageId = requestDto.MessageId});
        }

        /// <summary>
        /// The source is null before the first connect. TrySetResult ignores a duplicate
        /// acknowledgement or one that arrives after the timeout set false.
        /// </summary>
        private void OnAckRegister(string text)
        {
            _registeredToHubTsc?.TrySetResult(true);

            _logger.LogLocalAndAnalytics(new LogMessage("Ack from Hub", text, LogMessageType.Information), null, nameof(OnAckRegister));
        }

        /// <summary>
        /// Echoes the received DTO back under "Ping", with no version or session check.
        /// </summary>
        private void OnPingAnswerReceived(string sender, PingMessageDto dto)
        {
            _logger.Log(new LogMessage("Ping received", $"from {sender}", LogMessageType.Information));

            InternalCallHub("Ping", sender, _pushContent.PatientAppId, dto);
        }

        /// <summary>
        /// Reads the left RSSI and then the right one, one after the other, and replies with both
        /// values and the request's ids.
        /// </summary>
        private async void GetRssiRequestReceived(string sender, RssiStrengthRequestDto requestDto)
        {
            if (!IsDtoVersionSupported(requestDto))
            {
                SendDtoNotSupportedAnswer(new RssiStrengthRequestAnswerDto(), requestDto, sender);
                return;
            }

            if (!CheckForValidRequest(requestDto))
            {
                return;
            }

            _logger.Log(new LogMessage("GetRssiRequestReceived", LogMessageType.Information));

            var rssiLeft = await _hearingAidDataStore.GetRssiOfConnectedDevice(Side.Left);
            var rssiRight = await _hearingAidDataStore.GetRssiOfConnectedDevice(Side.Right);

            _logger.Log(new LogMessage("Read RSSI", $"left:{rssiLeft} right:{rssiRight}", LogMessageType.Information));

            InternalCallHub("SendRssiRequestAnswer", sender, _pushContent.PatientAppId,
                new RssiStrengthRequestAnswerDto { RssiLeft = rssiLeft, RssiRight = rssiRight, SessionId = requestDto.SessionId, MessageId = requestDto.MessageId });
        }

        /// <summary>
        /// Only the reconnect branch replies. EndFittingSession sends nothing back, and an
        /// undefined signal is only logged.
        /// </summary>
        private async void OnSignalReceived(string sender, CloudProSignalDto signal)
        {
            if (!IsDtoVersionSupported(signal))
            {
                SendDtoNotSupportedAnswer(new AckMessageDto(), signal, sender);
                return;
            }

            if (!CheckForValidRequest(signal))
            {
                return;
            }

            // Start of Functions triggered by signal commands
            _logger.LogLocalAndAnalytics(new LogMessage("SignalReceived", $"Signal is {signal.SignalToExecute}", LogMessageType.Information), null, nameof(OnSignalReceived));

            // Prefilled with the request's ids so the sender can match the acknowledgement. An
            // error code is added only when reestablishing fails.
            var returnDto = new AckMessageDto { SessionId = signal.SessionId, MessageId = signal.MessageId };
            switch (signal.SignalToExecute)
            {
                case CloudProSignal.ReconnectToHearingAids:
                    var result = await _hearingAidDataStore.ReestablishConnection();
                    if (!result)
                    {
                        returnDto.ErrorCode = CloudProErrorCode.CouldNotReestablishBleConnection;
                        returnDto.ErrorText = "Could not reestablish ble connection";
                    }
                    InternalCallHub("AckMessage", sender, _pushContent.PatientAppId, returnDto);
                    break;
                case CloudProSignal.EndFittingSession:
                    await _hearingAidDataStore.EndFittingSession(); // if not answered, connxx will trigger this signal by timeout. We transfer the non error with the upload of the logfiles.
                    _logger.LogLocalAndAnalytics(new LogMessage("EndFitting was called successful", LogMessageType.Information, MessageCode.FittingEnd), null, nameof(OnSignalReceived));
                    break;
                case CloudProSignal.Undefined:
                default:
                    // Logged, not thrown: this is an async void handler, so nothing could catch it.
                    _logger.LogLocalAndAnalytics(new LogMessage("Signal not defined", LogMessageType.Error), null, nameof(OnSignalReceived));
                    break;
            }
        }

        /// <summary>
        /// The version check runs first. The OS check then sends its own error answer, so this
        /// handler only returns when that check fails.
        /// </summary>
        private async void OnConnectToHearingAidsReceived(string sender, ConnectToHearingAidsRequestDto connectToHearingAidsRequestDto)
        {
            if (!IsDtoVersionSupported(connectToHearingAidsRequestDto))
            {
                SendDtoNotSupportedAnswer(new ConnectToHearingAidsRequestAnswerDto(), connectToHearingAidsRequestDto, sender);
                return;
            }

            if (!IsOperatingSystemVersionSupported(sender, connectToHearingAidsRequestDto))
            {
                return;
            }

            _logger.LogLocalAndAnalytics(new LogMessage("ConnectToHearingAidsReceived", $"ConnectionRetries: {connectToHearingAidsRequestDto.ConnectionRetries}, ConnectionTimeout: {connectToHearingAidsRequestDto.ConnectionTimeout}", LogMessageType.Information), null, nameof(OnConnectToHearingAidsReceived));

            // These values are written into the shared options object, so they persist for every
            // later use of _options, including reconnects.
            _options.HearingAidConnectAndInitRetryCount = connectToHearingAidsRequestDto.ConnectionRetries;
            _options.BluetoothConnectionTimeout = connectToHearingAidsRequestDto.ConnectionTimeout;

            await _hearingAidDataStore.InitWithOperatingSystemDevices(_options);
            // A side counts as connected when at least one listed device has that side. One Left
            // entry and no Right entry gives LeftHiConnected true and RightHiConnected false.
            var answerDto = new ConnectToHearingAidsRequestAnswerDto
            {
                SessionId = connectToHearingAidsRequestDto.SessionId,
                MessageId = connectToHearingAidsRequestDto.MessageId,
                ErrorCode = _hearingAidDataStore.CloudProHiConnectionError,

                LeftHiConnected = _hearingAidDataStore.ListOfConnectedDevices.Count(a => a.Side == Side.Left) > 0,
                RightHiConnected = _hearingAidDataStore.ListOfConnectedDevices.Count(a => a.Side == Side.Right) > 0
            };
            // ErrorText is filled in only for an error, but the answer is sent either way.
            if (answerDto.ErrorCode != CloudProErrorCode.NoError)
            {
                answerDto.ErrorText = "Error while connecting to HIs";
                var message = $"Error will be tranfered to cxx\r" +
                              $"ErrorCode: {answerDto.ErrorCode}\r" +
                              $"LeftHiConnected: {answerDto.LeftHiConnected}\r" +
                              $"RightHiConnected: {answerDto.RightHiConnected}\r";
                _logger.LogLocalAndAnalytics(new LogMessage("ConnectToHearingAidsReceived", message, LogMessageType.Information), null, nameof(OnConnectToHearingAidsReceived));
            }

            InternalCallHub("ConnectToHearingAidsAnswer", sender, _pushContent.PatientAppId, answerDto);
        }

        /// <summary>
        /// Only Android below SupportedEnvironmentVersions.AndroidAPILevel is rejected, and every
        /// other system passes. On rejection it sends the error answer itself and then returns
        /// false.
        /// </summary>
        private bool IsOperatingSystemVersionSupported(string sender, CloudBaseDto connectToHearingAidsRequestDto)
        {
            var sav = _getOperatingSystemVersion.GetSytemAndVersion();
            if (sav.Item1 == AppOperatingSystem.Android && sav.Item2 < SupportedEnvironmentVersions.AndroidAPILevel)
            {
                var answerDto = new ConnectToHearingAidsRequestAnswerDto
                {
                    SessionId = connectToHearingAidsRequestDto.SessionId,
                    MessageId = connectToHearingAidsRequestDto.MessageId,
                    ErrorCode = CloudProErrorCode.AndroidVersionNeedsToBeUpdated,
                    ErrorText = $"OS Level is {sav.Item2}. Supported is >= {SupportedEnvironmentVersions.AndroidAPILevel}"
                };

                InternalCallHub("ConnectToHearingAidsAnswer", sender, _pushContent.PatientAppId, answerDto);
                _logger.LogLocalAndAnalytics(new LogMessage(answerDto.ErrorText, LogMessageType.Error), null, nameof(IsOperatingSystemVersionSupported));
                return false;
            }

            return true;
        }

        /// <summary>
        /// The session check comes first. Duplicate filtering applies only to IIC frame requests.
        /// </summary>
        private bool CheckForValidRequest(CloudBaseDto requestDto)
        {
            if (!CheckIfSessionIsConfirmed(requestDto.SessionId))
            {
                _logger.LogLocalAndAnalytics(new LogMessage("Request ignored. No confirmed session", LogMessageType.Information), null, nameof(CheckForValidRequest));
                return false;
            }
            
            // Ignore Messages with same message ID --> Important for iicSendFrame, which is called by both iOS and Android, when the connection was lost during a SendFrame request. The SendFrame could be executed twice by the hearingaid otherwise.
            if (requestDto is IICSendFrameRequestDto)
            {
                // Only the most recent accepted id is remembered. The frame ids A, A, B, A run A,
                // skip the second A, then run B and A.
                if (requestDto.MessageId == LastReceivedValidMessageId)
                {
                    _logger.LogLocalAndAnalytics(new LogMessage("Request ignored. Request with same MessageId already received", LogMessageType.Information), null, nameof(CheckForValidRequest));
                    return false;
                }

                // Updated only after both checks pass, so a request that was rejected never
                // changes the remembered id.
                LastReceivedValidMessageId = requestDto.MessageId;
            }

            return true;
        }

        /// <summary>
        /// Requires exact equality, so DTO versions older and newer than the supported one are both
        /// rejected.
        /// </summary>
        private bool IsDtoVersionSupported(CloudBaseDto requestDto)
        {
            if (requestDto.Version != (int)SupportedEnvironmentVersions.BackendDtoVersion)
            {
                _logger.LogLocalAndAnalytics(new LogMessage($"Request DTO Version '{requestDto.Version}' is not supported. This version of the CloudProgrammer supports only '{SupportedEnvironmentVersions.BackendDtoVersion}'", LogMessageType.Error), null, nameof(IsDtoVersionSupported));
                return false;
            }

            return true;
        }

        /// <summary>
        /// The answer buffer is sized by ExpectedAnswerLength and filled by IicSendFrame. The
        /// session and side are captured before the try block so the catch blocks can report them.
        /// A negative length makes the allocation throw, and that ends in the generic catch with no
        /// answer sent.
        /// </summary>
        private async Task ExecuteSendFrameRequest(IICSendFrameRequestDto requestDto)
        {
            Guid sessionGuid = new Guid();
            Side side = Side.Left;
            try
            {
                var answer = new byte[requestDto.ExpectedAnswerLength];
                sessionGuid = requestDto.SessionId;
                side = requestDto.Side;
                // When the data store has no device for the side, the result is a null task. That
                // becomes a NotInDataStore exception, which the first catch turns into an error
                // answer.
                var task = _hearingAidDataStore.GetSpecificSide(side)?.ProgrammingService.IicSendFrame(requestDto.RequestData, answer);
                if (task != null)
                {
                    await task;
                }
                else
                {
                    throw new CloudProException(CloudProErrorCode.NotInDataStore, $"HearingAid ({requestDto.Side}) not in DataStore");
                }

                // The array length never changes, so this branch runs exactly when
                // ExpectedAnswerLength was zero. An acknowledgement is sent instead of frame data.
                if (answer.Length == 0)
                {
                    InternalCallHub("AckMessage", _connexxId, _pushContent.PatientAppId,     // sender is the connxxId
                        new AckMessageDto { SessionId = requestDto.SessionId, MessageId = requestDto.MessageId }); // Ack for Timeout
                }
                else
                {
                    var message = BitConverter.ToString(answer);
                    _logger.Log(new LogMessage($"IIC Data answer: {message}, Side: {requestDto.Side}", LogMessageType.Information));

                    InternalCallHub("IICSendFrameAnswer", _connexxId, _pushContent.PatientAppId, // sender is the connxxId
                        new IICSendFrameRequestAnswerDto { AnswerData = answer, SessionId = sessionGuid, MessageId = requestDto.MessageId });
                }
            }
            catch (CloudProException cpEx)
            {
                _logger.LogLocalAndAnalytics(new LogMessage("Error while executing msg of queue", cpEx.Message, LogMessageType.Error), null, nameof(ExecuteSendFrameRequest));
                // The side is stored on the exception before the exception is formatted into
                // ErrorText.
                cpEx.Side = side;
                InternalCallHub("IICSendFrameAnswer", _connexxId, _pushContent.PatientAppId, // sender is the connxxId
                    new IICSendFrameRequestAnswerDto { AnswerData = new Byte[0], SessionId = sessionGuid, MessageId = requestDto.MessageId, ErrorCode = cpEx.ErrorCode, ErrorText = $"{cpEx}. Session: {sessionGuid}" });
            }
            catch (Exception ex)
            {
                _logger.LogLocalAndAnalytics(new LogMessage("Error while executing msg of queue", ex.Message, LogMessageType.Error), null, nameof(ExecuteSendFrameRequest));
                // Do NOT post an answer to the backend otherwise, because no other message will be sent to the hearing aid, which might execute it anyway.
            }
        }

        /// <summary>
        /// The task returned by Invoke is not awaited, so only synchronous failures reach the
        /// catch, such as a NullReferenceException when _hubProxy is null. The rethrow leaves the
        /// calling async void handler.
        /// </summary>
        private void InternalCallHub(string methodeName, params object[] arguments)
        {
            try
            {
                _hubProxy.Invoke(methodeName, arguments);
            }
            catch (Exception ex)
            {
                _logger.LogLocalAndAnalytics(new LogMessage("Hub Proxy Error", ex.Message, LogMessageType.Error), new System.Collections.Generic.Dictionary<string, string> { { "Handled Exception type", ex.GetType().ToString() } }, nameof(InternalCallHub));
                throw; // Critical Error. UI will catch this.
            }
        }

        /// <summary>
        /// Returns false while no session has been confirmed. Guid equality compares values, so any
        /// request that carries the confirmed session's id passes.
        /// </summary>
        private bool CheckIfSessionIsConfirmed(Guid requestSession)
        {
            return CurrentConfirmedSession.HasValue && requestSession.Equals(CurrentConfirmedSession.Value);
        }
    }
}
