// Stand-in for Mono.Android's Android.Provider.Settings.System: the content URI of the system settings (a volume
// change is announced on it).
namespace Android.Provider
{
    public sealed class Settings
    {
        private Settings()
        {
        }

        public sealed class System
        {
            private System()
            {
            }

            public static Android.Net.Uri ContentUri { get; } = Android.Net.Uri.Parse("content://settings/system");
        }
    }
}
