/*
 * Hosts the Android entry activity of a Xamarin.Forms app, the push-message listener, a boot
 * receiver and a span helper. The activity loads the Forms app and registers Android services into
 * its Autofac container builder. Once the core is ready it initializes tracking, records itself as
 * alive under its type name, asks for Bluetooth, starts push registration and handles any pending
 * VoIP call. For a background VoIP push, the listener relaunches the activity with the VoIP action
 * and payload. The activity marks that intent as consumed, waits for the lifecycle service to be
 * initialized and then opens the incoming-call screen.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

using Android.App;
using Android.Runtime;
using Android.Views;

using Telravio.Core.Logging;

using BluetoothLE.Core.BusinessLayer.Communication;

using GalneNix.Droid.Services;
using GalneNix.Services;
using GalneNix.VideoCall.Services;

using TeleCare.VideoCall;
using Telecare.VideoCall;

using GalneNix.Messages;
using Xamarin.Forms;

using Autofac;
using AppContainer = GalneNix.AppContainer;
using GalneNix.Droid.Widgets;

using Android.OS;
using Android.Content;
using Android.Gms.Common;
using Android.Content.PM;
using Android.Graphics.Drawables;
using Android.Graphics;

using Telravio.Core.Patterns;
using Telravio.Core.Patterns.Builder;
using Telravio.Core.MVVM;

using App = GalneNix.App;
using Android.Gms.Gcm;
using Android.Net;
using Android.Widget;
using Android.Preferences;
using Android.Support.V7.App;
using Android.Support.V4.App;
using Foundation.Core.BusinessLayer.Configuration;
using GalneNix.Resources;
using Org.Json;
using GalneNix.Enums;

namespace GalneNix.Droid
{
    /// <summary>
    /// SingleTask delivers later launches to OnNewIntent instead of creating a second instance. The
    /// listed configuration changes do not recreate the activity. Links using the custom scheme
    /// reach HandleIntent as deep links.
    /// </summary>
    [Activity(Label = "myHearing", MainLauncher = true, Icon = "@drawable/ic_launcher",
        ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation,
        ScreenOrientation = ScreenOrientation.Portrait, LaunchMode = LaunchMode.SingleTask)]
    [IntentFilter(
        new[] { Intent.ActionView, },
        Categories = new[] { Intent.CategoryDefault, Intent.CategoryBrowsable, },
        DataScheme = "x-brivivia-telecare")]
    public class MainActivity : Xamarin.Forms.Platform.Android.FormsApplicationActivity
    {
        // Replaces the VoIP action once the intent has been handled, so OnStart keeps the task in
        // the background and OnLifecycleEvent recognises the pending call, while the VoIP branch
        // of HandleIntent no longer matches.
        private const string VOIP_PAYLOAD_CONSUMED = "voip-payload-consumed";
        // One-shot marker for a pending VoIP call: HandleIntent sets it to a valid true value, and
        // HandleReceivedVoipCallIntent resets it to invalid before acting.
        private Maybe<bool> _receivedVoipCallIntent;
        private ILifeCycleService _lifeCycleService;
        // Computed in OnCreate, before the core is ready, and read later by CoreInitialized.
        private bool _playServicesAvailable;

        protected override void OnCreate(Bundle bundle)
        {
            // A window feature must be requested before any content is set, so this precedes
            // base.OnCreate and LoadApplication.
            base.Window.RequestFeature(WindowFeatures.ActionBar);
            base.SetTheme(Resource.Style.MainTheme);

            base.OnCreate(bundle);

            // A launch caused by a background VoIP push sends the task behind other apps at once,
            // so only the incoming-call screen is shown later.
            if (Intent != null && Intent.Action != null && Intent.Action.Equals(Constants.VoIPPayload))
            {
                MoveTaskToBack(true);
            }

            Com.Adobe.Mobile.Config.SetContext(Application.ApplicationContext);
            Xamarin.Forms.Forms.Init(this, bundle);
            // Forms.Init has to run first. The app receives two callbacks: one adds Android
            // registrations to the container builder, and CoreInitialized runs the startup work
            // that needs resolved services.
            LoadApplication(new App(new AppSetup())
            {
                AppInitialized = CoreInitialized,
                RegisterPlatformDependenciesHandler = RegisterPlatformDependencies
            });

            // The action bar requested above is given an invisible icon and hidden.
            ActionBar.SetIcon(new ColorDrawable(Android.Graphics.Color.Transparent));
            ActionBar.Hide();

            // Push registration runs only with Play Services present; an unresolvable error
            // finishes the activity. It starts once the core is initialized (CoreInitialized): the
            // token is stored through the app's container.
            _playServicesAvailable = IsPlayServicesAvailable();

            // Handles the launching intent; intents that arrive later go through OnNewIntent
            // instead.
            HandleIntent(Intent);

            var thaiBuddhistCalendar = new ThaiBuddhistCalendar();
        }

        private static void RegisterPlatformDependencies(ContainerBuilder containerBuilder)
        {
            Bootstrapper.Bootstrapper.Init(containerBuilder);
        }

        // Called from CoreInitialized and from HandleIntent. Because the marker is reset before
        // anything else, a call is handled only once even when both paths run. Without an
        // initialized lifecycle service, it subscribes and lets OnLifecycleEvent start the call.
        private void HandleReceivedVoipCallIntent()
        {
            if (!_receivedVoipCallIntent)
            {
                return;
            }

            _receivedVoipCallIntent = new MaybeBuilder<bool>()
                .WithIsValid(false)
                .Build();

            var lifeCycleService = App.Locator.Resolve<ILifeCycleService>();

            if (lifeCycleService.IsInitialized())
            {
                StartIncomingCallActivityAsync();
            }
            else
            {
                // OnLifecycleEvent removes this subscription only after it starts the call.
                lifeCycleService.OnLifeCycleEvent += OnLifecycleEvent;
            }
        }

        // Runs in order: tracking initialization, the alive flag, the Bluetooth prompt, push
        // registration when Play Services was found, then any VoIP intent that arrived before the
        // container existed.
        private void CoreInitialized()
        {
            GalneNix.AppContainer.Container.Resolve<IAdjustService>().Init();
            // Uses the runtime type, so the background-start subclass stores its flag under its
            // own name. The listener reads these names to pick which activity to bring forward.
            SetActivityStatusSharedPreference(true);

            TurnOnBlutooth();

            if (_playServicesAvailable)
            {
                var intent = new Intent(this, typeof(RegistrationIntentService));
                StartService(intent);
            }

            HandleReceivedVoipCallIntent();
        }

        // Only request codes 2 and 3 reach the renderer. Other codes, including 0 from the
        // Bluetooth request, go only to the base class.
        protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);
            if(requestCode == 2 || requestCode == 3)
            {
                GalneNix.Droid.Widgets.DiscoveredHiPageRenderer.OnActivityResultStatic(requestCode, resultCode, data);
            }
        }

        // Each request code is routed to the component's static handler that asked for the
        // permission. Results with any other code go only to the base class.
        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Android.Content.PM.Permission[] grantResults)
        {
            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
            if (requestCode == 1)
            {
                DiscoveredHiPageRenderer.OnPermissionResultStatic(requestCode, permissions, grantResults);
            }

            if (requestCode == Constants.PermissionRequestCodeVideoCall)
            {
                IcelinkVideoComponent.OnPermissionResultStatic(requestCode, permissions, grantResults);
            }

            if (requestCode == 3)
            {
                PairingProcessPageRenderer.OnPermissionResultStatic(requestCode, permissions, grantResults);
            }

            if (requestCode == 100)
            {
                TeleCare.Hi.Droid.Services.SharedPairingChannel.OnPermissionResultStatic(requestCode, permissions, grantResults);
            }
        }

        protected override void OnNewIntent(Intent intent)
        {
            base.OnNewIntent(intent);

            // OnStart, OnLifecycleEvent and StartIncomingCallActivityAsync read the Intent
            // property rather than an argument, so the new intent must replace it before
            // HandleIntent runs.
            Intent = intent;

            HandleIntent(intent);
        }

        protected override void OnStart()
        {
            base.OnStart();

            // Holds for the raw VoIP action and the consumed marker.
            // StartIncomingCallActivityAsync clears the action to an empty string, after which the
            // activity can come to the front normally.
            if (Intent != null && Intent.Action != null && (Intent.Action.Equals(Constants.VoIPPayload) || Intent.Action.Equals(VOIP_PAYLOAD_CONSUMED)))
            {
                MoveTaskToBack(true);
            }
        }

        protected override void OnResume()
        {
            base.OnResume();

            Com.Adobe.Mobile.Config.CollectLifecycleData(this);
            AppData.AppState = EnumAppState.InForeground;
        }

        protected override void OnStop()
        {
            base.OnStop();
            AppData.AppState = EnumAppState.InBackground;
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            // With the locator null, a later HandleIntent cannot handle a VoIP call directly and
            // leaves it to CoreInitialized.
            App.Locator = null;

            // Clears the alive flag, so the listener no longer targets this instance with
            // SingleTop.
            SetActivityStatusSharedPreference(false);
        }

        private void SetActivityStatusSharedPreference(bool value)
        {
            var localValueStorage = AppContainer.Container.Resolve<ILocalValueStoreService>();
            // The key is the full type name returned by ToString, for example
            // GalneNix.Droid.MainActivity.
            localValueStorage.StoreBoolValue(this.GetType().ToString(), value);
        }

        private void OnLifecycleEvent(object sender, Enums.LifeCycleEvent lifeCycleEvent)
        {
            // Only the Initialized event counts, and only while HandleIntent's consumed marker is
            // still the action. Other events leave the subscription in place.
            if (lifeCycleEvent != Enums.LifeCycleEvent.Initialized || !Intent.Action.Equals(VOIP_PAYLOAD_CONSUMED))
            {
                return;
            }

            var lifeCycleService = App.Locator.Resolve<ILifeCycleService>();
            if (lifeCycleService == null)
            {
                return;
            }

            lifeCycleService.OnLifeCycleEvent -= OnLifecycleEvent;

            StartIncomingCallActivityAsync();
        }

        // Reads the payload from the intent extra, loads the call model and awaits the service
        // before opening the call screen in a new task.
        private async void StartIncomingCallActivityAsync()
        {
            var voipPayload = Intent.GetStringExtra(Constants.VoIPPayload);

            var voipCallService = AppContainer.Container.Resolve<IVoIPCallService>();

            voipCallService.LoadVOIPModelFromPayload(voipPayload);
            await voipCallService.ReceivedIncomingVoIPAsync(voipPayload, false);

            var incomingCallIntent = new Intent(this, typeof(IncomingCallActivity));
            incomingCallIntent.AddFlags(ActivityFlags.NewTask);

            // Clearing the action stops OnStart from pushing the task back and makes
            // OnLifecycleEvent ignore this intent.
            Intent.SetAction(string.Empty);
            StartActivity(incomingCallIntent);
        }

        private static ILifeCycleService GetLifecycleService()
        {
            return AppContainer.Container.Resolve<ILifeCycleService>();
        }

        private void HandleIntent(Intent intent)
        {
            // Any intent that carries a data URI is published as a DeepLinking message for
            // subscribers on the Forms side.
            if (intent != null && intent.Data != null)
            {
                var uri = intent.Data.ToString();
				MessagingCenter.Send<object, DeepLinkMessage>(this, "DeepLinking", new DeepLinkMessage(new System.Uri(uri)));
            }

            if (intent != null && intent.Action != null && intent.Action.Equals(Constants.VoIPPayload))
            {
                _receivedVoipCallIntent = new MaybeBuilder<bool>()
                        .WithIsValid(true)
                        .WithWrappedObject(true)
                        .Build();

                // Before the locator has the lifecycle service registered, the call is left
                // pending for CoreInitialized to pick up.
                if (App.Locator != null && App.Locator.IsRegistered<ILifeCycleService>())
                {
                    HandleReceivedVoipCallIntent();
                }

                // Written to the Intent property, which OnCreate and OnNewIntent have both set to
                // this intent.
                Intent.SetAction(VOIP_PAYLOAD_CONSUMED);
            }
        }

        // Returns true only for Success. For an error the user cannot resolve it also finishes the
        // activity, and it returns false for any other result.
        public bool IsPlayServicesAvailable()
        {
            var resultCode = GoogleApiAvailability.Instance.IsGooglePlayServicesAvailable(this);
            if (resultCode != ConnectionResult.Success)
            {
                if (GoogleApiAvailability.Instance.IsUserResolvableError(resultCode))
                {
                    Toast.MakeText(this, GoogleApiAvailability.Instance.GetErrorString(resultCode), ToastLength.Short);
                }
                else
                {
                    Toast.MakeText(this, "Sorry, this device is not supported", ToastLength.Short);
                    Finish();
                }
                return false;
            }
            else
            {
                Toast.MakeText(this, "Google Play Services is available.", ToastLength.Short);
                return true;
            }
        }

		// When the adapter reports Bluetooth off, asks the system to enable it with request code
		// 0, starting the request through the Forms context cast to an Activity.
		protected void TurnOnBlutooth()
		{
			var bleAdapter = AppContainer.Container.Resolve<IBleAdapter>();
			if (!bleAdapter.GetBleState())
			{
				Intent enableBtIntent = new Intent(Android.Bluetooth.BluetoothAdapter.ActionRequestEnable);
				((Activity)Xamarin.Forms.Forms.Context).StartActivityForResult(enableBtIntent, 0);
            }
        }
    }

    /// <summary>
    /// Behaves like MainActivity with a different theme. The listener launches it when the app
    /// process had no container, and its alive flag is stored under its own type name.
    /// </summary>
    [Activity(Theme = "@style/Theme.BackgroundStart")]
    public class MainActivityBackgroundStartDecorator : MainActivity { }

    [Service(Exported = false, Name = "com.brivivia.myhearing.AndroidAppGcmListenerService")]
    [IntentFilter(new[] { "com.google.android.c2dm.intent.RECEIVE" })]
    public class AndroidAppGcmListenerService : GcmListenerService
    {
        private ILocalizationService _localizationService;

        // Maps each of the six push types to its handler. A type that parses but has no entry
        // makes the indexer throw.
        private Dictionary<PushNotificationType, Action<Bundle>> _actionForPushMessage;

        public AndroidAppGcmListenerService()
        {
            _actionForPushMessage = new Dictionary<PushNotificationType, Action<Bundle>>
            {
                {PushNotificationType.ActivateProgram, OnReceivedProgramPush},
                {PushNotificationType.ActivateSetting, OnReceivedPresetPush},
                {PushNotificationType.Chat, OnReceivedChatPush},
                {PushNotificationType.CxxRemoteFitting, OnReceivedNetworkProgramPush},
                {PushNotificationType.VoIP, OnReceivedVOIPPush },
                {PushNotificationType.JourneyStarted, OnReceivedJourneyStartPush }
            };
        }

        public override void OnMessageReceived(string from, Bundle data)
        {
            var pushMessageTypeString = data.GetString(Constants.TypeKeyInNotification);
            PushNotificationType pushType;
            // A missing or unparseable type falls back to a plain notification. Enum.TryParse is
            // case-sensitive here, so "Chat" matches and "chat" does not.
            if (string.IsNullOrEmpty(pushMessageTypeString) || !Enum.TryParse(pushMessageTypeString, out pushType))
            {
                Log.Error(string.Format("Received invalid push type: {0}", pushMessageTypeString ?? "Push Type null"));
                OnMessagePush(data);
                return;
            }
            _actionForPushMessage[pushType](data);
        }

        private void OnMessagePush(Bundle pushedBundle)
        {
            // Pushes without a message text are dropped without showing anything.
            if(!pushedBundle.ContainsKey(Constants.MessageKeyInNotification))
            {
                return;
            }

            var msg = pushedBundle.GetString(Constants.MessageKeyInNotification);
            ShowNotification(msg);
        }

        private void OnReceivedChatPush(Bundle pushedBundle)
        {
            var msg = pushedBundle.GetString(Constants.MessageKeyInNotification);

            // In the foreground the push service handles the chat push. Otherwise a notification
            // opens the chat deep link.
            if (GalneNixApp.IsInForeground)
            {
                HandlePush(PushNotificationType.Chat, msg);
            }
            else
            {
               ShowNotification(msg, Android.Net.Uri.Parse(Constants.DeepLink.ChatUri));
            }
        }

        private async void OnReceivedVOIPPush(Bundle pushedBundle)
        {
            try
            {
                var payload = pushedBundle.GetString(Constants.VoIPPayload);

                if (GalneNixApp.IsInForeground)
                {
                    HandlePush(PushNotificationType.VoIP, payload);
                }
                else
                {
                    // A null container means the process started only for this push. That choice
                    // picks the background-start activity in HandleBackgroundVoipIncomingCall.
                    HandleBackgroundVoipIncomingCall(payload, AppContainer.Container == null);
                }
            }
            catch (Exception exception)
            {
                // Failures are logged and never reach the listener's caller.
                Log.Exception(exception);
            }
        }

        private void OnReceivedJourneyStartPush(Bundle pushBundle){
            var msg = pushBundle.GetString(Constants.MessageKeyInNotification);

            if (GalneNixApp.IsInForeground)
            {
                HandlePush(PushNotificationType.JourneyStarted, msg);
            }
            else
            {
               ShowNotification(msg);
            }
        }

        // Picks the target: the background-start subclass when the app was closed, resetting both
        // alive flags; otherwise whichever activity is flagged alive, with SingleTop; otherwise a
        // plain MainActivity. The VoIP action and payload extra match what MainActivity's
        // HandleIntent and OnCreate test for.
        private void HandleBackgroundVoipIncomingCall(string payload, bool wasAppClosed)
        {
            var sp = PreferenceManager.GetDefaultSharedPreferences(Android.App.Application.Context);

            var activeActivityIntent = new Intent(this, typeof(MainActivity));
            if (wasAppClosed)
            {
                activeActivityIntent = new Intent(this, typeof(MainActivityBackgroundStartDecorator));
                SetActivityStatusSharedPreference(sp, typeof(MainActivity).ToString(), false);
                SetActivityStatusSharedPreference(sp, typeof(MainActivityBackgroundStartDecorator).ToString(), false);
            }
            else if (sp.GetBoolean(typeof(MainActivity).ToString(), false))
            {
                activeActivityIntent.AddFlags(ActivityFlags.SingleTop);
            }
            else if (sp.GetBoolean(typeof(MainActivityBackgroundStartDecorator).ToString(), false))
            {
                activeActivityIntent = new Intent(this, typeof(MainActivityBackgroundStartDecorator));
                activeActivityIntent.AddFlags(ActivityFlags.SingleTop);
            }

            // NewTask is needed because the start comes from a service, not from an activity.
            activeActivityIntent.AddFlags(ActivityFlags.NewTask);
            activeActivityIntent.PutExtra(Constants.VoIPPayload, payload);
            activeActivityIntent.SetAction(Constants.VoIPPayload);

            // The one-shot pending intent is sent immediately rather than attached to a
            // notification.
            var toLaunch = PendingIntent.GetActivity(this, 0, activeActivityIntent, PendingIntentFlags.OneShot);
            toLaunch.Send();
        }

        private void SetActivityStatusSharedPreference(ISharedPreferences prefs, string key, bool value)
        {
            var editor = prefs.Edit();
            editor.PutBoolean(key, value);
            // Apply writes asynchronously without waiting for completion.
            editor.Apply();
        }

        private void OnReceivedPresetPush(Bundle pushedDictionary)
        {
            // Without a setting value nothing is processed or shown.
            if ((string)pushedDictionary.GetString(Constants.SettingKeyInNotification) == null)
            {
                return;
            }

            // The push service always gets the setting. The notification is added only in the
            // background, using the push's own message text.
            HandlePush(PushNotificationType.ActivateSetting, (string)pushedDictionary.GetString(Constants.SettingKeyInNotification));
            var pushMessage = pushedDictionary.GetString(Constants.MessageKeyInNotification);
            OnReceivedFittingPush((string)pushedDictionary.GetString(Constants.SettingKeyInNotification), PushNotificationType.ActivateSetting, pushMessage);
        }

        private void OnReceivedProgramPush(Bundle pushedDictionary)
        {
            if((string)pushedDictionary.GetString(Constants.ProgramKeyInNotification) == null)
            {
                return;
            }
            HandlePush(PushNotificationType.ActivateProgram, pushedDictionary.GetString(Constants.ProgramKeyInNotification));
            // Unlike presets, the notification text is a fixed resource string rather than text
            // from the push.
            OnReceivedFittingPush((string)pushedDictionary.GetString(Constants.ProgramKeyInNotification), PushNotificationType.ActivateProgram, AppResources.TextNotificationProgramReset);
        }

        private void OnReceivedNetworkProgramPush(Bundle pushedBundle)
        {
            // Copies every bundle entry into a JSON object and skips values Put rejects.
            // HandlePush passes on the JSON text produced by ToString.
            JSONObject jsonObject = new JSONObject();
            foreach (string key in pushedBundle.KeySet())
            {
                try
                {
                    jsonObject.Put(key, pushedBundle.Get(key));
                }
                catch (JSONException) { }
            }

            if(GalneNixApp.IsInForeground)
            {
                HandlePush(PushNotificationType.CxxRemoteFitting, jsonObject);
            }
            else
            {
                HandlePush(PushNotificationType.CxxRemoteFitting, jsonObject);
            }
        }

        private void OnReceivedFittingPush(string paramUri, PushNotificationType type, string messageResourceText)
        {
            if (paramUri == null)
            {
                return;
            }

            if (GalneNixApp.IsInForeground)
            {
                return;
            }
            else
            {
                // Produces deep-link parameters such as type=ActivateProgram plus the received
                // URI, appended to the remote-fitting link.
                var parameters = new Tuple<string, string>[] { Tuple.Create("type", type.ToString()), Tuple.Create("uri", paramUri) };

                ShowNotification(messageResourceText, Android.Net.Uri.Parse(Constants.DeepLink.AddParameters(Constants.DeepLink.RemoteFittingUri, parameters)));
            }
        }

        private static void HandlePush(PushNotificationType type, object paramUri)
        {
            // Any failure, including a null argument in ToString or a failed resolve, is caught
            // and only its message logged.
            try
            {
                var pushNotificationService = GetPushNotificationService();
                pushNotificationService.ProcessPush(
                type,
                paramUri.ToString());
            }
            catch (Exception ex)
            {
                Log.Message(ex.Message);
            }
        }

        private static IPushNotificationService GetPushNotificationService()
        {
            return AppContainer.Container.Resolve<IPushNotificationService>();
        }

        private void ShowNotification(string contentMessage)
        {
            ShowNotification(contentMessage, null);
        }

        private void ShowNotification(string contentMessage, Android.Net.Uri uri){
            // With a URI the notification opens it through ActionView; otherwise it opens
            // MainActivity.
            var resultIntent = uri != null ? new Intent(Intent.ActionView, uri) : new Intent(Android.App.Application.Context, typeof(MainActivity));

            // Request code 0 with UpdateCurrent means every notification reuses one pending-intent
            // slot, refreshed with the newest intent.
            var resultPendingIntent = PendingIntent.GetActivity(Android.App.Application.Context, 0, resultIntent, PendingIntentFlags.UpdateCurrent);

            NotificationManager notificationManager = (NotificationManager)Android.App.Application.Context.GetSystemService(NotificationService);

            var notificationBuilder = new Android.Support.V7.App.NotificationCompat.Builder(Android.App.Application.Context)
                .SetAutoCancel(true)
                .SetContentTitle(Android.App.Application.Context.GetString(Resource.String.app_name))
                .SetContentText(contentMessage)
                .SetSmallIcon(Resource.Drawable.ic_notification)
                .AddAction(Resource.Drawable.ic_notification_action_open, AppResources.TextPushNotificationActionOpen, resultPendingIntent)
                .SetContentIntent(resultPendingIntent);

            // BigTextStyle lets the expanded notification show long messages in full.
            notificationBuilder.SetStyle(new Android.Support.V4.App.NotificationCompat.BigTextStyle().BigText(contentMessage));

            // Fixed id 1, so each new notification replaces the one before it.
            notificationManager.Notify(1, notificationBuilder.Build());
        }
    }

    [BroadcastReceiver(Permission = "com.google.android.c2dm.permission.SEND", Name = "com.brivivia.myhearing.GCMBroadcastReciever")]
    [IntentFilter(new[] { "android.intent.action.BOOT_COMPLETED" })]
    public class GCMBroadcastReciever : BroadcastReceiver
    {
        public override void OnReceive(Context context, Intent intent)
        {
            // On boot-completed broadcasts the intent is handed to the registration service.
            RegistrationIntentService.RunIntentInService(context, intent);
        }
    }

    /// <summary>
    /// GetLast returns the last span of the given type in GetSpans order across the whole text, or
    /// null when there is none.
    /// </summary>
    internal abstract class AbstractTag : Java.Lang.Object
    {
        protected Java.Lang.Object GetLast(Android.Text.ISpanned text, Java.Lang.Class type)
        {
            var objs = text.GetSpans(0, text.Length(), type);

            if (objs == null || objs.Length == 0)
                return null;
            else
                return objs[objs.Length - 1];
        }
    }
}
