// Stand-in for the Adobe Mobile (Marketing Cloud) SDK's Com.Adobe.Mobile.Config: analytics set-up; nothing is sent.
using Android.App;
using Android.Content;

namespace Com.Adobe.Mobile
{
    public sealed class Config : Java.Lang.Object
    {
        private Config()
        {
        }

        public static void CollectLifecycleData(Activity activity)
        {
        }

        public static void SetContext(Context context)
        {
        }
    }
}
