/*
 * Android start-up entry point; Init passes the activity context on to the audio bootstrapper.
 */
using Android.Content;
using Telravio.Mobile.Droid.Audio;

namespace Telravio.Mobile.Droid
{
    public static class Bootstrapper
    {
        public static void Init(Context mainActivityContext)
        {
            AudioBootstrapper.Init(mainActivityContext);
        }
    }
}
