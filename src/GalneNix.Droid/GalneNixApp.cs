using Foundation.Core.BusinessLayer.Configuration;

namespace GalneNix.Droid
{
    /// <summary>
    /// Whether the app is on screen, as the push handlers ask it: MainActivity sets AppData.AppState to InForeground
    /// in OnResume and to InBackground in OnStop, so before the first OnResume (a push that starts the process) the
    /// app counts as in the background.
    /// </summary>
    public static class GalneNixApp
    {
        public static bool IsInForeground => AppData.AppState == EnumAppState.InForeground;
    }
}
