using System.Globalization;
using Android.OS;
using GalneNix.Services;

namespace GalneNix.Droid.Services
{
    /// <summary>
    /// The shared configuration (backend choice in the local value store, service keys) with the device's Android
    /// version: its API level.
    /// </summary>
    public class ConfigurationService : AbstractConfigurationService
    {
        public ConfigurationService(ILocalValueStoreService localValueStoreService)
            : base(localValueStoreService)
        {
        }

        public override string GetOSVersion()
        {
            return GetOSVersionForRemoteFitting().ToString(CultureInfo.InvariantCulture);
        }

        public override int GetOSVersionForRemoteFitting()
        {
            return (int)Build.VERSION.SdkInt;
        }
    }
}
