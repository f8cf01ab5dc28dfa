/*
 * Builds the app's Autofac dependency container and then boots the shared layers that the app sits
 * on. CreateContainer fills the builder exposed by AutofacContainer, builds it and stores the
 * result in AutofacContainer.IoCContainer. UpdateContainer registers the same set again into a
 * fresh builder and merges it into that stored container. After either step it runs the bootstrap
 * sequence and installs the log output. The foundation, Bluetooth LE and acoustic parts, plus
 * every initialization step, are abstract, so a platform subclass supplies them while this class
 * fixes the registration order and the boot order.
 */
using Acoustic.Core.BusinessLayer.Bootstrapper;
using Acoustic.Core.BusinessLayer.Configuration.Interfaces;
using Telravio.Core.Logging;
using Telravio.Core.MVVM;
using Telravio.Core.MVVM.Services;
using Telravio.Core.Navigation;
using Telravio.Core.Notifications.ViewModels;
using Telravio.Core.Services;
using Telravio.Mobile.Audio.Services;
using Autofac;
using BluetoothLE.Core.BusinessLayer.Bootstrapper;
using BluetoothLE.Core.BusinessLayer.Communication;
using BluetoothLE.Core.BusinessLayer.Configuration;
using BluetoothLE.Core.BusinessLayer.Fb4H;
using Foundation.Core.BusinessLayer.Bootstrapper;
using Foundation.Core.BusinessLayer.CommandProcessor;
using Foundation.Core.BusinessLayer.Configuration;
using GalneNix.ApplicationLayer.BluetoothLE;
using GalneNix.Builder;
using GalneNix.Factories;
using GalneNix.Models;
using GalneNix.Models.Backend;
using GalneNix.Repositories;
using GalneNix.Services;
using GalneNix.Services.Backend;
using GalneNix.Services.Bluetooth;
using GalneNix.Services.Interfaces;
using GalneNix.Services.RemoteFitting;
using GalneNix.VideoCall.Services;
using GalneNix.ViewModels;
using GalneNix.ViewModels.Debugging;
using DORVINIX.SAT.Fitting.DeviceAccess.CloudProMobile.Options;
using DORVINIX.SAT.Fitting.DeviceAccess.CloudProMobile.PublicServices;
using Telecare.VideoCall.BusinessLayer;
using Xamarin.Forms;

namespace GalneNix
{
    /// <summary>
    /// Implements the three layer bootstrapper interfaces largely through the abstract members at
    /// the end of the class. A concrete subclass therefore serves as the bootstrapper for the
    /// foundation, Bluetooth LE and acoustic layers at once.
    /// </summary>
    public abstract class AppSetup : IFoundationBootstrapper, IAcousticBootstrapper, IBluetoothLeBootstrapper
    {
        /// <summary>
        /// This class neither assigns nor reads these three references, so setting them up and
        /// using them is left to subclasses.
        /// </summary>
        protected IAcousticBootstrapper _acousticBootstrapper;
        protected IBluetoothLeBootstrapper _bluetoothLeBootstrapper;
        protected IFoundationBootstrapper _foundationBootstrapper;
  
        /// <summary>
        /// Exposes the builder held by AutofacContainer rather than a new one, so registrations
        /// made here land in that shared builder.
        /// </summary>
        public ContainerBuilder ContainerBuilder => AutofacContainer.ContainerBuilder;

        /// <summary>
        /// Call this first. UpdateContainer writes into the container this method stores. Autofac
        /// allows Build or Update only once per ContainerBuilder, so a second call fails unless
        /// AutofacContainer.ContainerBuilder hands back a fresh builder.
        /// </summary>
        public IContainer CreateContainer()
        {
            ContainerBuilder containerBuilder = ContainerBuilder;
            this.RegisterDependencies(containerBuilder);

            // The container is published before the bootstrap steps run, so anything those
            // overrides resolve through AutofacContainer.IoCContainer is already registered.
            AutofacContainer.IoCContainer = containerBuilder.Build();

            this.BootstrapFoundations();
            this.SetupLog();

            return AutofacContainer.IoCContainer;
        }

