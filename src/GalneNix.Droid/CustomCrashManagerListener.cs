/*
 * Makes the crash manager upload crash reports without prompting.
 */
using HockeyApp;

namespace GalneNix.Droid
{
    class CustomCrashManagerListener : CrashManagerListener
    {
        public override bool ShouldAutoUploadCrashes()
        {
            return true;
        }
    }
}
