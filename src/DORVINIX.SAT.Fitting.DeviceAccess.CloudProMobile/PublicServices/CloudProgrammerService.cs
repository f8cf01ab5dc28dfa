/*
 * Entry point that sets up an MvvmCross IoC container and registers itself and the Bluetooth and
 * cloud services in it. It then drives them in one of two modes: a local hearing-aid connection,
 * or a cloud connection to a SignalR hub. Every constructor runs Init, so services are registered
 * before any setup call resolves them. In cloud mode, PushReceived must deliver push content
 * before SetupCloudConnectionAsync is called; otherwise that method logs an error and returns
 * false. The service also acts as the registered logger, raising OnCloudProgrammerEvent and
 * sending events to App Center Analytics, and as the operating-system version source, answering
 * through a callback supplied by the caller.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using DORVINIX.SAT.FittingApps.FitAppBaseContracts;
using Microsoft.AppCenter.Analytics;
using MvvmCross.Platform;
using MvvmCross.Platform.IoC;
using Plugin.BLE;
using Plugin.BLE.Abstractions.Contracts;
using DORVINIX.SAT.Fitting.DeviceAccess.CloudProMobile.Contracts;
using DORVINIX.SAT.Fitting.DeviceAccess.CloudProMobile.Factories;
using DORVINIX.SAT.Fitting.DeviceAccess.CloudProMobile.Models;
using DORVINIX.SAT.Fitting.DeviceAccess.CloudProMobile.Options;
using DORVINIX.SAT.Fitting.DeviceAccess.CloudProMobile.Services;

namespace DORVINIX.SAT.Fitting.DeviceAccess.CloudProMobile.PublicServices
{
    public class CloudProgrammerService : ICloudProgrammerService, ILogger, IGetOperatingSystemVersion
    {
        #region Fields
        private CloudProgrammerOptions _options;
        private PushNotificatonContent _pushContent;
        /// <summary>
        /// Stored by the setup methods and invoked by GetSytemAndVersion; it stays null until a
        /// setup call supplies a callback.
        /// </summary>
        private Func<Tuple<AppOperatingSystem, int>> _onGetOperatingSystemVersionRequest;
        #endregion
       
        public event EventHandler<LogMessage> OnCloudProgrammerEvent;
        /// <summary>
        /// Only replaces the stored options and re-registers nothing, but the next setup call
        /// passes the new options on.
        /// </summary>
        public void SetOptions(CloudProgrammerOptions options)
        {
            _options = options;
        }

        public CloudProgrammerService(CloudProgrammerOptions options)
        {
            _options = options;
            Init();
        }

        public CloudProgrammerService()
        {
            _options = new CloudProgrammerOptions();
            Init();
        }

        /// <summary>
        /// Order matters: the provider must be registered before RegisterBleAdapter and
        /// RegisterDependencies add anything to it.
        /// </summary>
        public void Init()
        {
            CreateIocProvider();
            RegisterBleAdapter();
            RegisterDependencies();
        }

        public virtual void RegisterDependencies()
        {
            // This instance becomes the ILogger and the operating-system version source, so
            // services built from the container log and query the OS through it.
            Mvx.RegisterSingleton(typeof(ILogger), this);
            Mvx.RegisterSingleton(typeof(IGetOperatingSystemVersion), this);

            // Factory lambdas run on first resolve and their result is reused. IHearingAid is
            // instead registered as a type, which gives a new HearingAid on each resolve.
            Mvx.RegisterSingleton(() => Mvx.IocConstruct<TaltalinProgrammingServiceFactory>() as ITaltalinProgrammingServiceFactory);
            Mvx.RegisterType(() => Mvx.IocConstruct<HearingAid>() as IHearingAid);
            Mvx.RegisterSingleton(() => Mvx.IocConstruct<TaltalinBleService>() as ITaltalinBleService);
            // Unlike its neighbours, this one is built immediately. Any dependency its constructor
            // resolves must therefore be among the registrations made above this line.
            Mvx.RegisterSingleton<IHearingAidDataStore>(Mvx.IocConstruct<HearingAidDataStore>());
            Mvx.RegisterSingleton(() => Mvx.IocConstruct<HubConnectionWrapperFactory>() as IHubConnectionWrapperFactory);
            Mvx.RegisterSingleton(() => Mvx.IocConstruct<CloudConnectionService>() as ICloudConnectionService);
        }
        
        public virtual void RegisterBleAdapter()
        {
            // The BLE singleton is resolved lazily, but the adapter is read from
            // CrossBluetoothLE.Current at registration time and stored as an instance.
            Mvx.RegisterSingleton(() => { return CrossBluetoothLE.Current; });
            Mvx.RegisterSingleton(CrossBluetoothLE.Current.Adapter);
        }

        /// <summary>
        /// Use this mode of operation for LOCAL mode only, i.e. without the cloud service.
        /// Establishes the connection to the hearing aid
        /// </summary>
        /// <returns><c>true</c> if the connection to the hearing aid has been established successfully</returns>
        public async Task<bool> SetupHearingAidConnectionAsync(Func<Tuple<AppOperatingSystem, int>> onGetOperatingSystemVersionRequest = null)
        {
            // A null argument keeps any callback stored earlier rather than clearing it.
            if (onGetOperatingSystemVersionRequest != null)
            {
                _onGetOperatingSystemVersionRequest = onGetOperatingSystemVersionRequest;
            }

            return await Mvx.Resolve<IHearingAidDataStore>().InitWithOperatingSystemDevices(_options);
        }

        /// <summary>
        /// Use this mode of operation only if you want to use the cloudservice
        /// Setups the cloud connection and the connection to the hearing aid
        /// </summary>
        /// <param name="onCxxConfirmationRequest">The callback function to be executed when confirmation from CSC is needed e.g open a confirmation window</param>
        /// <returns><c>true</c> if the connection to the cloud and hearing aid has been established successfully</returns>
        public async Task<bool> SetupCloudConnectionAsync(Func<string, int,Task<ConfirmationResult>> onCxxConfirmationRequest, Func<Tuple<AppOperatingSystem, int>> onGetOperatingSystemVersionRequest)
        {
            Log(new LogMessage("SetupCloudConnectionAsync called", LogMessageType.Information));
            // The checks run before the callback is stored, so a failed check leaves the earlier
            // callback in place and returns false without throwing.
            if (!SanityCheckCloudConnection(onCxxConfirmationRequest, onGetOperatingSystemVersionRequest))
            {
                return false;
            }

            _onGetOperatingSystemVersionRequest = onGetOperatingSystemVersionRequest;

            return await Mvx.Resolve<ICloudConnectionService>().RegisterAndConnectToHub(_options, onCxxConfirmationRequest);
        }

        /// <summary>
        /// Pushes the received.
        /// </summary>
        /// <param name="content">Content.</param>
        public void PushReceived(PushNotificatonContent content)
        {
            _pushContent = content;
            Mvx.Resolve<ICloudConnectionService>().PushReceived(_pushContent);
        }

        private bool SanityCheckCloudConnection(Func<string, int, Task<ConfirmationResult>> onCxxConfirmationRequest, Func<Tuple<AppOperatingSystem, int>> onGetOperatingSystemVersionRequest)
        {
            // Push content is the first requirement. The checks stop at the first failure, so only
            // one error is logged per call.
            if (_pushContent == null)
            {
                Log(new LogMessage("No push content received yet. Please call 'PushReceived(content)' before start using the CloudConnectionService", LogMessageType.Error));
                return false;
            }

            if (onCxxConfirmationRequest == null)
            {
                Log(new LogMessage("You must define an function for Cxx Confirmation to use the Cloudprogrammer", LogMessageType.Error));
                return false;
            }

            if (onGetOperatingSystemVersionRequest == null)
            {
                Log(new LogMessage("You must define an function to return the operating system and version", LogMessageType.Error));
                return false;
            }

            return true;
        }

        /// <summary>
        /// Stops the programmer service.
        /// Disconnects from the hearing aid
        /// delete the cloudconnection object
        /// </summary>
        public async Task StopProgrammerServiceAsync()
        {
            // The hearing-aid store is shut down and awaited before the cloud connection is
            // cleaned up.
            await Mvx.Resolve<IHearingAidDataStore>().CleanupAndShutdown();
            Mvx.Resolve<ICloudConnectionService>().Cleanup();
        }

        #region iocConfig
        private static void CreateIocProvider()
        {
            // Registers a new simple container as the IoC provider; Init calls this before any
            // other registration.
            Mvx.RegisterSingleton<IMvxIoCProvider>(MvxSimpleIoCContainer.Initialize(new MvxIocOptions()));
        }
        #endregion
        #region Logging
        /// <summary>
        /// Logs the specified console message and fires an Event to notify the listener
        /// </summary>
        /// <param name="message">Logmessage</param>
        public void Log(LogMessage message)
        {
            // Only types ranked at or above Information reach listeners, and with no subscriber
            // the message is dropped.
            if (message.Loglevel >= LogMessageType.Information)
            {
                OnCloudProgrammerEvent?.Invoke(this, message);
            }
        }

        /// <summary>
        /// Logs the localand analytics.
        /// </summary>
        /// <param name="message">Message.</param>
        /// <param name="properties">Properties.</param>
        public void LogLocalAndAnalytics(LogMessage message, Dictionary<string, string> properties = null, [System.Runtime.CompilerServices.CallerMemberName] string caller = "")
        {
            // A dictionary passed in is filled in place, so the caller sees the added keys.
            if (properties == null)
                properties = new Dictionary<string, string>();

            // Existing TimeStamp, SessionId or Message entries are kept over the generated ones.
            // Once the keys are filled, the event is tracked under the caller's member name and
            // then passed to Log.
            if(!properties.ContainsKey("TimeStamp"))
                properties.Add("TimeStamp", message.TimeStamp.ToString());
            

            if (!properties.ContainsKey("SessionId"))
                properties.Add("SessionId", Mvx.Resolve<ICloudConnectionService>().CurrentConfirmedSession?.ToString());

            if (!properties.ContainsKey("Message"))
                properties.Add("Message", message.Message + " : " + message.Detail);

            //native Appcenter Analytics
            Analytics.TrackEvent(caller, properties);

            //Log
            Log(message);
        }

        #endregion
        public Tuple<AppOperatingSystem, int> GetSytemAndVersion()
        {
            // Requires a callback stored by a setup method; before that the field is null and this
            // call throws.
            return _onGetOperatingSystemVersionRequest.Invoke();
        }
    }
}
