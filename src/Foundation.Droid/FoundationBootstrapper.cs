/*
 * Android implementation of the foundation start-up. Registration puts the store and the managers
 * into Autofac as single instances, so they share one FoundationDataBase and one SQLite
 * connection. The later steps resolve from AutofacContainer.IoCContainer, so they only work after
 * the container is built. AppData.DbPath must be set before any step that touches the store,
 * because the connection fixes its path on first use.
 */
using Autofac;
using Foundation.Core.BusinessLayer.Bootstrapper;
using Foundation.Core.BusinessLayer.Configuration;
using Foundation.Core.BusinessLayer.DBManager;
using Foundation.Core.BusinessLayer.Logger;
using Foundation.Core.BusinessLayer.Manager;
using Foundation.Core.BusinessLayer.Utilities;
using SQLite.Net.Interop;

namespace Foundation.Droid.ApplicationLayer.Bootstrapper
{
    /// <summary>
    /// Registers and starts the foundation layer: its store, configuration, programs, pairing channel and logger.
    /// </summary>
    public class FoundationBootstrapper : IFoundationBootstrapper
    {
        public void RegisterFoundationClasses(ContainerBuilder containerBuilder)
        {
            containerBuilder.RegisterType<FoundationDataBase>().SingleInstance();
            containerBuilder.RegisterType<FoundationConfigurationManager>().As<IFoundationConfigurationManager>().SingleInstance();
            containerBuilder.RegisterType<ProgramManager>().As<IProgramManager>().SingleInstance();
            containerBuilder.RegisterType<ConfigFileManager>().As<IConfigFileManager>().SingleInstance();
            containerBuilder.RegisterType<SharedPreference>().As<ISharedPreference>().SingleInstance();
            containerBuilder.RegisterType<SharedPairingChannel>().As<ISharedPairingChannel>().SingleInstance();
            containerBuilder.RegisterType<FileLog>().SingleInstance();
            containerBuilder.RegisterType<Logger>().As<ILogger>().SingleInstance();
            containerBuilder.RegisterType<AppCenterTracker>().As<IAppCenterTracker>().SingleInstance();
            containerBuilder.RegisterType<InsightsHelper>().SingleInstance();
            containerBuilder.RegisterType<Foundation.Core.BusinessLayer.Commands.CommandUtils>().SingleInstance();
            // This is not a single instance: Autofac's default gives each resolving class its own
            // Timer, so their timeouts do not cancel each other.
            containerBuilder.RegisterType<Timer>().As<ITimer>();
        }

        public void InitializeFoundationLayer(EnumApplication applicationName, EnumBrand applicationBrand, bool alphaBuild, string logFilePath = null, object context = null)
        {
            AppData.ApplicationName = applicationName;
            AppData.ApplicationBrand = applicationBrand;
            AppData.IsAlphaBuild = alphaBuild;
            // A null argument leaves the earlier value in place instead of clearing it; name,
            // brand and alpha flag are always overwritten.
            if (logFilePath != null) AppData.LogFilePath = logFilePath;
            if (context != null) AppData.Context = context;
        }

        public void InitializeFoundationDatabase(ISQLitePlatform sqLitePlatform, string dbPath = null)
        {
            // Same rule: a null argument keeps the earlier value. This only records the settings;
            // the database opens on the first store call.
            if (sqLitePlatform != null) AppData.SqLitePlatform = sqLitePlatform;
            if (dbPath != null) AppData.DbPath = dbPath;
        }

        /// <summary>
        /// The configuration takes the brand the application was started for.
        /// </summary>
        public void InitializeFoundationManagers()
        {
            // Writes the start brand into the stored configuration, replacing any brand saved
            // before.
            AutofacContainer.IoCContainer.Resolve<IFoundationConfigurationManager>().AppBrand = AppData.ApplicationBrand;
        }

        public void InitializeLogger()
        {
            // Goes to the debug output and the log file, so AppData.LogFilePath must be set by now
            // or the entry lands in foundation.log in the temp folder.
            AutofacContainer.IoCContainer.Resolve<ILogger>().File("Foundation", "Started " + AppData.ApplicationName);
        }

        public void ConfigureLocalization(EnumLanguage initLanguage = EnumLanguage.English)
        {
            // Stores the language, overwriting any language chosen earlier; with no argument it is
            // English.
            AutofacContainer.IoCContainer.Resolve<IFoundationConfigurationManager>().Language = initLanguage;
        }

        public void StartServerBackendCheck()
        {
        }
    }
}
