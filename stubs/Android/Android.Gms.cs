// Stand-in for Google Play Services (Xamarin.GooglePlayServices.*): availability (Success unless the host says
// otherwise), GCM (tokens made up here; no message ever arrives by itself: the host calls
// GcmListenerService.OnMessageReceived), the API client (connects when Play services are available), the
// location-settings check (Success unless the host sets LocationServices.SettingsStatusCode) and its resolution
// (recorded in ActivityHost).
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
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
    // One Play services API a client can be built with (LocationServices.API ...).
    public sealed class Api : Java.Lang.Object
    {
        internal Api(string name)
        {
            Name = name;
        }

        internal string Name { get; }

        public override string ToString() => Name;
    }

    // The connection to Google Play services. Connect() connects at once when Play services are available
    // (GoogleApiAvailability.Instance.AvailabilityResult is Success), else the client stays disconnected.
    public class GoogleApiClient : Java.Lang.Object
    {
        private readonly List<Api> _apis;
        private volatile bool _connected;

        internal GoogleApiClient(List<Api> apis)
        {
            _apis = apis;
        }

        public virtual bool IsConnected => _connected;

        public virtual void Connect()
        {
            _connected = Android.Gms.Common.GoogleApiAvailability.Instance.AvailabilityResult == Android.Gms.Common.ConnectionResult.Success;
        }

        public sealed class Builder : Java.Lang.Object
        {
            private readonly List<Api> _apis = new List<Api>();

            public Builder(Context context)
            {
            }

            public Builder AddApi(Api api)
            {
                _apis.Add(api);
                return this;
            }

            public GoogleApiClient Build() => new GoogleApiClient(new List<Api>(_apis));
        }
    }

    // com.google.android.gms.common.api.CommonStatusCodes (the codes the stand-in answers with).
    public class CommonStatusCodes : Java.Lang.Object
    {
        public const int Success = 0;
        public const int ResolutionRequired = 6;
        public const int ApiNotConnected = 17;

        protected CommonStatusCodes()
        {
        }
    }

    // com.google.android.gms.common.api.Status.
    public sealed class Statuses : Java.Lang.Object
    {
        internal Statuses(int statusCode)
        {
            StatusCode = statusCode;
        }

        public int StatusCode { get; }

        // Shows the system's "turn on location" dialog: recorded; the host answers with Activity.PerformActivityResult.
        public void StartResolutionForResult(Activity activity, int requestCode)
        {
            ActivityHost.Record(new PlatformCall(CallKind.StartResolutionForResult, activity) { RequestCode = requestCode, Target = this });
        }
    }
}

namespace Android.Gms.Location
{
    using Android.Gms.Common.Apis;

    public static class LocationServices
    {
        public static Api API { get; } = new Api("LocationServices.API");

        public static ISettingsApi SettingsApi { get; } = new SettingsClient();

        // Not Android API: what the location-settings check answers (LocationSettingsStatusCodes: 0 Success,
        // 6 ResolutionRequired (the user can switch location on in the system dialog), 8502 SettingsChangeUnavailable).
        public static int SettingsStatusCode { get; set; } = LocationSettingsStatusCodes.Success;

        private sealed class SettingsClient : Java.Lang.Object, ISettingsApi
        {
            // A client that is not connected gets ApiNotConnected, as a check queued on a failed connection does.
            public Task<LocationSettingsResult> CheckLocationSettingsAsync(GoogleApiClient client, LocationSettingsRequest locationSettingsRequest)
            {
                var statusCode = client != null && client.IsConnected ? SettingsStatusCode : CommonStatusCodes.ApiNotConnected;
                return Task.FromResult(new LocationSettingsResult(statusCode));
            }
        }
    }

    public interface ISettingsApi
    {
        Task<LocationSettingsResult> CheckLocationSettingsAsync(GoogleApiClient client, LocationSettingsRequest locationSettingsRequest);
    }

    public sealed class LocationRequest : Java.Lang.Object
    {
        public const int PriorityBalancedPowerAccuracy = 102;

        private LocationRequest()
        {
        }

        internal int Priority { get; private set; } = PriorityBalancedPowerAccuracy;

        public static LocationRequest Create() => new LocationRequest();

        public LocationRequest SetPriority(int priority)
        {
            Priority = priority;
            return this;
        }
    }

    public sealed class LocationSettingsRequest : Java.Lang.Object
    {
        private LocationSettingsRequest(IList<LocationRequest> locationRequests, bool alwaysShow)
        {
            LocationRequests = locationRequests;
            AlwaysShow = alwaysShow;
        }

        internal IList<LocationRequest> LocationRequests { get; }

        internal bool AlwaysShow { get; }

        public sealed class Builder : Java.Lang.Object
        {
            private readonly List<LocationRequest> _requests = new List<LocationRequest>();
            private bool _alwaysShow;

            public Builder()
            {
            }

            public Builder AddLocationRequest(LocationRequest request)
            {
                _requests.Add(request);
                return this;
            }

            public Builder SetAlwaysShow(bool show)
            {
                _alwaysShow = show;
                return this;
            }

            public LocationSettingsRequest Build() => new LocationSettingsRequest(_requests.ToArray(), _alwaysShow);
        }
    }

    public sealed class LocationSettingsStatusCodes : CommonStatusCodes
    {
        public const int SettingsChangeUnavailable = 8502;

        private LocationSettingsStatusCodes()
        {
        }
    }

    public sealed class LocationSettingsResult : Java.Lang.Object
    {
        internal LocationSettingsResult(int statusCode)
        {
            Status = new Statuses(statusCode);
        }

        public Statuses Status { get; }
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
