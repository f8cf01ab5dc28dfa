using System.Threading;
using Android.Util;
using GalneNix.Services;

namespace GalneNix.Droid.Services
{
    /// <summary>
    /// Network activity of the backend requests: Start and End come in pairs around each request, and requests
    /// overlap, so the indicator runs while at least one is open. Android shows no network activity in its status bar;
    /// the start and end of a busy period are logged. The overlay state (Show/DismissActivityIndicationOverlay) is the
    /// shared base's.
    /// </summary>
    public class ActivityIndicationService : AbstractActivityIndicationService
    {
        private const string LogTag = "ActivityIndication";

        private int _runningRequests;

        public override void StartActivityIndicator()
        {
            if (Interlocked.Increment(ref _runningRequests) == 1)
            {
                Log.Debug(LogTag, "network activity started");
            }
        }

        public override void EndActivityIndicator()
        {
            var running = Interlocked.Decrement(ref _runningRequests);
            if (running < 0)
            {
                // An End without its Start (a request that failed before starting) leaves the count at zero.
                Interlocked.CompareExchange(ref _runningRequests, 0, running);
                return;
            }
            if (running == 0)
            {
                Log.Debug(LogTag, "network activity ended");
            }
        }
    }
}
