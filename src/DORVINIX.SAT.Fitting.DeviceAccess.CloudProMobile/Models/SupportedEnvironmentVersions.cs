/*
 * Fixed Android API level and backend DTO version, readable anywhere and never settable.
 */
namespace DORVINIX.SAT.Fitting.DeviceAccess.CloudProMobile.Models
{
    public static class SupportedEnvironmentVersions
    {
        public static int AndroidAPILevel { get; } = 21;
        public static int BackendDtoVersion { get; } = 1;
    }
}