        /// <summary>
        /// Re-runs every registration against a new builder and merges it into the existing
        /// container. In Autofac the most recent registration of a service wins, so these
        /// registrations take precedence over those from CreateContainer. The bootstrap sequence
        /// and log setup then run a second time.
        /// </summary>
        public IContainer UpdateContainer()
        {
            ContainerBuilder containerBuilder = new ContainerBuilder();
            this.RegisterDependencies(containerBuilder);
            containerBuilder.Update(AutofacContainer.IoCContainer);

            this.BootstrapFoundations();
            this.SetupLog();

            return AutofacContainer.IoCContainer;
        }

        /// <summary>
        /// Points the log output at the write-log bridge service. It is called after the bootstrap
        /// steps in both container paths, so each build or update installs it again.
        /// </summary>
        private void SetupLog()
        {
            Log log = new Log();
            log.Output = new Services.WriteLogBridgeService();
        }

        /// <summary>
        /// Order matters here. IntiailizeBootstrapper runs before any registration, so whatever it
        /// prepares is ready for the Register*Classes overrides. The layer classes are registered
        /// before the app's own services, and Autofac resolves a service to its last registration.
        /// If an app service below uses the same interface as a layer class, the app service is the
        /// one handed out. An override of this method should keep that order or call the base
        /// method.
        /// </summary>
        protected virtual void RegisterDependencies(ContainerBuilder cb)
        {
            IntiailizeBootstrapper();

            RegisterFoundationClasses(cb);
            RegisterBluetoothLeClasses(cb);
            RegisterAcousticClasses(cb);

            RegisterDataServices(cb);
            RegisterBackendServices(cb);
            RegisterMiscServices(cb);
            RegisterNavigationServices(cb);
            RegisterToolsServices(cb);

            RegisterViewModels(cb);

            RegisterBluetoothServices(cb);
            RegisterBuilders(cb);
        }

        /// <summary>
        /// The steps run in a fixed sequence: the foundation layer with the app and brand enums and
        /// alphaBuild true, then both databases, localization, managers, and the backend check
        /// last. Both databases get a null SQLite platform and the default null path, so the
        /// overrides must cope with nulls. ConfigureLocalization takes its default of English.
        /// </summary>
        protected void BootstrapFoundations()
        {
            InitializeFoundationLayer(EnumApplication.GalneNix, EnumBrand.Belverio, true);

            this.InitializeFoundationDatabase(null);
            this.InitializeBluetoothLeDatabase(null);

            this.ConfigureLocalization();

            this.InitializeFoundationManagers();

            this.StartServerBackendCheck();
        }

        /// <summary>
        /// Every tool service is a single instance, so for example all callers share one UI-thread
        /// provider and one command execution service for the container's lifetime.
        /// </summary>
        static void RegisterToolsServices(ContainerBuilder cb)
        {
            cb.RegisterType<LocalizationService>().As<ILocalizationService>().SingleInstance();

            cb.RegisterType<FormsCommandFactoryService>().As<ICommandFactoryService>().SingleInstance();

            cb.RegisterType<ResourceFileService>().As<IResourceFileService>().SingleInstance();

            cb.RegisterType<FormsUiThreadProviderService>().As<IUiThreadProviderService>().SingleInstance();

            cb.RegisterType<CommandExecutionService>().As<ICommandExecutionService>().SingleInstance();
        }

        /// <summary>
        /// One registration is exposed under two interfaces with SingleInstance. Resolving either
        /// interface returns the same wrapper object, so navigation events and navigation calls go
        /// through one shared instance.
        /// </summary>
        static void RegisterNavigationServices(ContainerBuilder cb)
        {
            cb.RegisterType<FormsNavigationEventWrapper>()
              .As<IFormsNavigationEventWrapper>().As<IPlatformNavigationEventProvider>().SingleInstance();

            cb.RegisterType<FormsNavigationWrapper>()
              .As<IPlatformNavigationProvider>().As<IPlatformNavigation<Page, PropertyChangedHandlerBase>>()
              .SingleInstance();
        }

