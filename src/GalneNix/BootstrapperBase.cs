/*
 * Gathers the app's dependency-injection setup and startup order into one abstract base. The
 * concrete platform class supplies the abstract database, logging, localization and
 * module-registration steps, while this class fixes the sequence in Run. Run first fills the
 * shared Autofac builder from the Foundation, BluetoothLE and Acoustic modules and then from the
 * app itself. After that it initializes the Foundation layer, both module databases and the
 * Foundation managers. The private Register methods group the app's own services, backend
 * services, view models and device program and preset services. Each group chooses singleton or
 * per-resolve lifetimes per service.
 */
using Acoustic.Core.BusinessLayer.Bootstrapper;

using Autofac;

using BluetoothLE.Core.BusinessLayer.Bootstrapper;

using Foundation.Core.BusinessLayer.Bootstrapper;
using Foundation.Core.BusinessLayer.Configuration;

using GalneNix.Factories;
using GalneNix.Models.Backend;
using GalneNix.Repositories;
using GalneNix.Services;
using GalneNix.Services.Backend;
using GalneNix.Services.Interfaces;
using GalneNix.Services.RemoteFitting;
using GalneNix.ViewModels;
using GalneNix.ViewModels.Debugging;

using DORVINIX.SAT.Fitting.DeviceAccess.CloudProMobile.Options;
using DORVINIX.SAT.Fitting.DeviceAccess.CloudProMobile.PublicServices;

using SQLite.Net.Interop;

