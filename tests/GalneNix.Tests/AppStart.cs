using System;
using Android.App;
using Android.Preferences;
using Autofac;
using Foundation.Core.BusinessLayer.Configuration;
using GalneNix.Droid;
using GalneNix.Services;

namespace GalneNix.Tests
{
    // Starts the app as Android does for a launcher tap: the activity, its life cycle and the main-thread queue.
    static class AppStart
    {
        public static MainActivity Launch(string backendUrl, Android.Content.Intent intent = null)
        {
            ActivityHost.Echo = false;
            // A new process: the app's container is built once per process.
            AutofacContainer.ContainerBuilder = new ContainerBuilder();
            App.Locator = null;
            var preferences = PreferenceManager.GetDefaultSharedPreferences(Application.Context).Edit();
            preferences.PutString("BackendBaseType", "UserDefined");
            preferences.PutString("UserDefinedBackendUrl", backendUrl);
            preferences.Commit();

            var activity = ActivityHost.Launch<MainActivity>(intent);
            Pump(() => App.Locator != null && App.Locator.Resolve<ILifeCycleService>().IsInitialized(), 30);
            return activity;
        }

        public static void Pump(Func<bool> until, int seconds = 10)
        {
            if (!ActivityHost.PumpUntil(until, TimeSpan.FromSeconds(seconds)))
            {
                throw new TimeoutException("The app did not get there in " + seconds + " s");
            }
        }
    }
}