        /// <summary>
        /// Lifetimes are mixed. Seven registrations here have no SingleInstance and give a new
        /// object on every resolve: user storage, serialization, the mock data service,
        /// credentials, date-time, satisfaction notifications and the speaker status notifier. All
        /// the others are shared for the container's lifetime.
        /// </summary>
        static void RegisterMiscServices(ContainerBuilder cb)
        {
            cb.RegisterType<UserStorageService>().As<IUserStorageService>();

            cb.RegisterType<SerializationService>().As<ISerializationService>();

            cb.RegisterType<MockDataService>().As<IDataService>();

            cb.RegisterType<CredentialService>().As<ICredentialService>();

            cb.RegisterType<QuizService>().As<IQuizService>().SingleInstance();

            cb.RegisterType<LessonsQuizService>().As<ILessonsQuizService>().SingleInstance();

            cb.RegisterType<DateTimeService>().As<IDateTimeService>();

            cb.RegisterType<InAppNotificationService>().As<IInAppNotificationService>().SingleInstance();

            cb.RegisterType<BonusLessonService>().As<IBonusLessonService>().SingleInstance();

            cb.RegisterType<SatisfactionNotificationService>().As<ISatisfactionNotificationService>();

            cb.RegisterType<PushNotificationService>().As<IPushNotificationService>().SingleInstance();

            cb.RegisterType<UserService>().As<IUserService>().SingleInstance();

            cb.RegisterType<HearingDeviceService>().As<IHearingDeviceService>().SingleInstance();

            cb.RegisterType<AppConfigurationService>().As<IAppConfigurationService>().SingleInstance();

            cb.RegisterType<AppConnectivityService>().As<IAppConnectivityService>().SingleInstance();

            cb.RegisterType<TimerService>().As<ITimerService>().SingleInstance();

            cb.RegisterType<JourneyDataService>().As<IJourneyDataService>().SingleInstance();

            cb.RegisterType<JourneyAchievementsService>().As<IJourneyAchievementsService>().SingleInstance();

            cb.RegisterType<SatisfactionDataService>().As<ISatisfactionDataService>().SingleInstance();

            cb.RegisterType<ProgramDataService>().As<IProgramDataService>().SingleInstance();

            cb.RegisterType<PresetDataService>().As<IPresetDataService>().SingleInstance();

            cb.RegisterType<SettingsInteractionDataService>().As<ISettingsInteractionDataService>().SingleInstance();

            cb.RegisterType<CustomerService>().As<ICustomerService>().SingleInstance();

            cb.RegisterType<EmployeeService>().As<IEmployeeService>().SingleInstance();

            cb.RegisterType<JourneyService>().As<IJourneyService>().SingleInstance();

            cb.RegisterType<BrandService>().As<IBrandService>().SingleInstance();

            cb.RegisterType<SettingsService>().As<ISettingsService>().SingleInstance();

            cb.RegisterType<LifeCycleService>().As<ILifeCycleService>().SingleInstance();

            cb.RegisterType<UserTrackingAndFilteringService>().As<IUserTrackingAndFilteringService>().SingleInstance();

            // Both names are written out in full, so the audio speaker-status types are used
            // whatever other imported namespaces contain.
            cb.RegisterType<Telravio.Mobile.Audio.Services.SpeakerStatusNotifierService>().As<Telravio.Mobile.Audio.Services.ISpeakerStatusChangedNotifier>();

            cb.RegisterType<LogRepository>()
                .As<ILogRepository>()
                .SingleInstance();

            cb.RegisterType<QuestionRepository>()
              .As<IQuestionRepository>()
              .SingleInstance();

            cb.RegisterType<MotionSensorService>()
              .As<IMotionSensorService>()
              .SingleInstance();

            // The interface is fully qualified to pick GalneNix's IRemoteFittingService. Another
            // namespace imported above may declare a type with the same name.
            cb.RegisterType<RemoteFittingService>()
              .As<GalneNix.Services.Interfaces.IRemoteFittingService>()
              .SingleInstance();

            // The cloud programmer service and its options are both single instances, so every
            // component that takes CloudProgrammerOptions gets the same options object.
            cb.RegisterType<CloudProgrammerService>()
              .As<ICloudProgrammerService>()
              .SingleInstance();

            // As<CloudProgrammerOptions>() exposes the type only as itself, which is the same
            // thing a bare RegisterType would do.
            cb.RegisterType<CloudProgrammerOptions>()
              .As<CloudProgrammerOptions>()
              .SingleInstance();

            cb.RegisterType<VideoRemoteFittingComponent>()
                .As<IVideoRemoteFittingComponent>()
                .SingleInstance();

            cb.RegisterType<VoIPCallService>()
              .As<IVoIPCallService>()
              .SingleInstance();
            
            cb.RegisterType<HiActivityIndicatorService>().As<IHiActivityIndicatorService>().SingleInstance();
            
            // The MyHearing.Core namespace is not imported, so both the type and its interface are
            // given in full.
            cb.RegisterType<MyHearing.Core.DeviceAccess>().As<MyHearing.Core.IDeviceAccess>().SingleInstance();

            cb.RegisterType<CommandProcessorCallback>()
                .As<ICommandProcessorCallback>()
                .SingleInstance();

            // This registration and the satisfaction and sound-balance ones below have no As
            // clause. They can only be resolved by their concrete class, never by an interface.
            cb.RegisterType<CommandProcessingStatusHandler>()
              .SingleInstance();

            cb.RegisterType<HiCommunicationNotifier>()
              .As<IHiCommunicationNotifier>()
              .SingleInstance();

            cb.RegisterType<SatisfactionTriggerHourService>()
               .SingleInstance();
            
            cb.RegisterType<SatisfactionMetaDataService>()
              .SingleInstance();
            
            cb.RegisterType<SoundBalanceUtils>()
              .SingleInstance();

            cb.RegisterType<PrefittingQuizPreparationService>()
                .As<IPrefittingQuizPreparationService>()
                .SingleInstance();
        }

