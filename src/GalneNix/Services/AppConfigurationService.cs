/*
 * Compares the installed app version with the minimum and current versions fetched from the
 * backend for the app's brand, to decide whether an update is suggested or required. Initialize
 * must run first: until it fills the version fields, NeedsUpdate and MustUpdate both return false.
 * When the backend returns no data, the minimum becomes 0.0.0 and the current version equals the
 * installed one, so neither check reports an update. A required update also switches the
 * connectivity service into forced offline mode.
 */
using GalneNix.Enums;
using GalneNix.Models.Backend;
using System;
using System.Threading.Tasks;
using GalneNix.Services.Interfaces;

namespace GalneNix.Services
{
    public class AppConfigurationService : IAppConfigurationService
    {
        private readonly IBackendUrlService _urlService;
        private readonly IModelBackendService _backendService;
        private readonly IPackagePlatformService _packageService;
        private readonly IAppConnectivityService _connectivityService;
        private Version _installedVersion;
        private Version _minimumVersion;
        private Version _currentVersion;

        public AppConfigurationService(IModelBackendService backendService,
            IBackendUrlService urlService, 
            IPackagePlatformService packageService,
            IAppConnectivityService connectivityService)
        {
            _backendService = backendService;
            _urlService = urlService;
            _packageService = packageService;
            _connectivityService = connectivityService;
        }

        public bool NeedsUpdate()
        {
            if (_installedVersion == null || _minimumVersion == null || _currentVersion == null)
            {
                return false;
            }
            // Both comparisons are strict. For example, installed 1.2 with minimum 1.0 and current
            // 1.5 gives true. Installed exactly equal to the minimum gives false, and installed
            // below the minimum is left to MustUpdate.
            return _installedVersion > _minimumVersion && _installedVersion < _currentVersion;
        }

        public bool MustUpdate()
        {
            if (_minimumVersion == null)
            {
                return false;
            }
            // This method has a side effect as well as reporting: when an update is required, it
            // sets ForceOfflineMode, which the connectivity service passes on to the platform
            // service.
            var mustUpdate = _installedVersion < _minimumVersion;
            if (mustUpdate)
            {
                _connectivityService.ForceOfflineMode = true;
            }
            return mustUpdate;
        }

        public async Task Initialize()
        {
            var installedVersionAsString = _packageService.Version;
            _installedVersion = VersionFromString(installedVersionAsString);

            LatestAppVersion latestVersion = await GetBackendData();
            if (latestVersion != null)
            {
                _minimumVersion = VersionFromString(latestVersion.MinimumVersion);
                _currentVersion = VersionFromString(latestVersion.CurrentVersion);
            }
            else
            {
                // OfflineMode
                _minimumVersion = new Version(0, 0, 0);
                _currentVersion = _installedVersion;
            }
            
        }

        public Task<LatestAppVersion> GetBackendData()
        {
            // The brand's name selects which backend configuration URL is queried.
            var brand = _packageService.GetBrand();
            var brandName = brand.ToString();

            var url = _urlService.AppConfiguration(brandName);
            return _backendService.GetModelObject<LatestAppVersion>(url, false);
        }

        public static Version VersionFromString(string versionString)
        {
            Version result;
            // Unparsable or null strings become 0.0.0. For example, an unreadable installed
            // version checked against a minimum of 1.0 counts as must-update.
            return Version.TryParse(versionString, out result) ? result : new Version(0, 0, 0);
        }
    }
}
