using System;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Preferences;
using Autofac;
using BluetoothLE.Core.BusinessLayer.Communication;
using BluetoothLE.Core.BusinessLayer.PairingManager;
using Foundation.Core.BusinessLayer.Configuration;
using GalneNix.Droid;
using GalneNix.Services;
using Plugin.BLE;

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

            var context = System.Threading.SynchronizationContext.Current;
            var activity = ActivityHost.Launch<MainActivity>(intent);
            System.Threading.SynchronizationContext.SetSynchronizationContext(context);
            Pump(() => App.Locator != null && App.Locator.Resolve<ILifeCycleService>().IsInitialized(), 30);
            return activity;
        }

        // Signs in with a web code as the onboarding's connect step does, and loads the journey.
        public static void SignIn(string webCode = "ABC123")
        {
            Wait(App.Locator.Resolve<IAuthBackendService>().LoginWithWebCodeAndStoreCredentials(webCode));
            Wait(App.Locator.Resolve<IJourneyDataService>().GetJourneyOnlineAsync());
        }

        // Pairs the hearing aids the phone has, as the pairing screens do.
        public static EnumBlePairingStatus Pair()
        {
            return Wait(Task.Run(() => App.Locator.Resolve<IBlePairingManager>().Pair(CrossBluetoothLE.Current.Adapter.GetSystemConnectedOrPairedDevices())));
        }

        // Unpairs the hearing aids once no pairing runs. The app pairs them again by itself on a connection change
        // (App.OnFallBackInfoUpdated), and an unpairing amid that pairing races its notification set-up; a pairing
        // tried until the pairing manager no longer refuses it as one in progress ends after it.
        public static void Unpair()
        {
            var pairing = App.Locator.Resolve<IBlePairingManager>();
            AwaitPairing();
            // A failed connection falls back to commands as tones, as the app starts.
            App.Locator.Resolve<IBleConnectionCallback>().ConnectionChanged(EnumBleConnectionState.Disconnected);
            Wait(pairing.Unpair());
        }

        // Waits until the pairing that the app may have started by itself is over.
        public static void AwaitPairing()
        {
            var pairing = App.Locator.Resolve<IBlePairingManager>();
            while (Wait(Task.Run(() => pairing.Pair(null))) == EnumBlePairingStatus.PairingInProgress)
            {
            }
        }

        // The pages on screen: the navigation stack, then the modal pages.
        public static Xamarin.Forms.Page[] Pages()
        {
            var navigation = App.Instance.MainPage.Navigation;
            return navigation.NavigationStack.Concat(navigation.ModalStack).ToArray();
        }

        // Waits for the app's work while the main thread goes on, as it does on the phone.
        public static T Wait<T>(System.Threading.Tasks.Task<T> task)
        {
            Pump(() => task.IsCompleted, 30);
            return task.Result;
        }

        public static void Wait(System.Threading.Tasks.Task task)
        {
            Pump(() => task.IsCompleted, 30);
            task.Wait();
        }

        // The test's thread is the main thread while it pumps; it gives the test runner its own context back, else the
        // runner's continuations would wait in the main-thread queue that nobody pumps after the test.
        public static void Pump(Func<bool> until, int seconds = 10)
        {
            var context = System.Threading.SynchronizationContext.Current;
            var reached = ActivityHost.PumpUntil(until, TimeSpan.FromSeconds(seconds));
            System.Threading.SynchronizationContext.SetSynchronizationContext(context);
            if (!reached)
            {
                throw new TimeoutException("The app did not get there in " + seconds + " s");
            }
        }
    }
}