        /// <summary>
        /// Every registration here is a single instance, so each callback and its handler are one
        /// shared object apiece. Because these come after RegisterBluetoothLeClasses, they win over
        /// any layer registration for the same interface.
        /// </summary>
        static void RegisterBluetoothServices(ContainerBuilder cb)
        {
            cb.RegisterType<DataLoggingService>()
              .As<IDataLoggingService>()
              .SingleInstance();

            cb.RegisterType<DataLoggingBackendService>()
              .As<IDataLoggingBackendService>()
              .SingleInstance();

            cb.RegisterType<DataLoggingRepository>()
              .As<IDataLoggingRepository>()
              .SingleInstance();

            cb.RegisterType<BleNotificationCallback>()
                .As<IBleNotificationCallback>()
                .SingleInstance();

            cb.RegisterType<BleNotificationCallbackHandler>()
                .As<IBleNotificationCallbackHandler>()
                .SingleInstance();

            cb.RegisterType<Fb4HNewDataCallback>()
                .As<IFb4HNewDataCallback>()
                .SingleInstance();

            cb.RegisterType<Fb4HNewDataCallbackHandler>()
                .As<IFb4HNewDataCallbackHandler>()
                .SingleInstance();

            cb.RegisterType<BleConnectionCallback>()
                .As<IBleConnectionCallback>()
                .SingleInstance();

            cb.RegisterType<BleConnectionCallbackHandler>()
                .As<IBleConnectionCallbackHandler>()
                .SingleInstance();

            cb.RegisterType<BluetoothDeviceInformationService>()
                .As<IBluetoothDeviceInformationService>()
                .SingleInstance();

            cb.RegisterType<BluetoothBondingService>()
                .As<IBluetoothBondingService>()
                .SingleInstance();

            cb.RegisterType<BluetoothProgrammingService>()
                .As<IBluetoothProgrammingService>()
                .SingleInstance();

            cb.RegisterType<BluetoothHiService>()
                .As<IBluetoothHiService>()
                .SingleInstance();
        }

