// Stand-in for Mono.Android's Android.Preferences.PreferenceManager: the app's default SharedPreferences, in memory.
using Android.Content;

namespace Android.Preferences
{
    public sealed class PreferenceManager : Java.Lang.Object
    {
        private PreferenceManager()
        {
        }

        // The same object for every context of the process.
        public static ISharedPreferences GetDefaultSharedPreferences(Context context) => SharedPreferences.Named("default_preferences");
    }
}
