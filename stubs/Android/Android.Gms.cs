// Stand-in for Google Play Services (Xamarin.GooglePlayServices.*): availability (Success unless the host says
// otherwise), GCM (tokens made up here; no message ever arrives by itself: the host calls
// GcmListenerService.OnMessageReceived), and the location-settings resolution (recorded in ActivityHost).
using System;
using Android.App;
using Android.Content;
using Android.OS;

namespace Android.Gms.Common
{
    public sealed class ConnectionResult : Java.Lang.Object
    {
        public const int Success = 0;

        private ConnectionResult()
        {
        }
    }

    public class GoogleApiAvailability : Java.Lang.Object
    {
        private GoogleApiAvailability()
        {
        }

        public static GoogleApiAvailability Instance { get; } = new GoogleApiAvailability();

        // Not Android API: what IsGooglePlayServicesAvailable answers (ConnectionResult codes: 0 Success,
        // 1 SERVICE_MISSING, 2 SERVICE_VERSION_UPDATE_REQUIRED, 3 SERVICE_DISABLED, 9 SERVICE_INVALID ...).
        public int AvailabilityResult { get; set; } = ConnectionResult.Success;

        public string GetErrorString(int errorCode)
        {
            switch (errorCode)
            {
                case 0: return "SUCCESS";
                case 1: return "SERVICE_MISSING";
                case 2: return "SERVICE_VERSION_UPDATE_REQUIRED";
                case 3: return "SERVICE_DISABLED";
                case 9: return "SERVICE_INVALID";
                case 18: return "SERVICE_UPDATING";
                default: return "UNKNOWN_ERROR_CODE(" + errorCode + ")";
            }
        }

        public int IsGooglePlayServicesAvailable(Context context) => AvailabilityResult;

        public bool IsUserResolvableError(int errorCode) => errorCode == 1 || errorCode == 2 || errorCode == 3 || errorCode == 9 || errorCode == 18;
    }
}

namespace Android.Gms.Common.Apis
{
    public sealed class Statuses : Java.Lang.Object
    {
        internal Statuses()
        {
        }

        // Shows the system's "turn on location" dialog: recorded; the host answers with Activity.PerformActivityResult.
        public void StartResolutionForResult(Activity activity, int requestCode)
        {
            ActivityHost.Record(new PlatformCall(CallKind.StartResolutionForResult, activity) { RequestCode = requestCode, Target = this });
        }
    }
}

namespace Android.Gms.Location
{
    public sealed class LocationSettingsResult : Java.Lang.Object
    {
        internal LocationSettingsResult()
        {
        }

        public Android.Gms.Common.Apis.Statuses Status { get; } = new Android.Gms.Common.Apis.Statuses();
    }
}

namespace Android.Gms.Gcm
{
    public abstract class GcmListenerService : Service
    {
        protected GcmListenerService()
        {
        }

        // Google Play Services calls it for each message; here the host does.
        public virtual void OnMessageReceived(string from, Bundle data)
        {
        }
    }

    public sealed class GcmPubSub : Java.Lang.Object
    {
        private GcmPubSub()
        {
        }

        public static GcmPubSub GetInstance(Context context) => new GcmPubSub();

        public void Subscribe(string registrationToken, string topic, Bundle extras)
        {
        }
    }

    public sealed class GoogleCloudMessaging : Java.Lang.Object
    {
        public const string InstanceIdScope = "GCM";

        private GoogleCloudMessaging()
        {
        }
    }
}

namespace Android.Gms.Gcm.Iid
{
    // One instance id for the process; a token is made up from it, and deleting it makes a new one.
    public sealed class InstanceID : Java.Lang.Object
    {
        private static readonly InstanceID Instance = new InstanceID();
        private string _id = NewId();

        private InstanceID()
        {
        }

        public static InstanceID GetInstance(Context context) => Instance;

        public void DeleteInstanceID()
        {
            _id = NewId();
        }

        public string GetToken(string authorizedEntity, string scope, Bundle options) => "gcm:" + _id;

        private static string NewId() => Guid.NewGuid().ToString("N");
    }
}