        /// <summary>
        /// Both builders are registered by concrete type with the default per-dependency lifetime,
        /// so each consumer gets its own builder.
        /// </summary>
        void RegisterBuilders(ContainerBuilder cb)
        {
            cb.RegisterType<CenteredNotificationViewModelBuilder>();
            cb.RegisterType<NotificationViewModelGenericBuilder>();
        }


        /// <summary>
        /// View models are registered only by concrete type and without SingleInstance. Every
        /// resolve therefore builds a fresh view model, and pages never share view-model state
        /// through the container.
        /// </summary>
        static void RegisterViewModels(ContainerBuilder cb)
        {
            cb.RegisterType<ChatViewModel>();
            cb.RegisterType<DeviceViewModel>();
            cb.RegisterType<PrefittingHearingAidViewModel>();            
            cb.RegisterType<OtherHearingAidViewModel>();
            cb.RegisterType<PrefittingSurveyIntroViewModel>();            
            cb.RegisterType<AudiologistViewModel>();
            cb.RegisterType<MoreInfoPageViewModel>();
            cb.RegisterType<ConnectHCPViewModel>();
            cb.RegisterType<HearingSuccessViewModel>();
            cb.RegisterType<PrefittingHearingSuccessViewModel>();
            cb.RegisterType<HearingLessonDetailViewModel>();
            cb.RegisterType<HearingSuccessesDetailViewModel>();
            cb.RegisterType<ModuleDetailViewModel>();
            cb.RegisterType<QuestionViewModel>();
            cb.RegisterType<LessonQuizViewModel>();
            cb.RegisterType<NavigationDrawerViewModel>();
            cb.RegisterType<UserGuideViewModel>();
            cb.RegisterType<SettingsPageViewModel>();
            cb.RegisterType<BluetoothSettingsPageViewModel>();
            cb.RegisterType<LegalInfoPageViewModel>();
            cb.RegisterType<OnBoardingPageViewModel>();
            cb.RegisterType<GenericContentViewModel>();
            cb.RegisterType<DebugEducationalLessonViewModel>();
            cb.RegisterType<TermsAndConditionViewModel>();
            cb.RegisterType<CleaningTipsViewModel>();
            cb.RegisterType<SpatialConfiguratorViewModel>();
            cb.RegisterType<RemoteFittingViewModel>();
            cb.RegisterType<PairingProcessViewModel>();
            cb.RegisterType<TVBoxViewModel>();
            cb.RegisterType<AdvancedViewModel>();
            cb.RegisterType<PresetDetailViewModel>();
            cb.RegisterType<SpatialConfiguratorPageViewModel>();
            cb.RegisterType<UpdateViewModel>();
            cb.RegisterType<SplashScreenViewModel>();
            cb.RegisterType<DailySatisfactionInterstitialViewModel>();
            cb.RegisterType<ConsentViewModel>();
            cb.RegisterType<CallForegroundViewModel>();
            cb.RegisterType<BandEqualizerInterstitalViewModel>();
            cb.RegisterType<HearingStatisticsViewModel>();
            cb.RegisterType<SoundExposureStatisticsViewModel>();
            cb.RegisterType<DebugViewModel>();
            cb.RegisterType<ToneGeneratorViewModel>();
            cb.RegisterType<DebugBluetoothViewModel>();
            cb.RegisterType<DebugBluetoothConnectionViewModel>();
            cb.RegisterType<DebugBluetoothHiDetailsViewModel>();
            cb.RegisterType<DebugBluetoothActiveProgramInfoFitbitViewModel>();
            cb.RegisterType<DebugVideoCallViewModel>();
            cb.RegisterType<DebugProgramUpdateViewModel>();
            cb.RegisterType<DebugReconnectHcpViewModel>();
            cb.RegisterType<BluetoothInstructionsViewModel>();
            cb.RegisterType<CenteredNotificationViewModel>();
            cb.RegisterType<IceLinkVideoCallViewModel>();
            cb.RegisterType<PostPrefittingViewModel>();
            cb.RegisterType<PrefittingSurveyCompletedViewModel>();
            cb.RegisterType<PrefittingSurveyAlreadySentViewModel>();
            cb.RegisterType<JourneyModuleSectionViewModel>();
            cb.RegisterType<DebugTriggerPushMessagesViewModel>();
            cb.RegisterType<DeviceVolumeSliderViewModelWrapper>();
            cb.RegisterType<SliderViewModel>();
            cb.RegisterType<CallForegroundViewModel>();
            cb.RegisterType<DiscoveredHiViewModel>();
            cb.RegisterType<BLEPairingProcessViewModel>();
            cb.RegisterType<FirmwareUpdatedPageViewModel>();            
        }

