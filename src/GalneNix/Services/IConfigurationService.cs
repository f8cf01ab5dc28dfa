/*
 * Selects the backend environment through AppConfig, which includes a UserDefined option, and
 * exposes a settable user-defined backend URL. It supplies the Backendless ids, secrets and
 * version, the OS identifier and version, and a tracking token, and initializes Backendless.
 */
namespace GalneNix.Services
{
    public enum AppConfig {
        Staging,
        Testing,
        Production,
        Integration,
        UserDefined
    };

    public interface IConfigurationService
    {
        AppConfig AppConfig { get; set; }

        string GetBackendlessAppId();

        string GetBackendlessAppSecret();

        string GetBackendlessAppVersion();

        string GetBackendlessRestSecret();

        string GetBackendlessOSIdentifier();

        string GetOSVersion();

        string GetAdjustToken();

        void InitBackendless();

        int GetOSVersionForRemoteFitting();

        string UserDefinedBackendUrl { get; set; }
    }
}
