/*
 * Reports internet connectivity and holds a settable flag that forces offline mode.
 */
namespace GalneNix.Services
{
    using Foundation.Core.BusinessLayer.Configuration;

    public interface IPlatformConnectivityService
    {
        bool IsConnectedToInternet();

        bool ForceOfflineMode { get; set; }
    }
}