        /// <summary>
        /// Everything here is shared except LocalDataStorageService, which is created anew on each
        /// resolve.
        /// </summary>
        static void RegisterDataServices(ContainerBuilder cb)
        {
            cb.RegisterType<UpdateBackendDataService>().As<IUpdateBackendDataService>().SingleInstance();
            
            cb.RegisterType<JourneyLocalDataService>().As<IJourneyLocalDataService>().SingleInstance();
            
            cb.RegisterType<InteractionLocalDataService>().As<IInteractionLocalDataService>().SingleInstance();
            
            cb.RegisterType<LessonLocalDataService>().As<ILessonDataService>().SingleInstance();

            // Without SingleInstance each consumer gets its own LocalDataStorageService, so any
            // state it holds is not shared between consumers.
            cb.RegisterType<LocalDataStorageService>().As<ILocalDataStorageService>();
            
            cb.RegisterType<RemoteFittingDataService>().As<IRemoteFittingDataService>().SingleInstance();
            
            cb.RegisterType<ChatRepository>()
              .As<IChatRepository>()
              .SingleInstance();

            cb.RegisterType<ConfigurationRepository>()
              .As<IConfigurationRepository>()
              .SingleInstance();

            cb.RegisterType<PrefittingQuizRepository>()
              .As<IPrefittingQuizRepository>()
              .SingleInstance();
        }

        /// <summary>
        /// Most backend services are created per resolve. Only the device-token register, user-data
        /// and prefitting-quiz backend services are single instances. The device program and preset
        /// registrations follow, so they land after the other backend services.
        /// </summary>
        static void RegisterBackendServices(ContainerBuilder cb)
        {
            cb.RegisterType<JourneyBackendService>().As<IJourneyBackendService>();
            cb.RegisterType<AuthBackendService>().As<IAuthBackendService>();
            cb.RegisterType<BackendService>().As<IBackendService>();
            cb.RegisterType<BackendUrlService>().As<IBackendUrlService>();
            cb.RegisterType<QuestionBackendService>().As<IQuestionBackendService>();
            cb.RegisterType<ModelBackendService>().As<IModelBackendService>();
            cb.RegisterType<DeviceTokenRegisterService>().As<IDeviceTokenRegisterService>().SingleInstance();
            cb.RegisterType<SubmitQuizResultService>().As<ISubmitQuizResultService>();
            cb.RegisterType<InteractionBackendService>().As<IInteractionsBackendService>();
            cb.RegisterType<UserDataBackendService>().As<IUserDataBackendService>().SingleInstance();
            cb.RegisterType<LessonBackendService>().As<ILessonBackendService>();
            cb.RegisterType<PrefittingQuizBackendService>().As<IPrefittingQuizBackendService>().SingleInstance();
            RegisterDeviceProgramServices(cb);
            RegisterDevicePresetServices(cb);
        }

        /// <summary>
        /// The Program-closed factory, data service and service are all single instances with the
        /// same type argument. IDeviceProgramService resolves to the generic DeviceProgramService
        /// closed over Program.
        /// </summary>
        static void RegisterDeviceProgramServices(ContainerBuilder cb)
        {
            // Only the Program-closed generic interface is registered. A request for the factory
            // with any other type argument has no registration here.
            cb.RegisterType<DeviceProgramForProgramFactory>().As<IDeviceProgramFactory<Program>>().SingleInstance();
            cb.RegisterType<DeviceProgramDataService>().As<IDeviceProgramDataService<Program>>().SingleInstance();
            cb.RegisterType<DeviceProgramService<Program>>().As<IDeviceProgramService>().SingleInstance();
            cb.RegisterType<DeviceProgramLocalDataService>().As<IDeviceProgramLocalDataService>().SingleInstance();
        }

