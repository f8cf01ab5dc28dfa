/*
 * Wires the Android app into Autofac. The class forwards foundation, Bluetooth LE and acoustic
 * registration and setup calls to one bootstrapper of each kind, which the constructor creates,
 * and it adds the Android-side service registrations itself. Init holds those platform
 * registrations and ends by registering the shared SQLite async connection. InitializeAppDatabase
 * instead works on the static AutofacContainer builder and builds it, so it has to come after
 * every registration meant for that container. The foundation and Bluetooth LE database setups
 * point at the same galnenix.db file in the personal folder as the app's own connection.
 */
using System;
using System.Globalization;
using System.IO;
using Acoustic.Core.BusinessLayer.Bootstrapper;
using Acoustic.Droid.ApplicationLayer.Bootstrapper;
using Autofac;
using Autofac.Builder;
using Autofac.Core;
using Telravio.Mobile.Audio.Services;
using Telravio.Mobile.Droid.Audio.Services;
using BluetoothLE.Core.BusinessLayer.Bootstrapper;
using BluetoothLE.Droid.ApplicationLayer.Bootstrapper;
using Foundation.Core.BusinessLayer.Bootstrapper;
using Foundation.Droid.ApplicationLayer.Bootstrapper;
using GalneNix.Droid.Services;
using GalneNix.Services;
using GalneNix.ViewModels;
using SQLite.Net.Async;
using Android.App;
using Autofac.Core.Registration;
using Foundation.Core.BusinessLayer.Configuration;
using Xamarin.Forms;
using GalneNix.Services.Interfaces;

namespace GalneNix.Droid.Bootstrapper
{
    public class Bootstrapper : BootstrapperBase
    {

        #region Fields
        /// <summary>
        /// Each sub-bootstrapper is created once per Bootstrapper instance and is reached only
        /// through the matching override below.
        /// </summary>
        private readonly IAcousticBootstrapper _acousticBootstrapper;
        private readonly IBluetoothLeBootstrapper _bluetoothLeBootstrapper;
        private readonly IFoundationBootstrapper _foundationBootstrapper;

        #endregion Fields

        #region Constructors
        public Bootstrapper()
        {
            _foundationBootstrapper = new FoundationBootstrapper();
            _bluetoothLeBootstrapper = new BluetoothLeBootstrapper();
            _acousticBootstrapper = new AcousticBootstrapper();
        }
        #endregion Constructors


        #region IAcousticBootstrapper

        public override void RegisterAcousticClasses(ContainerBuilder containerBuilder)
        {
            _acousticBootstrapper.RegisterAcousticClasses(containerBuilder);
        }
        #endregion IAcousticBootstrapper


        #region IAppBootstrapper
        /// <summary>
        /// The base registrations run first and Init second. By Autofac's default the last
        /// registration of a service wins, so Init's entries replace any of the same services that
        /// the base also registered.
        /// </summary>
        public override void RegisterAppClasses(ContainerBuilder containerBuilder)
        {
            base.RegisterAppClasses(containerBuilder);
            Init(containerBuilder);
        }

