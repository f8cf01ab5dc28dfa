/*
 * Base class for app info services. Subclasses supply the version name, build number and Info. The
 * backend base name is the configuration service's AppConfig rendered as text and is read again on
 * every access.
 */
using GalneNix.Models;

namespace GalneNix.Services
{
    public abstract class AbstractAppInfoService : IAppInfoService
    {
        protected readonly IConfigurationService _configurationService;

        public AbstractAppInfoService(IConfigurationService configurationService)
        {
            _configurationService = configurationService;
        }

        public string BackendBaseName => _configurationService.AppConfig.ToString();

        public abstract string VersionName { get; }

        public abstract string BuildNumber { get; }

        public abstract AppInfo Info { get; protected set; }
    }
}
