/*
 * Supplies app-wide configuration values and leaves the two OS version queries to platform
 * subclasses. Fixed identifiers for the backend and analytics services are returned as literals.
 * The app secret and the OS identifier are chosen by Xamarin.Forms Device.OS: iOS gets one value,
 * and every other platform gets the other. The backend environment choice and a user-entered
 * backend URL are the only values this class persists. Both go through the injected local value
 * store under fixed keys, so they survive restarts and are seen by every instance that shares the
 * same store.
 */
using System;
using Telravio.Core.Logging;
using Xamarin.Forms;

namespace GalneNix.Services
{
    public abstract class AbstractConfigurationService : IConfigurationService
    {
        #region Private members

        /// <summary>
        /// Shared with subclasses and set once from the constructor argument.
        /// </summary>
        protected readonly ILocalValueStoreService _localValueStoreService;

        #endregion

        #region Abstract methods / properties

        public abstract string GetOSVersion();
        public abstract int GetOSVersionForRemoteFitting();

        #endregion

        public AbstractConfigurationService(ILocalValueStoreService localValueStoreService)
        {
            _localValueStoreService = localValueStoreService;
        }

        #region Methods

        public string GetBackendlessAppId() {
            return "YOUR_BACKENDLESS_APP_ID";
        }

        public string GetBackendlessAppVersion()
        {
            return "v1";
        }

        public void InitBackendless()
        {
        }

        public string GetBackendlessAppSecret() {
        // Any platform other than iOS, such as Windows or an unrecognised one, takes the Android
        // branch.
        if (Xamarin.Forms.Device.OS == TargetPlatform.iOS)
            return "YOUR_BACKENDLESS_IOS_SECRET";
        else
            return "YOUR_BACKENDLESS_ANDROID_SECRET";
        }

        public string GetBackendlessRestSecret() {
            return "YOUR_BACKENDLESS_REST_SECRET";
        }

        public string GetBackendlessOSIdentifier() {
            // Same platform split as GetBackendlessAppSecret: only iOS yields "IOS", and every
            // other value of Device.OS yields "ANDROID".
            if (Xamarin.Forms.Device.OS == TargetPlatform.iOS) 
                return "IOS";
            else
                return "ANDROID";

        }

        public string GetAdjustToken()
        {
            return "YOUR_ADJUST_TOKEN";
        }

    /// <summary>
    /// Reads the enum name stored under "BackendBaseType" and parses it back into AppConfig. A
    /// missing value, an unparseable value or any exception from the store falls back to
    /// Production, so the getter does not throw. Enum.TryParse is case-sensitive here and also
    /// accepts numeric strings, so a stored "7" parses even when no member has that value.
    /// </summary>
    public AppConfig AppConfig {
            get {
                try 
                {
                    var storedConfigValue = _localValueStoreService.ReadStringValue("BackendBaseType");
                    if (storedConfigValue == null)
                    {
                        return AppConfig.Production;
                    }
                    Log.Message("APPCONFIG_TYPE: " +storedConfigValue);
                    AppConfig storedEnumConfig;
                    if (!Enum.TryParse(storedConfigValue, out storedEnumConfig))
                    {
                        Log.Error("A config was stored which is not parseable");
                        return AppConfig.Production;
                    }
                    return storedEnumConfig;
                }
                catch(Exception exception)
                {
                    Log.Exception(exception);
                }
                return AppConfig.Production;
            }
            set 
            {
                // Stores the member name from ToString so that the getter's TryParse can
                // round-trip it.
                _localValueStoreService.StoreStringValue("BackendBaseType", value.ToString());
            }
    }
    
        /// <summary>
        /// A straight pass-through to the store, so the getter returns whatever the store yields
        /// for a key that was never written.
        /// </summary>
        public string UserDefinedBackendUrl {
            get {
                return _localValueStoreService.ReadStringValue("UserDefinedBackendUrl");
            }
            set {
                _localValueStoreService.StoreStringValue("UserDefinedBackendUrl", value);
            }
        }

        #endregion
    }
}
