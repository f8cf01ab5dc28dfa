/*
 * Sets up the Android app's services in two steps. It first points ARCDatabase at the Android
 * SQLite platform, a database file and the Siemens brand. It then hands the locator a map of the
 * concrete AadManager and BleNotificationCallback classes to their interfaces.
 */
using System.IO;
using ARC.Core;
using Telravio.Core.MVVM;
using SQLite.Net.Platform.XamarinAndroid;
using BluetoothLE.Core.BusinessLayer.Manager;
using BluetoothLE.Core.BusinessLayer.Communication;
using TeleCare.Hi.Droid.Services;
using System;

namespace TeleCare.Hi.Droid {
    public static class Boostrapper {
        public static void Init(ILocator locator)
        {
            SetupArcDatabase();
            locator.RegisterMultiple(
                new System.Collections.Generic.Dictionary<Type, Type>
                {
                    {typeof(AadManager), typeof(IAadManager)},
                    {typeof(BleNotificationCallback), typeof(IBleNotificationCallback)},
                });
        }

        private static void SetupArcDatabase()
        {
            ARCDatabase.Platform = new SQLitePlatformAndroid();
            // On Android, MyDocuments resolves to the app's own files folder.
            ARCDatabase.DbPath = Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyDocuments), "ARC_DB.db3");
            ARCDatabase.Brand = EnumBrandCode.Siemens;
        }

    }
}
