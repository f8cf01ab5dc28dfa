/*
 * The two platforms the app reports, returned with a version by IGetOperatingSystemVersion.
 */
namespace DORVINIX.SAT.Fitting.DeviceAccess.CloudProMobile.Models
{
	public enum AppOperatingSystem
	{
		Android,
		iOS
	}
}
