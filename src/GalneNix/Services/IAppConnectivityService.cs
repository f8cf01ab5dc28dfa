/*
 * Holds a settable connectivity state, an online flag, a forced offline switch and a change event.
 */
using System;
using GalneNix.Enums;

namespace GalneNix.Services
{
    public interface IAppConnectivityService
    {
        ConnectivityState CurrentConnectivityState { get; set; }

        bool IsOnline { get; }

        bool ForceOfflineMode { get; set; }
   
        event EventHandler<ConnectivityState> StateChanged;
    }
}
