// Stand-in for the HockeyApp SDK's CrashManagerListener: no crash reports are gathered or sent.
namespace HockeyApp
{
    public class CrashManagerListener : Java.Lang.Object
    {
        public CrashManagerListener()
        {
        }

        public virtual bool ShouldAutoUploadCrashes() => false;
    }
}
