/*
 * Looks up localized strings from the embedded AppResources resource set and builds
 * culture-specific file names. Text resolves a culture through the culture service, reads the
 * string for the given id, and falls back to the id's own string form when no resource is found.
 * The two file-name helpers put a lowercase country code, defaulting to en, into a format string.
 */
using System.Reflection;
using System.Resources;
using GalneNix.Models;

namespace GalneNix.Services
{
    public class LocalizationService : ILocalizationService
    {
        #region inspector exposure fields

        public string LocalizationResourceFileName { get; set; }

        public ResourceManager ResourceManager { get; set; }

        #endregion

        #region services

        private readonly ICultureService _cultureProvider;

        #endregion


        public LocalizationService(ICultureService cultureProvider)
        {
            _cultureProvider = cultureProvider;

            LocalizationResourceFileName = "GalneNix.Resources.AppResources";
            // The resource base name must match the embedded resource in the assembly that
            // contains this class, or lookups find nothing.
            ResourceManager = new ResourceManager(LocalizationResourceFileName, GetType().GetTypeInfo().Assembly);
        }

        #region ILocalizationService implementation

        public string Text(LocalizationId id)
        {
            var currentCultureInfo = _cultureProvider.GetCurrentCultureInfo();
            var neutralCulture = _cultureProvider.GetSpecificForNeutralCulture(currentCultureInfo);
            var localizedText = GetLocalizedTextForCulture(id, neutralCulture);

            if (localizedText == null)
            {
                // When the key is missing, the id itself is returned instead of null, so the UI
                // still shows some text.
                return (string)id;
            }

            return localizedText;
        }

        private string GetLocalizedTextForCulture(LocalizationId id, System.Globalization.CultureInfo currentCultureInfo)
        {
            return ResourceManager.GetString((string)id, currentCultureInfo);
        }

        /// <summary>
        /// Example: with "{0}/page.html" and "DE" this returns "de/page.html"; with a null or empty
        /// code it returns "en/page.html".
        /// </summary>
        public string LocalizedHtmlResourceUri(string htmlFileToBeLocalized, string countryCode)
        {
            if (string.IsNullOrEmpty(countryCode))
            {
                countryCode = "en";
            }
            return string.Format(htmlFileToBeLocalized, countryCode.ToLower());
        }

        /// <summary>
        /// This works the same way as LocalizedHtmlResourceUri: the code is lowercased and defaults
        /// to "en" when null or empty.
        /// </summary>
        public string LocalizedTxtResourceFileName(string txtFileToBeLocalized, string countryCode)
        {
            if (string.IsNullOrEmpty(countryCode))
            {
                countryCode = "en";
            }
            return string.Format(txtFileToBeLocalized, countryCode.ToLower());
        }

        #endregion
    }
}