        /// <summary>
        /// The platform registrations, on the builder given: MainActivity runs it on the AppSetup's builder before the
        /// container is built. It registers neither the app's shared classes nor builds.
        /// </summary>
        public static void Init(ContainerBuilder containerBuilder)
        {
            // SingleInstance gives one shared object per container. Registrations without it, like
            // the view model and several services below, hand out a new object on each resolve.
            containerBuilder.RegisterType<AdjustService>().As<IAdjustService>().SingleInstance();
            // This is registered under its own type with no interface, so it is resolved by the
            // concrete view model type.
            containerBuilder.RegisterType<MainDrawerPageViewModel>();
            containerBuilder.RegisterType<AlertMessageService>().As<IAlertMessageService>();
            containerBuilder.RegisterType<ConfigurationService>().As<IConfigurationService>();
            containerBuilder.RegisterType<BatteryNotificationService>().As<IBatteryNotificationService>();
            containerBuilder.RegisterType<PhoneCallService>().As<IPhoneCallService>();
            containerBuilder.RegisterType<DeviceCultureService>().As<IDeviceCultureService>();
            containerBuilder.RegisterType<ActivityIndicationService>().As<IActivityIndicationService>().SingleInstance();
            containerBuilder.RegisterType<LocalValueStoreService>().As<ILocalValueStoreService>();
            containerBuilder.RegisterType<AppInfoService>().As<IAppInfoService>();
            containerBuilder.RegisterType<FileStorageService>().As<IFileStorageService>();
            containerBuilder.RegisterType<DeviceIdProviderAndroid>().As<IDeviceIdProvider>();
            containerBuilder.RegisterType<DeviceVolumeService>().As<IDeviceVolumeService>().SingleInstance();
            containerBuilder.RegisterType<AndroidPlatformConnectivityService>().As<IPlatformConnectivityService>().SingleInstance();
            containerBuilder.RegisterType<AndroidBaseUrlService>().As<IBaseUrlService>().SingleInstance();
            containerBuilder.RegisterType<AndroidAdobeTrackingService>().As<IUserTrackingService>().SingleInstance();
            containerBuilder.RegisterType<AndroidPackageService>().As<IPackagePlatformService>().SingleInstance();
            containerBuilder.RegisterType<AndroidSpeakerService>().As<IPlatformSpeakerStatusNotifier>().SingleInstance();
            containerBuilder.RegisterType<SatisfactionNotificationPlatformService>().As<ISatisfactionNotificationPlatformService>();
            containerBuilder.RegisterType<NotificationPlatformService>().As<INotificationPlatformService>();

            // The plugin's static Current is read inside the delegate, so it is fetched on the
            // first resolve and not at registration. SingleInstance then keeps that first object
            // for the container's life.
            containerBuilder.Register<Plugin.BLE.Abstractions.Contracts.IBluetoothLE>(c => Plugin.BLE.CrossBluetoothLE.Current).As<Plugin.BLE.Abstractions.Contracts.IBluetoothLE>().SingleInstance();
            containerBuilder.RegisterType<OSSettingsService>().As<IOSSettingsService>().SingleInstance();

            // The culture service needs a constructor argument, so its registration is kept in its
            // own method.
            SetupCultureService(containerBuilder);

            // The platform classes the app's services and screens resolve.
            containerBuilder.RegisterType<DroidRingtoneService>().As<Telravio.Mobile.Audio.Services.IPlatformRingtoneService>();
            containerBuilder.RegisterType<DroidVibrationService>().As<IPlatformVibrationService>();
            containerBuilder.RegisterType<DroidAlertService>().As<IAlertService>();
            containerBuilder.RegisterType<AndroidLocalNotificationService>().As<ILocalNotificationService>();
            containerBuilder.RegisterType<BackgroundExecutionService>().As<IBackgroundExecutionService>().SingleInstance();
            containerBuilder.RegisterType<Telecare.VideoCall.IcelinkVideoComponent>().As<Telecare.VideoCall.IVideoCallComponent>().SingleInstance();
            containerBuilder.RegisterType<BluetoothLE.Droid.DataLayer.AndroidBleAdapter>().As<BluetoothLE.Core.BusinessLayer.Communication.IAndroidBleAdapter>().SingleInstance();
            containerBuilder.RegisterType<BluetoothLE.Droid.ApplicationLayer.PairingManager.AndroidPairingManager>().As<BluetoothLE.Core.BusinessLayer.PairingManager.IAndroidPairingManager>().SingleInstance();
            containerBuilder.RegisterType<BluetoothLE.Droid.ApplicationLayer.Manager.GoogleLocationApiClientManager>().As<BluetoothLE.Droid.ApplicationLayer.Manager.IGoogleLocationApiClientManager>().SingleInstance();
            containerBuilder.RegisterType<Foundation.Droid.ApplicationLayer.Logger.InsightsLog>().As<Foundation.Core.BusinessLayer.Logger.IInsightsLog>().SingleInstance();
            containerBuilder.RegisterType<TeleCare.Hi.Droid.Services.SharedPairingChannel>().As<TeleCare.Hi.Services.ISharedPairingChannel>().SingleInstance();
            containerBuilder.RegisterType<TeleCare.Hi.Droid.Services.ToneGeneratorService>().As<TeleCare.Hi.Services.IToneGeneratorService>().SingleInstance();
            // The acoustic layer plays its tones through the phone's speaker.
            containerBuilder.RegisterInstance(ARC.Droid.Player.Instance).As<ARC.Core.IPlayer>();

            // The database comes last and adds the SQLiteAsyncConnection registration to this same
            // builder, so callers of Init get the connection without calling
            // InitializeAppDatabase.
            RegisterAppDatabase(containerBuilder);
        }

        /// <summary>
        /// Every culture the runtime knows, neutral and specific, is collected once at
        /// registration. It is passed as a TypedParameter, which fills the DroidCultureService
        /// constructor parameter typed IEnumerable&lt;CultureInfo&gt;. The single service instance
        /// then holds that array.
        /// </summary>
        static void SetupCultureService(ContainerBuilder containerBuilder)
        {
            var cultureInfos = CultureInfo.GetCultures(CultureTypes.AllCultures);
            var parameter = new TypedParameter(typeof(System.Collections.Generic.IEnumerable<CultureInfo>), cultureInfos);
            containerBuilder.RegisterType<DroidCultureService>().As<ICultureService>().WithParameter(parameter).SingleInstance();
        }

