using System.Collections.Generic;
using System.Linq;
using Android.Util;
using GalneNix.Models.UserTacking;
using GalneNix.Services;
using AActivity = Android.App.Activity;
using Forms = Xamarin.Forms.Forms;

namespace GalneNix.Droid.Services
{
    /// <summary>
    /// Tracked actions go to Adobe Mobile analytics as actions with their context data (key/value pairs), the way
    /// the SDK logs them ("ADBMobile"); lifecycle data also starts the SDK's lifecycle collection on the activity on
    /// screen (Config.CollectLifecycleData).
    /// </summary>
    public class AndroidAdobeTrackingService : IUserTrackingService
    {
        private const string LogTag = "ADBMobile";

        public void Track(TrackableAction toBeTracked)
        {
            TrackAction("trackAction", toBeTracked);
        }

        public void TrackFromBackground(TrackableAction toBeTracked)
        {
            TrackAction("trackActionFromBackground", toBeTracked);
        }

        public void TrackLifecycleData(TrackableAction toBeTracked)
        {
            var activity = Forms.Context as AActivity;
            if (activity != null)
            {
                Com.Adobe.Mobile.Config.CollectLifecycleData(activity);
            }
            TrackAction("collectLifecycleData", toBeTracked);
        }

        private static void TrackAction(string call, TrackableAction toBeTracked)
        {
            if (toBeTracked == null)
            {
                return;
            }
            var contextData = toBeTracked.ContextData?.GetContextData() ?? new Dictionary<string, string>();
            var data = string.Join(", ", contextData.Select(pair => pair.Key + "=" + pair.Value));
            Log.Info(LogTag, call + " " + (toBeTracked.Id ?? string.Empty) + " {" + data + "}");
        }
    }
}
