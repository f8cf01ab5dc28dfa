using System.Net.NetworkInformation;
using GalneNix.Services;

namespace GalneNix.Droid.Services
{
    /// <summary>
    /// Whether the device has a network connection that is up (not the loopback). ForceOfflineMode is kept for the
    /// app (AppConnectivityService decides with it).
    /// </summary>
    public class AndroidPlatformConnectivityService : IPlatformConnectivityService
    {
        public bool ForceOfflineMode { get; set; }

        public bool IsConnectedToInternet()
        {
            return NetworkInterface.GetIsNetworkAvailable();
        }
    }
}