        /// <summary>
        /// The three generic arguments line up across these registrations: Models.Backend.Preset
        /// for presets, PresetSend for outgoing presets and SettingInteraction for interactions.
        /// The closed DevicePresetService is registered with the same three arguments.
        /// </summary>
        static void RegisterDevicePresetServices(ContainerBuilder cb)
        {
            // Preset is written as Models.Backend.Preset so the backend model type is the one used
            // in every registration here.
            cb.RegisterType<DevicePresetFactory>().As<IDevicePresetFactory<Models.Backend.Preset, SettingInteraction>>().SingleInstance();
            cb.RegisterType<DevicePresetSendFactory>().As<IDevicePresetSendFactory<PresetSend>>().SingleInstance();
            cb.RegisterType<DevicePresetDataService>().As<IDevicePresetDataService<Models.Backend.Preset>>().SingleInstance();
            cb.RegisterType<DevicePresetSendDataService>().As<IDevicePresetSendDataService<PresetSend>>().SingleInstance();
            cb.RegisterType<DevicePresetService<Models.Backend.Preset, PresetSend, SettingInteraction>>().As<IDevicePresetService>().SingleInstance();
            cb.RegisterType<DevicePresetLocalDataService>().As<IDevicePresetLocalDataService>().SingleInstance();
        }

        // SUB-CLASS MUST OVERRIDE ALL METHOD BELOW
        public abstract void IntiailizeBootstrapper();

        /// <summary>
        /// These two run inside RegisterDependencies after the foundation classes and before the
        /// app's services. App registrations of the same interface therefore replace theirs.
        /// </summary>
        public abstract void RegisterAcousticClasses(ContainerBuilder cb);
        public abstract void RegisterBluetoothLeClasses(ContainerBuilder cb);

        /// <summary>
        /// BootstrapFoundations calls this with a null platform and no path, after the foundation
        /// database has been initialized.
        /// </summary>
        public abstract void InitializeBluetoothLeDatabase(SQLite.Net.Interop.ISQLitePlatform sqLitePlatform, string dbPath = null);

        /// <summary>
        /// This is the first registration step in RegisterDependencies, right after
        /// IntiailizeBootstrapper.
        /// </summary>
        public abstract void RegisterFoundationClasses(ContainerBuilder cb);
        /// <summary>
        /// Called from BootstrapFoundations with EnumApplication.GalneNix and EnumBrand.Belverio.
        /// </summary>
        public abstract void InitializeFoundationLayer(EnumApplication applicationName, EnumBrand applicationBrand, bool alphaBuild, string logFilePath = null, object context = null);
        /// <summary>
        /// This receives a null platform and the default null path from BootstrapFoundations. It
        /// runs right after InitializeFoundationLayer.
        /// </summary>
        public abstract void InitializeFoundationDatabase(SQLite.Net.Interop.ISQLitePlatform sqLitePlatform, string dbPath = null);
        /// <summary>
        /// This runs after localization has been configured and before the backend check.
        /// </summary>
        public abstract void InitializeFoundationManagers();
        /// <summary>
        /// AppSetup never calls this itself. Log output from this class is set up in SetupLog
        /// instead.
        /// </summary>
        public abstract void InitializeLogger();
        /// <summary>
        /// BootstrapFoundations calls this with no argument, so the override receives
        /// EnumLanguage.English.
        /// </summary>
        public abstract void ConfigureLocalization(Foundation.Core.BusinessLayer.Configuration.EnumLanguage initLanguage = EnumLanguage.English);
        /// <summary>
        /// This is the last bootstrap step. Because BootstrapFoundations runs on both
        /// CreateContainer and UpdateContainer, it starts again on every container update.
        /// </summary>
        public abstract void StartServerBackendCheck();
    }
}
