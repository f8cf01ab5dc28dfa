namespace GalneNix.Services
{
    using System.Resources;

    using GalneNix.Models;

    /// <summary>
    /// Provides access to localized strings.
    /// </summary>
    public interface ILocalizationService
    {
        /// <summary>
        /// Source of localized strings; it must be set before Text can return them.
        /// </summary>
        ResourceManager ResourceManager { get; set; }

        /// <summary>
        /// Returns a value based on key from enum.
        /// </summary>
        /// <param name="id">
        /// The enum Id.
        /// </param>
        /// <returns>
        /// Matching value or empty string.
        /// </returns>
        string Text(LocalizationId id);

        /// <summary>
        /// Returns the Html resource with the specified country name appended
        /// </summary>
        string LocalizedHtmlResourceUri(string htmlFileToBeLocalized, string countryCode);

        /// <summary>
        /// Returns the txt resource with the specified country name appended
        /// </summary>
        string LocalizedTxtResourceFileName(string txtFileToBeLocalized, string countryCode);
    }
}
