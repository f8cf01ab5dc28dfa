/*
 * Sets up Bluetooth LE: registers its classes with Autofac and initializes its SQLite database on
 * a platform.
 */
using Autofac;
using SQLite.Net.Interop;

namespace BluetoothLE.Core.BusinessLayer.Bootstrapper
{
    public interface IBluetoothLeBootstrapper
    {
        void RegisterBluetoothLeClasses(ContainerBuilder containerBuilder);
        void InitializeBluetoothLeDatabase(ISQLitePlatform sqLitePlatform, string dbPath = null);
    }
}
