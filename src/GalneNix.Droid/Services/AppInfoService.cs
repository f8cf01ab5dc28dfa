using System.Globalization;
using System.Reflection;
using GalneNix.Builder;
using GalneNix.Models;
using GalneNix.Services;

namespace GalneNix.Droid.Services
{
    /// <summary>
    /// The installed version (major.minor.build of the head's assembly version, what the package reports as its
    /// version name) and build number (its revision), and the backend the app talks to (the shared base).
    /// </summary>
    public class AppInfoService : AbstractAppInfoService
    {
        public AppInfoService(IConfigurationService configurationService)
            : base(configurationService)
        {
            var version = typeof(AppInfoService).GetTypeInfo().Assembly.GetName().Version;
            VersionName = version == null ? "1.0.0" : version.ToString(3);
            BuildNumber = version == null ? "0" : System.Math.Max(version.Revision, 0).ToString(CultureInfo.InvariantCulture);
            // AppInfo shows "Build.Version" as four numbers of which the first three are one digit each (1.0.0.42):
            // its Build is the version name and its Version the build number.
            Info = new AppInfoBuilder().WithVersion(BuildNumber).WithBuild(VersionName).Build();
        }

        public override string VersionName { get; }

        public override string BuildNumber { get; }

        public override AppInfo Info { get; protected set; }
    }
}
