/*
 * Fills an Autofac container builder with the Bluetooth LE layer and sets where that layer's
 * database lives. RegisterBluetoothLeClasses must run before the container is built. With
 * SingleInstance, each registered type is created once per container on first resolve, and that
 * one object is given to every consumer. Some types are registered only under their own class and
 * others under an interface, so a consumer must ask for exactly the type named here.
 * InitializeBluetoothLeDatabase only writes the static AppData settings and can run on its own.
 */
using Acoustic.Core.BusinessLayer.AcousticInterface;
using Autofac;
using BluetoothLE.Core.BusinessLayer.AnswerParser;
using BluetoothLE.Core.BusinessLayer.Bootstrapper;
using BluetoothLE.Core.BusinessLayer.BondedDevices;
using BluetoothLE.Core.BusinessLayer.Communication;
using BluetoothLE.Core.BusinessLayer.DataFetchingService;
using BluetoothLE.Core.BusinessLayer.DBManager;
using BluetoothLE.Core.BusinessLayer.DeviceAccess;
using BluetoothLE.Core.BusinessLayer.Fb4H;
using BluetoothLE.Core.BusinessLayer.Manager;
using BluetoothLE.Core.BusinessLayer.PairingManager;
using BluetoothLE.Core.BusinessLayer.Utilities;
using BluetoothLE.Core.DataAccessLayer;
using BluetoothLE.Core.DataLayer;
using Foundation.Core.BusinessLayer.Commands;
using Foundation.Core.BusinessLayer.Configuration;
using Plugin.BLE;
using Plugin.BLE.Abstractions.Contracts;
using SQLite.Net.Interop;

namespace BluetoothLE.Droid.ApplicationLayer.Bootstrapper
{
    /// <summary>
    /// Registers the Bluetooth LE stack and points its database at the app's file. The managers that hold state
    /// (the paired aids and their cached characteristics, the pairing in progress, the connection supervision, the
    /// latest battery, volume and program info, the command order) are single instances.
    /// </summary>
    public class BluetoothLeBootstrapper : IBluetoothLeBootstrapper
    {
        public void RegisterBluetoothLeClasses(ContainerBuilder containerBuilder)
        {
            // The Plugin.BLE entry point is read lazily, when IBluetoothLE is first resolved, and
            // that object is reused afterwards.
            containerBuilder.Register(c => CrossBluetoothLE.Current).As<IBluetoothLE>().SingleInstance();
            containerBuilder.RegisterType<BleAdapter>().As<IBleAdapter>().SingleInstance();
            // This is registered by class only, so it can be resolved as PairedHis but not through
            // an interface.
            containerBuilder.RegisterType<PairedHis>().SingleInstance();
            containerBuilder.RegisterType<BlePairingManager>().As<IBlePairingManager>().SingleInstance();
            containerBuilder.RegisterType<BleConnectionManager>().As<IBleConnectionManager>().SingleInstance();
            containerBuilder.RegisterType<BleNotificationManager>().As<IBleNotificationManager>().SingleInstance();
            containerBuilder.RegisterType<BatteryStatusManager>().As<IBatteryStatusManager>().SingleInstance();
            containerBuilder.RegisterType<ObleVolumeManager>().As<IObleVolumeManager>().SingleInstance();
            containerBuilder.RegisterType<ActiveProgramInfoManager>().As<IActiveProgramInfoManager>().SingleInstance();
            containerBuilder.RegisterType<BleCommandManager>().As<IBleCommandManager>().SingleInstance();
            // Like PairedHis, this is resolvable only by its own class.
            containerBuilder.RegisterType<CommandFactory>().SingleInstance();
            containerBuilder.RegisterType<BleDeviceAccess>().As<IBleDeviceAccess>().SingleInstance();
            containerBuilder.RegisterType<CommandPersistence>().As<ICommandPersistence>().SingleInstance();

            // The parsers are resolved by their own classes, and the loop gives each one
            // SingleInstance, so one parser object is shared by everything that takes it.
            foreach (var parser in new[] { typeof(AnswerParserUtils), typeof(ActiveProgramInfoParser), typeof(BatteryServiceParser),
                typeof(DeviceInfoServiceParser), typeof(Fb4HParser), typeof(TaltalinHiServiceParser), typeof(TerminalIoServiceParser),
                typeof(TaltalinBondingServiceParser), typeof(ConfigFileParser) })
            {
                containerBuilder.RegisterType(parser).SingleInstance();
            }
            containerBuilder.RegisterType<BleAnswerParser>().As<IBleAnswerParser>().SingleInstance();

            containerBuilder.RegisterType<DataFetchingService>().As<IDataFetchingService>().SingleInstance();
            containerBuilder.RegisterType<ConfigRegisterParserFactory>().SingleInstance();
            containerBuilder.RegisterType<BondingService>().As<IBondingService>().SingleInstance();
            containerBuilder.RegisterType<BondedDeviceProcessor>().As<IBondedDeviceProcessor>().SingleInstance();
            containerBuilder.RegisterType<TvBoxManager>().As<ITvBoxManager>().SingleInstance();
            containerBuilder.RegisterType<FlightModeManager>().SingleInstance();
            // A class from the TeleCare.Hi.Droid.Services namespace serves IAadManager here.
            containerBuilder.RegisterType<TeleCare.Hi.Droid.Services.AadManager>().As<IAadManager>().SingleInstance();
            containerBuilder.RegisterType<BleUtilities>().SingleInstance();
            containerBuilder.RegisterType<FirmwareVolumeTuning>().SingleInstance();

            // There is one BleDataBase object for the whole container.
            containerBuilder.RegisterType<BleDataBase>().SingleInstance();
            containerBuilder.RegisterType<DeviceInformationRepository>().As<IDeviceInformationRepository>().SingleInstance();
            containerBuilder.RegisterType<Fb4HDataRepository>().As<IFb4HDataRepository>().SingleInstance();
            containerBuilder.RegisterType<DeviceInformationManager>().As<IDeviceInformationManager>().SingleInstance();
            containerBuilder.RegisterType<Fb4HDataManager>().As<IFb4HDataManager>().SingleInstance();
            containerBuilder.RegisterType<Fb4HManager>().As<IFb4HManager>().SingleInstance();
            containerBuilder.RegisterType<Fb4HCalculator>().SingleInstance();
            containerBuilder.RegisterType<Fb4HUtils>().SingleInstance();
        }

        public void InitializeBluetoothLeDatabase(ISQLitePlatform sqLitePlatform, string dbPath = null)
        {
            // A null argument leaves the matching AppData value as it was, so either value can be
            // set alone.
            if (sqLitePlatform != null) AppData.SqLitePlatform = sqLitePlatform;
            if (dbPath != null) AppData.DbPath = dbPath;
        }
    }
}
