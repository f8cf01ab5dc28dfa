/*
 * Exposes app version, build number, backend base name and an AppInfo object.
 */
using GalneNix.Models;

namespace GalneNix.Services
{
    public interface IAppInfoService
    {
        string VersionName { get; }

        string BuildNumber { get; }

        string BackendBaseName { get; }
    
        AppInfo Info { get; }
    }
}
