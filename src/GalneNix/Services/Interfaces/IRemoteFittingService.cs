using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using DORVINIX.SAT.Fitting.DeviceAccess.CloudProMobile.Models;

namespace GalneNix.Services.Interfaces
{
    using System;
    using Xamarin.Forms;

    /// <summary>
    /// RemoteFittingService contract.
    /// </summary>
    public interface IRemoteFittingService
    {
        /// <summary>
        /// Gets or sets the Remote fitting messages
        /// </summary>
        IList<string> RemoteFittingMessages { get; set; }

        /// <summary>
        /// Gets the Patient Id
        /// </summary>
        string PatientId { get; }

        /// <summary>
        /// Gets the channel token
        /// </summary>
        string ChannelToken { get; }

        /// <summary>
        /// Gets the ConnexxId
        /// </summary>
        string ConnexxId { get; }

        /// <summary>
        /// Gets the Relay url
        /// </summary>
        string RelayUrl { get; }

        /// <summary>
        /// Gets the Signalr Hub name
        /// </summary>
        string HubName { get; }

        /// <summary>
        /// Gets or sets a value indicating if the fitting session is in process
        /// </summary>
        bool IsFittingSessionInProcess { get; set; }

        /// <summary>
        /// Occurs when the remote Fitting event occurs.
        /// </summary>
        event EventHandler<LogMessage> OnRemoteFittingEvent;

        /// <summary>
        /// Initialize the remote fitting service
        /// </summary>
        /// <param name="programmerId">ProgrammerId</param>
        void InitializeRemoteFitting(byte[] programmerId);

        /// <summary>
        /// Starts a Remote Fitting Session
        /// </summary>
        /// <param name="content">Reference to the Push Notification</param>
        /// <returns>A Task, that once completed will continue on the UiThread</returns>
        Task StartRemoteFittingAsync(PushNotificatonContent content);

        /// <summary>
        /// Stops the programmer service started for the fitting session.
        /// </summary>
        Task StopProgrammerServiceAsync();
    }
}
