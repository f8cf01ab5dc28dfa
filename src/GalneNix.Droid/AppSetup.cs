using System.IO;
using Acoustic.Droid.ApplicationLayer.Bootstrapper;
using Autofac;
using BluetoothLE.Droid.ApplicationLayer.Bootstrapper;
using Foundation.Core.BusinessLayer.Configuration;
using Foundation.Droid.ApplicationLayer.Bootstrapper;
using SQLite.Net.Interop;
using SQLite.Net.Platform.XamarinAndroid;

namespace GalneNix.Droid
{
    /// <summary>
    /// The app's start on Android (MainActivity: new App(new AppSetup())): the layers are the Foundation, Bluetooth LE
    /// and Acoustic bootstrappers, and the foundation runs as the Android app GalneNix of the brand MyHearing, with its
    /// log and its one SQLite file (galnenix.db) in the app's private files folder. The bodies are the Droid
    /// Bootstrapper's (Bootstrapper/Bootstrapper.cs); the platform services are registered by Bootstrapper.Init (MainActivity's
    /// RegisterPlatformDependencies), and the App builds the container.
    /// </summary>
    public class AppSetup : GalneNix.AppSetup
    {
        public const string DatabaseFileName = "galnenix.db";

        public const string LogFileName = "MyHearingLogFile.log";

        public override void IntiailizeBootstrapper()
        {
            _foundationBootstrapper = new FoundationBootstrapper();
            _bluetoothLeBootstrapper = new BluetoothLeBootstrapper();
            _acousticBootstrapper = new AcousticBootstrapper();
        }

        public override void RegisterAcousticClasses(ContainerBuilder cb)
        {
            _acousticBootstrapper.RegisterAcousticClasses(cb);
        }

        public override void RegisterBluetoothLeClasses(ContainerBuilder cb)
        {
            _bluetoothLeBootstrapper.RegisterBluetoothLeClasses(cb);
        }

        /// <summary>
        /// The arguments are ignored: the Bluetooth LE layer uses the app's database file, as the foundation does,
        /// whichever of the two runs first.
        /// </summary>
        public override void InitializeBluetoothLeDatabase(ISQLitePlatform sqLitePlatform, string dbPath = null)
        {
            AppData.DbPath = PrivatePath(DatabaseFileName);
            AppData.SqLitePlatform = new SQLitePlatformAndroid();
            _bluetoothLeBootstrapper.InitializeBluetoothLeDatabase(AppData.SqLitePlatform, AppData.DbPath);
        }

        public override void RegisterFoundationClasses(ContainerBuilder cb)
        {
            _foundationBootstrapper.RegisterFoundationClasses(cb);
        }

        /// <summary>
        /// The arguments are ignored: brand, name, alpha flag and log path are the Android app's, written to AppData
        /// before the foundation layer reads them; the foundation gets the application context.
        /// </summary>
        public override void InitializeFoundationLayer(EnumApplication applicationName, EnumBrand applicationBrand, bool alphaBuild, string logFilePath = null, object context = null)
        {
            AppData.ApplicationBrand = EnumBrand.MyHearing;
            AppData.IsAlphaBuild = false;
            AppData.ApplicationName = EnumApplication.GalneNix;
            AppData.LogFilePath = PrivatePath(LogFileName);
            _foundationBootstrapper.InitializeFoundationLayer(AppData.ApplicationName, AppData.ApplicationBrand, AppData.IsAlphaBuild, AppData.LogFilePath, Android.App.Application.Context);
        }

        /// <summary>
        /// The arguments are ignored: the app's database file and the Android SQLite platform.
        /// </summary>
        public override void InitializeFoundationDatabase(ISQLitePlatform sqLitePlatform, string dbPath = null)
        {
            AppData.DbPath = PrivatePath(DatabaseFileName);
            AppData.SqLitePlatform = new SQLitePlatformAndroid();
            _foundationBootstrapper.InitializeFoundationDatabase(AppData.SqLitePlatform, AppData.DbPath);
        }

        public override void InitializeFoundationManagers()
        {
            _foundationBootstrapper.InitializeFoundationManagers();
        }

        public override void InitializeLogger()
        {
            _foundationBootstrapper.InitializeLogger();
        }

        /// <summary>
        /// Nothing to set up on Android at this step.
        /// </summary>
        public override void ConfigureLocalization(EnumLanguage initLanguage = EnumLanguage.English)
        {
        }

        /// <summary>
        /// No backend check is started on Android.
        /// </summary>
        public override void StartServerBackendCheck()
        {
        }

        private static string PrivatePath(string fileName)
        {
            return Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal), fileName);
        }
    }
}
