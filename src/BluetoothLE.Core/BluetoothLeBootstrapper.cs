using Autofac;
using BluetoothLE.Core.BusinessLayer.Bootstrapper;
using Foundation.Core.BusinessLayer.Configuration;
using SQLite.Net.Interop;

namespace BluetoothLE.Droid.ApplicationLayer.Bootstrapper
{
    /// <summary>
    /// Registers the Bluetooth LE stack and points its database at the app's file.
    /// </summary>
    public class BluetoothLeBootstrapper : IBluetoothLeBootstrapper
    {
        public void RegisterBluetoothLeClasses(ContainerBuilder containerBuilder)
        {
        }

        public void InitializeBluetoothLeDatabase(ISQLitePlatform sqLitePlatform, string dbPath = null)
        {
            if (sqLitePlatform != null) AppData.SqLitePlatform = sqLitePlatform;
            if (dbPath != null) AppData.DbPath = dbPath;
        }
    }
}