namespace GalneNix
{
    /// <summary>
    /// Implements all three module bootstrapper contracts, so one concrete instance can serve as
    /// the Foundation, BluetoothLE and Acoustic bootstrapper. Only Run and the app registrations
    /// have bodies here; every other step is abstract and must be overridden.
    /// </summary>
    public abstract class BootstrapperBase : IFoundationBootstrapper,
                                   IBluetoothLeBootstrapper,
                                   IAcousticBootstrapper
    {
        /// <summary>
        /// Only a bare file name with no directory; InitializeFoundationDatabase and
        /// InitializeBluetoothLeDatabase take their path separately through dbPath.
        /// </summary>
        public const string DatabaseFileName = "galnenix.db";

        /// <summary>
        /// Only a bare file name; InitializeFoundationLayer receives the log location separately
        /// through logFilePath.
        /// </summary>
        public const string LogFileName = "MyHearingLogFile.log";

        #region Services registration

        /// <summary>
        /// Run calls this on the shared builder after the Foundation and BluetoothLE registrations
        /// and before the app's own registrations.
        /// </summary>
        public abstract void RegisterAcousticClasses(ContainerBuilder containerBuilder);

        /// <summary>
        /// Called as the last step of RegisterAppClasses. It therefore runs during registration,
        /// before InitializeFoundationDatabase and InitializeBluetoothLeDatabase.
        /// </summary>
        public abstract void InitializeAppDatabase();

        /// <summary>
        /// Registers the services of the Foundation module.
        /// </summary>
        /// <param name="containerBuilder">Containerbuilder, to register Objects to.</param>
        public abstract void RegisterFoundationClasses(ContainerBuilder containerBuilder);

        #endregion

        #region initialize modul layers

        /// <summary>
        /// Initializes all services from Foundation/Tools, which need to be initialized.
        /// </summary>
        /// <param name="applicationName"></param>
        /// <param name="applicationBrand"></param>
        /// <param name="alphaBuild"></param>
        /// <param name="context"></param>
        /// <param name="logFilePath"> </param>
        public abstract void InitializeFoundationLayer(
            EnumApplication applicationName,
            EnumBrand applicationBrand,
            bool alphaBuild,
            string logFilePath = null,
            object context = null);

        /// <summary>
        /// Initializes the local Foundation-Database.
        /// </summary>
        /// <param name="sqLitePlatform">The platform which will be used for the Database. Must be set on Android.</param>
        /// <param name="dbPath">The database path. Must be set on Android.</param>
        public abstract void InitializeFoundationDatabase(
            ISQLitePlatform sqLitePlatform,
            string dbPath = null);

        /// <summary>
        /// Initializes all services from Foundation, which need to be initialized after Database.
        /// </summary>
        public abstract void InitializeFoundationManagers();

        /// <summary>
        /// Initializes the Logger
        /// </summary>
        public abstract void InitializeLogger();

        /// <summary>
        /// Initializes the basic localization for the app.
        /// Must be called before any service needs to know the localization.
        /// </summary>
        /// <param name="initLanguage">Language to setup.</param>
        public abstract void ConfigureLocalization(EnumLanguage initLanguage = default(EnumLanguage));
        #endregion

        /// <summary>
        /// Run does not call this, nor InitializeLogger or ConfigureLocalization, so none of them
        /// is part of that fixed startup sequence.
        /// </summary>
        public abstract void StartServerBackendCheck();

        #region BluetoothLE Classes Registration

        /// <summary>
        /// Run calls this second, on the same builder that RegisterFoundationClasses has just
        /// filled.
        /// </summary>
        public abstract void RegisterBluetoothLeClasses(ContainerBuilder containerBuilder);

        /// <summary>
        /// Run passes only a null platform, so dbPath keeps its null default and both choices are
        /// left to the override.
        /// </summary>
        public abstract void InitializeBluetoothLeDatabase(
            ISQLitePlatform sqLitePlatform,
            string dbPath = null);
        #endregion

        /// <summary>
        /// Registration comes entirely before initialization, so every module's types are on the
        /// builder before any layer starts. Module order also matters: for a service registered
        /// more than once, Autofac resolves the last registration by default. The app classes come
        /// last, so they take precedence over module registrations of the same service.
        /// </summary>
        public void Run()
        {
            // All four calls share the static AutofacContainer.ContainerBuilder, so their
            // registrations end up in one container.
            RegisterFoundationClasses(AutofacContainer.ContainerBuilder);
            RegisterBluetoothLeClasses(AutofacContainer.ContainerBuilder);
            RegisterAcousticClasses(AutofacContainer.ContainerBuilder);
            // Because RegisterAppClasses is virtual, a subclass can change the app registrations.
            // Its InitializeAppDatabase step also runs here, ahead of the layer initialization
            // below.
            RegisterAppClasses(AutofacContainer.ContainerBuilder);
            // Always starts as GalneNix with the default brand and the alpha flag set to true;
            // no log file path or context is passed, so the concrete bootstrapper's defaults
            // apply.
            InitializeFoundationLayer(EnumApplication.GalneNix, default(EnumBrand), true);
            // The Foundation database is initialized after the Foundation layer and before the
            // managers. The summary of InitializeFoundationManagers requires this order, because
            // those managers must start after the database.
            InitializeFoundationDatabase(null);
            InitializeBluetoothLeDatabase(null);
            // Runs last, once both the Foundation and BluetoothLE databases have been initialized.
            InitializeFoundationManagers();
        }

        /// <summary>
        /// Registers the groups in a fixed order and then initializes the app database. The order
        /// only matters where two groups register the same service, because Autofac's last
        /// registration wins.
        /// </summary>
        public virtual void RegisterAppClasses(ContainerBuilder containerBuilder)
        {
            RegisterDataServices(containerBuilder);
            RegisterBackendServices(containerBuilder);
            RegisterMiscServices(containerBuilder);
            RegisterNavigationServices(containerBuilder);
            RegisterToolsServices(containerBuilder);
            RegisterViewModels(containerBuilder);
            RegisterBluetoothServices(containerBuilder);
            InitializeAppDatabase();
        }

        /// <summary>
        /// Registers localization, command factory, resource, UI-thread and command-execution
        /// services. Each one is a singleton, so the whole app shares one instance of each.
        /// </summary>
        private void RegisterToolsServices(ContainerBuilder containerBuilder)
        {
            containerBuilder.RegisterType<LocalizationService>()
                      .As<ILocalizationService>()
                      .SingleInstance();
            // The command factory is bound to the command factory interface from the MVVM library
            // rather than to an app-defined one.
            containerBuilder.RegisterType<FormsCommandFactoryService>()
                               .As<Telravio.Core.MVVM.Services.ICommandFactoryService>()
                               .SingleInstance();

            containerBuilder.RegisterType<ResourceFileService>()
                      .As<IResourceFileService>()
                      .SingleInstance();

            containerBuilder.RegisterType<FormsUiThreadProviderService>()
                      .As<IUiThreadProviderService>()
                      .SingleInstance();
            
            containerBuilder.RegisterType<Telravio.Core.Services.CommandExecutionService>().As<Telravio.Core.Services.ICommandExecutionService>().SingleInstance();
        }

        /// <summary>
        /// Both wrappers are singletons exposed under two interfaces. Autofac gives every interface
        /// of one registration the same instance, so the app interface and the library navigation
        /// interface reach the same object. The navigation service is closed over the MVVM base
        /// type and Xamarin.Forms.Page, the same two types that the platform navigation interface
        /// uses in the opposite order.
        /// </summary>
        private void RegisterNavigationServices(ContainerBuilder containerBuilder)
        {
            // INavigationEventService
            containerBuilder.RegisterType<FormsNavigationEventWrapper>()
                            .As<IFormsNavigationEventWrapper>()
                            .As<Telravio.Core.Navigation.IPlatformNavigationEventProvider>()
                            .SingleInstance();

            // IPlatformNavigation
            containerBuilder.RegisterType<FormsNavigationWrapper>()
                      .As<IPlatformNavigationProvider>()
                      .As<Telravio.Core.Navigation.IPlatformNavigation<Xamarin.Forms.Page, Telravio.Core.MVVM.PropertyChangedHandlerBase>>()
                      .SingleInstance();

            // INavigationService
            containerBuilder.RegisterType<Telravio.Core.Navigation.NavigationService<Telravio.Core.MVVM.PropertyChangedHandlerBase, Xamarin.Forms.Page>>()
                            .As<Telravio.Core.Navigation.INavigationService<Telravio.Core.MVVM.PropertyChangedHandlerBase>>()
                            .SingleInstance();
        }

        /// <summary>
        /// Registers general app services. Registrations without SingleInstance use Autofac's
        /// default lifetime, which creates a new instance on every resolve. In this method those
        /// are user storage, serialization, data, credential, date-time, satisfaction notification
        /// and speaker status services.
        /// </summary>
        private void RegisterMiscServices(ContainerBuilder containerBuilder)
        {
            containerBuilder.RegisterType<UserStorageService>()
                      .As<IUserStorageService>();

            containerBuilder.RegisterType<SerializationService>()
                      .As<ISerializationService>();

            // Any resolve of IDataService gets MockDataService.
            containerBuilder.RegisterType<MockDataService>()
                                  .As<IDataService>();

            containerBuilder.RegisterType<CredentialService>()
                .As<ICredentialService>();

            containerBuilder.RegisterType<QuizService>().As<IQuizService>().SingleInstance();

            containerBuilder.RegisterType<DateTimeService>()
                            .As<IDateTimeService>();

            containerBuilder.RegisterType<InAppNotificationService>()
                            .As<IInAppNotificationService>()
                            .SingleInstance();
            containerBuilder.RegisterType<BonusLessonService>()
                             .As<IBonusLessonService>()
                             .SingleInstance();

            // Unlike the other notification services next to it, this one has no SingleInstance,
            // so each consumer gets its own instance.
            containerBuilder.RegisterType<SatisfactionNotificationService>().As<ISatisfactionNotificationService>();

            containerBuilder.RegisterType<PushNotificationService>().As<IPushNotificationService>().SingleInstance();

            containerBuilder.RegisterType<UserService>().As<IUserService>().SingleInstance();

            containerBuilder.RegisterType<HearingDeviceService>().As<IHearingDeviceService>().SingleInstance();

            containerBuilder.RegisterType<AppConfigurationService>().As<IAppConfigurationService>().SingleInstance();

            containerBuilder.RegisterType<AppConnectivityService>().As<IAppConnectivityService>().SingleInstance();

            containerBuilder.RegisterType<TimerService>().As<ITimerService>().SingleInstance();

            containerBuilder.RegisterType<JourneyDataService>().As<IJourneyDataService>().SingleInstance();

            containerBuilder.RegisterType<JourneyAchievementsService>().As<IJourneyAchievementsService>().SingleInstance();

            containerBuilder.RegisterType<SatisfactionDataService>().As<ISatisfactionDataService>().SingleInstance();

            containerBuilder.RegisterType<ProgramDataService>().As<IProgramDataService>().SingleInstance();

            containerBuilder.RegisterType<PresetDataService>().As<IPresetDataService>().SingleInstance();

            containerBuilder.RegisterType<SettingsInteractionDataService>().As<ISettingsInteractionDataService>().SingleInstance();

            containerBuilder.RegisterType<CustomerService>().As<ICustomerService>().SingleInstance();

            containerBuilder.RegisterType<EmployeeService>().As<IEmployeeService>().SingleInstance();

            containerBuilder.RegisterType<JourneyService>().As<IJourneyService>().SingleInstance();

            containerBuilder.RegisterType<BrandService>().As<IBrandService>().SingleInstance();

            containerBuilder.RegisterType<SettingsService>().As<ISettingsService>().SingleInstance();

            containerBuilder.RegisterType<LifeCycleService>().As<ILifeCycleService>().SingleInstance();

            containerBuilder.RegisterType<UserTrackingAndFilteringService>().As<IUserTrackingAndFilteringService>().SingleInstance();

            // Bound to the notifier interface of the audio library, with the default lifetime of
            // one instance per resolve.
            containerBuilder.RegisterType<Telravio.Mobile.Audio.Services.SpeakerStatusNotifierService>()
                            .As<Telravio.Mobile.Audio.Services.ISpeakerStatusChangedNotifier>();

            // One shared LogRepository is bound to the logging library's repository interface.
            containerBuilder.RegisterType<LogRepository>()
                      .As<Telravio.Core.Logging.ILogRepository>()
                      .SingleInstance();

            containerBuilder.RegisterType<MotionSensorService>()
                            .As<IMotionSensorService>()
                            .SingleInstance();

            containerBuilder.RegisterType<RemoteFittingService>()
                            .As<IRemoteFittingService>()
                            .SingleInstance();

            containerBuilder.RegisterType<CloudProgrammerService>().As<ICloudProgrammerService>()
                            .SingleInstance();

            // The options class is registered as its own type, so consumers ask for
            // CloudProgrammerOptions directly. SingleInstance gives all of them one shared options
            // object.
            containerBuilder.RegisterType<CloudProgrammerOptions>().As<CloudProgrammerOptions>()
                            .SingleInstance();
        }

        /// <summary>
        /// The data logging service, its backend service and its repository are all singletons, so
        /// each keeps one instance across the app.
        /// </summary>
        private void RegisterBluetoothServices(ContainerBuilder containerBuilder)
        {
            containerBuilder.RegisterType<DataLoggingService>().As<IDataLoggingService>().SingleInstance();

            containerBuilder.RegisterType<DataLoggingBackendService>().As<IDataLoggingBackendService>().SingleInstance();

            containerBuilder.RegisterType<DataLoggingRepository>().As<IDataLoggingRepository>()
                            .SingleInstance();
        }

        /// <summary>
        /// View models are registered as their own concrete types without SingleInstance. Each
        /// resolve therefore builds a fresh view model with its dependencies injected, and no page
        /// state carries over between navigations.
        /// </summary>
        private void RegisterViewModels(ContainerBuilder containerBuilder)
        {
            containerBuilder.RegisterType<ChatViewModel>();
            containerBuilder.RegisterType<DeviceViewModel>();
            containerBuilder.RegisterType<AudiologistViewModel>();
            containerBuilder.RegisterType<MoreInfoPageViewModel>();
            containerBuilder.RegisterType<ConnectHCPViewModel>();
            containerBuilder.RegisterType<HearingSuccessViewModel>();
            containerBuilder.RegisterType<HearingLessonDetailViewModel>();
            containerBuilder.RegisterType<HearingSuccessesDetailViewModel>();
            containerBuilder.RegisterType<ModuleDetailViewModel>();
            containerBuilder.RegisterType<QuestionViewModel>();
            containerBuilder.RegisterType<NavigationDrawerViewModel>();
            containerBuilder.RegisterType<UserGuideViewModel>();
            containerBuilder.RegisterType<SettingsPageViewModel>();
            containerBuilder.RegisterType<BluetoothSettingsPageViewModel>();
            containerBuilder.RegisterType<LegalInfoPageViewModel>();
            containerBuilder.RegisterType<OnBoardingPageViewModel>();
            containerBuilder.RegisterType<GenericContentViewModel>();
            containerBuilder.RegisterType<DebugEducationalLessonViewModel>();
            containerBuilder.RegisterType<TermsAndConditionViewModel>();
            containerBuilder.RegisterType<CleaningTipsViewModel>();
            containerBuilder.RegisterType<SpatialConfiguratorViewModel>();
            containerBuilder.RegisterType<RemoteFittingViewModel>();
            containerBuilder.RegisterType<PairingProcessViewModel>();
            containerBuilder.RegisterType<TVBoxViewModel>();
            containerBuilder.RegisterType<AdvancedViewModel>();
            containerBuilder.RegisterType<PresetDetailViewModel>();
            containerBuilder.RegisterType<SpatialConfiguratorPageViewModel>();
            containerBuilder.RegisterType<UpdateViewModel>();
            containerBuilder.RegisterType<SplashScreenViewModel>();
            containerBuilder.RegisterType<DailySatisfactionInterstitialViewModel>();
            containerBuilder.RegisterType<ConsentViewModel>();
            containerBuilder.RegisterType<BandEqualizerInterstitalViewModel>();
            containerBuilder.RegisterType<HearingStatisticsViewModel>();
            containerBuilder.RegisterType<SoundExposureStatisticsViewModel>();
            containerBuilder.RegisterType<DebugViewModel>();
            containerBuilder.RegisterType<ToneGeneratorViewModel>();
            containerBuilder.RegisterType<DebugBluetoothActiveProgramInfoFitbitViewModel>();
            containerBuilder.RegisterType<BluetoothInstructionsViewModel>();
            containerBuilder.RegisterType<IceLinkVideoCallViewModel>();
            containerBuilder.RegisterType<BLEPairingProcessViewModel>();
        }

        /// <summary>
        /// Every local data service and repository here is a singleton except
        /// LocalDataStorageService, which gets a new instance per resolve.
        /// </summary>
        private void RegisterDataServices(ContainerBuilder containerBuilder)
        {
            containerBuilder.RegisterType<UpdateBackendDataService>().As<IUpdateBackendDataService>().SingleInstance();

            containerBuilder.RegisterType<JourneyLocalDataService>().As<IJourneyLocalDataService>().SingleInstance();

            containerBuilder.RegisterType<InteractionLocalDataService>().As<IInteractionLocalDataService>().SingleInstance();

            containerBuilder.RegisterType<LessonLocalDataService>().As<ILessonDataService>().SingleInstance();

            // This one has no SingleInstance, so callers do not share one instance.
            containerBuilder.RegisterType<LocalDataStorageService>().As<ILocalDataStorageService>();

            containerBuilder.RegisterType<RemoteFittingDataService>().As<IRemoteFittingDataService>().SingleInstance();

            containerBuilder.RegisterType<ChatRepository>().As<IChatRepository>().SingleInstance();

            containerBuilder.RegisterType<ConfigurationRepository>().As<IConfigurationRepository>().SingleInstance();
        }

        /// <summary>
        /// Most backend services use the default per-resolve lifetime, so each consumer gets its
        /// own instance. Only the device token and user data backend services are singletons. The
        /// program and preset registrations are added at the end through two helper methods.
        /// </summary>
        private void RegisterBackendServices(ContainerBuilder containerBuilder)
        {
            containerBuilder.RegisterType<JourneyBackendService>().As<IJourneyBackendService>();
            containerBuilder.RegisterType<AuthBackendService>().As<IAuthBackendService>();
            containerBuilder.RegisterType<BackendService>().As<IBackendService>();
            containerBuilder.RegisterType<BackendUrlService>().As<IBackendUrlService>();
            containerBuilder.RegisterType<QuestionBackendService>().As<IQuestionBackendService>();
            containerBuilder.RegisterType<ModelBackendService>().As<IModelBackendService>();
            containerBuilder.RegisterType<DeviceTokenRegisterService>().As<IDeviceTokenRegisterService>().SingleInstance();
            containerBuilder.RegisterType<SubmitQuizResultService>().As<ISubmitQuizResultService>();
            containerBuilder.RegisterType<InteractionBackendService>().As<IInteractionsBackendService>();
            containerBuilder.RegisterType<UserDataBackendService>().As<IUserDataBackendService>().SingleInstance();
            containerBuilder.RegisterType<LessonBackendService>().As<ILessonBackendService>();
            RegisterDeviceProgramServices(containerBuilder);
            RegisterDevicePresetServices(containerBuilder);
        }

        /// <summary>
        /// Registers the Services, necessary to manipulate the Device Programs.
        /// Used BE Belos are generic. 
        /// </summary>
        /// <param name="containerBuilder">Containerbuilder, to register Objects to.</param>
        private void RegisterDeviceProgramServices(ContainerBuilder containerBuilder)
        {
            // The factory, data service and program service are all closed over Program from the
            // backend models. The program service itself is exposed only through the non-generic
            // IDeviceProgramService.
            containerBuilder.RegisterType<DeviceProgramForProgramFactory>()
                            .As<IDeviceProgramFactory<Program>>().SingleInstance();

            containerBuilder.RegisterType<DeviceProgramDataService>()
                            .As<IDeviceProgramDataService<Program>>().SingleInstance();

            containerBuilder.RegisterType<DeviceProgramService<Program>>()
                            .As<IDeviceProgramService>().SingleInstance();
            containerBuilder.RegisterType<DeviceProgramLocalDataService>().As<IDeviceProgramLocalDataService>().SingleInstance();
        }

        /// <summary>
        /// Registers the Services, necessary to manipulate the Device Presets.
        /// Used BE Belos are generic.
        /// </summary>
        /// <param name="containerBuilder">Containerbuilder, to register Objects to.</param>
        private void RegisterDevicePresetServices(ContainerBuilder containerBuilder)
        {
            // Same pattern as the program registrations, with two type arguments: Preset, for
            // received presets, and PresetSend, for outgoing ones. SettingInteraction also appears
            // as a type argument of the factory and the service.
            containerBuilder.RegisterType<DevicePresetFactory>()
                            .As<IDevicePresetFactory<Preset, Models.SettingInteraction>>().SingleInstance();
            containerBuilder.RegisterType<DevicePresetSendFactory>()
                            .As<IDevicePresetSendFactory<PresetSend>>().SingleInstance();
            containerBuilder.RegisterType<DevicePresetDataService>()
                                          .As<IDevicePresetDataService<Preset>>().SingleInstance();

            containerBuilder.RegisterType<DevicePresetSendDataService>()
                            .As<IDevicePresetSendDataService<PresetSend>>().SingleInstance();

            // Consumers see only the non-generic IDevicePresetService. The three closed type
            // arguments must match those on the factory and data service registrations above.
            containerBuilder.RegisterType<DevicePresetService<Preset, PresetSend, Models.SettingInteraction>>()
                            .As<IDevicePresetService>().SingleInstance();
            containerBuilder.RegisterType<DevicePresetLocalDataService>()
                            .As<IDevicePresetLocalDataService>().SingleInstance();
        }
    }
}