        /// <summary>
        /// This registers the connection on the static AutofacContainer builder and then builds
        /// that builder into IoCContainer, so registrations meant for the container must be made
        /// before this call.
        /// </summary>
        public override void InitializeAppDatabase()
        {
            RegisterAppDatabase(AutofacContainer.ContainerBuilder);
            AutofacContainer.IoCContainer = AutofacContainer.ContainerBuilder.Build();
        }

        static void RegisterAppDatabase(ContainerBuilder containerBuilder)
        {
            // The same path is rebuilt in InitializeFoundationDatabase and
            // InitializeBluetoothLeDatabase, so all three layers use one database file.
            var dbPath = Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal), "galnenix.db");
            // The connection is created once, when the async connection first needs it, not here.
            // SQLiteConnectionWithLock serializes access to that connection.
            var sharedConnection = new Lazy<SQLite.Net.SQLiteConnectionWithLock>(() =>
            {
                var platformAndroid = new SQLite.Net.Platform.XamarinAndroid.SQLitePlatformAndroid();
                // The true argument makes SQLite.Net store DateTime values as ticks.
                var connectionWithLock = new SQLite.Net.SQLiteConnectionWithLock(platformAndroid, new SQLite.Net.SQLiteConnectionString(dbPath, true));
                return connectionWithLock;
            });
            // The async connection calls this factory whenever it needs a connection. Because the
            // factory reads the Lazy value, each call returns the same locked connection.
            var asyncConnection = new SQLiteAsyncConnection(() => sharedConnection.Value);

            // Every resolve gets this one async connection object.
            containerBuilder.RegisterInstance(asyncConnection).As<SQLiteAsyncConnection>().SingleInstance();
        }


        #endregion IAppBootstrapper

        #region IFoundationBootstrapper

         #region Foundation Setup
        public override void RegisterFoundationClasses(ContainerBuilder containerBuilder)
        {
            _foundationBootstrapper.RegisterFoundationClasses(containerBuilder);
        }

        /// <summary>
        /// The arguments are not used. Brand, alpha flag, name and log path are set on AppData to
        /// fixed values, and AppData is then forwarded together with the Android application
        /// context as the context.
        /// </summary>
        public override void InitializeFoundationLayer(EnumApplication applicationName, EnumBrand applicationBrand, bool alphaBuild, string logFilePath = null, object context = null)
        {
            AppData.ApplicationBrand = EnumBrand.MyHearing;
            AppData.IsAlphaBuild = false; //*Changed for Production Build
            AppData.ApplicationName = EnumApplication.GalneNix;
            AppData.LogFilePath = Path.Combine(Environment.GetFolderPath(System.Environment.SpecialFolder.Personal), "MyHearingLogFile.log");
            _foundationBootstrapper.InitializeFoundationLayer(AppData.ApplicationName, AppData.ApplicationBrand, AppData.IsAlphaBuild, AppData.LogFilePath, Android.App.Application.Context);
        }

        /// <summary>
        /// The given platform and path are ignored. Both are replaced with the Android SQLite
        /// platform and galnenix.db before forwarding, so the foundation tables live in the app's
        /// database file.
        /// </summary>
        public override void InitializeFoundationDatabase(SQLite.Net.Interop.ISQLitePlatform sqLitePlatform, string dbPath = null)
        {
            AppData.DbPath = Path.Combine(Environment.GetFolderPath(System.Environment.SpecialFolder.Personal), "galnenix.db");
            AppData.SqLitePlatform = new SQLite.Net.Platform.XamarinAndroid.SQLitePlatformAndroid();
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



        #endregion

        #region Localization Setup
        /// <summary>
        /// The body is empty, so calling this changes no language setting.
        /// </summary>
        public override void ConfigureLocalization(EnumLanguage initLanguage = EnumLanguage.English)
        {
        }
        #endregion

        /// <summary>
        /// The body is empty, so no backend check is started here.
        /// </summary>
        public override void StartServerBackendCheck()
        {
        }
        #endregion IAppBootstrapper


        #region IBluetoothLeBootstrapper

        public override void RegisterBluetoothLeClasses(ContainerBuilder containerBuilder)
        {
            _bluetoothLeBootstrapper.RegisterBluetoothLeClasses(containerBuilder);
        }

        /// <summary>
        /// As in InitializeFoundationDatabase, the arguments are replaced, so the Bluetooth LE
        /// tables go into the same galnenix.db file.
        /// </summary>
        public override void InitializeBluetoothLeDatabase(SQLite.Net.Interop.ISQLitePlatform sqLitePlatform, string dbPath = null)
        {
            AppData.DbPath = Path.Combine(Environment.GetFolderPath(System.Environment.SpecialFolder.Personal), "galnenix.db");
            AppData.SqLitePlatform = new SQLite.Net.Platform.XamarinAndroid.SQLitePlatformAndroid();
            _bluetoothLeBootstrapper.InitializeBluetoothLeDatabase(AppData.SqLitePlatform, AppData.DbPath);
        }

        #endregion
    }
}
