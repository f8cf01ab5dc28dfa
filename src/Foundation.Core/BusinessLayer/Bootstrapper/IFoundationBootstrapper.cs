/*
 * Declares the start-up steps of the foundation layer: registering its types in an Autofac
 * container, then setting app data and the database path, and starting the managers, logger,
 * localization and backend check.
 */
using Autofac;
using Foundation.Core.BusinessLayer.Configuration;
using SQLite.Net.Interop;

namespace Foundation.Core.BusinessLayer.Bootstrapper
{
    public interface IFoundationBootstrapper
    {
        /// <summary>
        /// Runs before the container is built; in FoundationBootstrapper, the later steps resolve
        /// from the built container.
        /// </summary>
        void RegisterFoundationClasses(ContainerBuilder containerBuilder);
        void InitializeFoundationLayer(EnumApplication applicationName, EnumBrand applicationBrand, bool alphaBuild, string logFilePath = null, object context = null);
        void InitializeFoundationDatabase(ISQLitePlatform sqLitePlatform, string dbPath = null);
        void InitializeFoundationManagers();
        void InitializeLogger();
        void ConfigureLocalization(EnumLanguage initLanguage = EnumLanguage.English);
        void StartServerBackendCheck();
    }
}
