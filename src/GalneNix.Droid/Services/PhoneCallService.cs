using Android.Content;
using GalneNix.Models;
using GalneNix.Services;
using AndroidApplication = Android.App.Application;
using AUri = Android.Net.Uri;

namespace GalneNix.Droid.Services
{
    /// <summary>
    /// Opens the phone's dialer with the number filled in (ACTION_DIAL: the user still starts the call).
    /// </summary>
    public class PhoneCallService : IPhoneCallService
    {
        public const string ActionDial = "android.intent.action.DIAL";

        public PhoneCallResult LaunchDialer(string phoneNumber)
        {
            if (string.IsNullOrWhiteSpace(phoneNumber))
            {
                return new PhoneCallResult(false);
            }
            var intent = new Intent(ActionDial, AUri.Parse("tel:" + phoneNumber.Trim()));
            intent.AddFlags(ActivityFlags.NewTask);
            AndroidApplication.Context.StartActivity(intent);
            return new PhoneCallResult(true);
        }
    }
}
