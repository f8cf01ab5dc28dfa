namespace GalneNix.Services.Interfaces
{
    using GalneNix.Enums;

    /// <summary>
    /// PackagePlatformService contract.
    /// </summary>
    public interface IPackagePlatformService
    {
        /// <summary>
        /// Gets Application name.
        /// </summary>
        string AppName { get; }

        /// <summary>
        /// Gets App-Store Url
        /// </summary>
        string StoreUrl { get; }

        /// <summary>
        /// Gets application identifier.
        /// </summary>
        string Identifier { get; }

        /// <summary>
        /// Gets application version.
        /// </summary>
        string Version { get; }

        /// <summary>
        /// Gets the OS version.
        /// </summary>
        string OSVersion { get; }

        /// <summary>
        /// Obtains the Brand information.
        /// </summary>
        /// <returns>Brand information.</returns>
        Brand GetBrand();
    }
}
