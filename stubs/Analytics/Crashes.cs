// Stand-in for Microsoft AppCenter Crashes (Microsoft.AppCenter.Crashes.Crashes). No crash
// reporting here, so it is never enabled.
using System.Threading.Tasks;

namespace Microsoft.AppCenter.Crashes
{
    public static class Crashes
    {
        public static Task<bool> IsEnabledAsync()
        {
            return Task.FromResult(false);
        }
    }
}
