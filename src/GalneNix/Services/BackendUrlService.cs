/*
 * Resolves the backend base URL for the current app configuration and builds endpoint Uris from
 * it. A static table maps each AppConfig value to a fixed host. Every Uri member re-reads the
 * configuration service's AppConfig through BaseUrl and GetBasePathToApi, so a configuration
 * change takes effect on the next access. UserDefined uses the user-supplied URL from the
 * configuration service, and a config missing from the table logs an error and falls back to
 * production.
 */
using System;
using System.Collections.Generic;
using System.Net;
using Telravio.Core.Logging;

namespace GalneNix.Services
{
    public class BackendUrlService : IBackendUrlService
    {
        /// <summary>
        /// Shared by all instances and filled once by the static constructor; being protected and
        /// non-readonly, subclasses can read or replace it.
        /// </summary>
        protected static Dictionary<AppConfig, string> _urlForConfig;

        private readonly IConfigurationService _configurationService;

        /// <summary>
        /// The UserDefined entry must stay in the table, because GetUrlToReturn tests ContainsKey
        /// before it checks for UserDefined.
        /// </summary>
        static BackendUrlService()
        {
            var urlForConfig = new Dictionary<AppConfig, string>();

            urlForConfig.Add(AppConfig.Production, "https://app-api.hearing-backend.example");
            urlForConfig.Add(AppConfig.UserDefined, "");
            urlForConfig.Add(AppConfig.Staging, "https://app-api.staging.hearing-backend.example");
            urlForConfig.Add(AppConfig.Testing, "https://app-api.testing.hearing-backend.example");
            urlForConfig.Add(AppConfig.Integration, "https://app-api.integration.hearing-backend.example");

            _urlForConfig = urlForConfig;
        }

        public BackendUrlService(IConfigurationService configurationService)
        {
            _configurationService = configurationService;
        }

        public string BaseUrl => GetUrlToReturn();

        /// <summary>
        /// Staging returns the staging host from the table, UserDefined returns the configuration
        /// service's UserDefinedBackendUrl and ignores its table value, and an unlisted AppConfig
        /// logs an error and returns the production URL.
        /// </summary>
        private string GetUrlToReturn()
        {
            AppConfig config = _configurationService.AppConfig;

            if (!_urlForConfig.ContainsKey(config))
            {
                string productionUrl = _urlForConfig[AppConfig.Production];

                Log.Error($"Could not resolve config: {config}. Defaulting to production");

                return productionUrl;
            }

            // This check runs only after the containment test, so removing the UserDefined table
            // entry would send it down the production fallback instead.
            if (Equals(config, AppConfig.UserDefined))
            {
                return _configurationService.UserDefinedBackendUrl;
            }

            return _urlForConfig[config];
        }

        private string ApiVersion => "";

        /// <summary>
        /// new Uri throws UriFormatException if the resolved base does not form a valid absolute
        /// URL, for example a malformed user-defined URL.
        /// </summary>
        public Uri LoginUrl => new Uri(GetBasePathToApi() + "/oauth/token");

        public Uri JourneyUrl => new Uri(GetBasePathToApi() + "/api/custom/customer/journey");

        /// <summary>
        /// The {0} stays a literal placeholder in the path; nothing here substitutes an assignment
        /// id.
        /// </summary>
        public Uri AssignmentRating => new Uri(GetBasePathToApi() + "/app/api/v1/assignments/{0}/rating");

        /// <summary>
        /// With id 5 and withProjection true, the path becomes
        /// /api/rest/questions/5?projection=questionExcerpt appended to the base.
        /// </summary>
        public Uri GetQuestionUrl(int id, bool withProjection = false)
        {
            return new Uri(GetBasePathToApi() + $"/api/rest/questions/{id}{(withProjection ? "?projection=questionExcerpt" : "")}");
        }

        public Uri RegisterDeviceToken => new Uri(GetBasePathToApi() + "/api/custom/customer/register-device");

        public Uri WebCodeLogin => new Uri(GetBasePathToApi() + "/app/api/v1/webcode-login");

        public Uri DailySatisfactionStartQuestion => new Uri(GetBasePathToApi() + "/api/rest/questions?category=DAILY_SATISFACTION");

        public Uri Interactions => new Uri(GetBasePathToApi() + "/api/custom/customer/interactions");

        public Uri EducationLessons => new Uri(GetBasePathToApi() + "/api/rest/educationLessons");

        public Uri GetLesson(string category, string hearingDevice)
        {
            // Only hearingDevice is URL-encoded, so "A B" becomes "A+B"; category is inserted as
            // given.
            return new Uri(GetBasePathToApi() + $"/api/rest/lessons?category={category}&hearingDevice={WebUtility.UrlEncode(hearingDevice)}");
        }

        public Uri HearingDeviceProgram => new Uri(GetPathWithBaseUrl("/api/custom/customer/hearingDevicePrograms"));

        public Uri ReadInteraction => new Uri(GetBasePathToApi() + "/api/custom/customer/read-interaction");

        private string GetPathWithBaseUrl(string apiUrl)
        {
            string path = GetBasePathToApi() + apiUrl;
            return path;
        }

        public Uri HearingDevicePresets => new Uri(GetPathWithBaseUrl("/api/custom/customer/hearingDeviceSettings"));

        public Uri AppConfiguration(string brand)
        {
            // brand is inserted into the query without encoding.
            var apiUrl = $"/api/custom/app-config?brandingType={brand}";
            return new Uri(GetPathWithBaseUrl(apiUrl));
        }

        public Uri DataLoggingActiveProgram => new Uri(GetBasePathToApi() + "/app/api/v1/tracking/active-program-info");

        public Uri DataLoggingFitbit => new Uri(GetBasePathToApi() + "/app/api/v1/tracking/fitbit");

        public Uri DataLoggingFitbitCollection => new Uri(GetBasePathToApi() + "/app/api/v1/tracking/fitbits");

        public Uri DataLoggingActiveProgramCollection => new Uri(GetBasePathToApi() + "/app/api/v1/tracking/active-program-infos");

        public Uri DataLoggingAggregated => new Uri(GetBasePathToApi() + "/app/api/v1/statistics");

        public Uri VoipConfigurationPortal => new Uri(GetBasePathToApi() + "/app/api/v1/config/video-call?origin=PORTAL");

        public Uri VoipConfigurationCxx => new Uri(GetBasePathToApi() + "/app/api/v1/config/video-call?origin=CXX");

        /// <summary>
        /// The base URL is resolved again on every call rather than cached.
        /// </summary>
        private string GetBasePathToApi()
        {
            return BaseUrl + ApiVersion;
        }

        public Uri Questions => new Uri(GetBasePathToApi() + "/api/rest/questions");

		public Uri PrefittingQuiz => new Uri(GetBasePathToApi() + "/app/api/v1/prefitting/quiz");
    }
}
