/*
 * Supplies per-configuration backend base addresses for a regional deployment by overwriting the
 * inherited _urlForConfig table after the base constructor has run. Staging, testing and
 * production each map to their own host, and UserDefined maps to an empty string.
 */
using System.Collections.Generic;
using Xamarin.Forms;
using GalneNix.Services;

namespace GalneNix.Services
{
    public class BackendUrlServiceChina : BackendUrlService
	{
        public BackendUrlServiceChina( IConfigurationService configurationService )
            : base(configurationService)
        {
            _urlForConfig = new Dictionary<AppConfig, string>
            {
               { AppConfig.Staging, "https://app-api.staging.backend.example" },
               { AppConfig.Testing, "https://app-api.testing.backend.example" },
               { AppConfig.Production, "https://app-api.backend.example" },
               { AppConfig.UserDefined, "" }

            };
        }
	}
}
