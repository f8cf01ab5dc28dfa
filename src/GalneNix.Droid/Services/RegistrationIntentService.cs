/*
 * Gets a Google Cloud Messaging registration token in the background and stores it through
 * DeviceTokenHelper. RunIntentInService takes a partial wake lock and starts this service.
 * OnHandleIntent, which IntentService runs on its worker thread, replaces the instance ID, fetches
 * and stores a token, and releases the wake lock in finally, so it is let go even when the fetch
 * throws. One static lock guards both the wake lock and the token work.
 */
using System;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Util;
using GalneNix.Services;

namespace GalneNix.Droid.Services
{
    [Service(Exported = false)]
    [IntentFilter(new[] { "com.google.android.c2dm.intent.RECEIVE" })]
    public class RegistrationIntentService : IntentService
    {
        private static readonly object locker = new object();

        private static PowerManager.WakeLock sWakeLock;

        public RegistrationIntentService()
            : base("RegistrationIntentService")
        {
        }

        protected override void OnHandleIntent(Intent intent)
        {
            try
            {
                Log.Info("RegistrationIntentService", "Calling InstanceID.GetToken");
                string token;
                // The instance ID is deleted before GetToken, so the token is fetched for a fresh
                // ID. The lock keeps two intents from interleaving the delete and the fetch.
                lock (locker)
                {
                    Android.Gms.Gcm.Iid.InstanceID.GetInstance(this).DeleteInstanceID();
                    var senderId = "YOUR_GCM_SENDER_ID";
                    string scopeOrTag = Android.Gms.Gcm.GoogleCloudMessaging.InstanceIdScope;
                    token = Android.Gms.Gcm.Iid.InstanceID.GetInstance(this).GetToken(senderId, scopeOrTag, null);
                    Log.Info("RegistrationIntentService", "GCM Registration Token: " + token);
                    DeviceTokenHelper.StoreGCMToken(token);
                }
            }
            catch (System.Exception e)
            {
                // Any failure is logged and not rethrown. In that case no token is stored.
                Telravio.Core.Logging.Log.Exception(e);
            }
            finally
            {
                lock (locker)
                {
                    // The wake lock is held only if RunIntentInService acquired it. A service
                    // started any other way finds it null or not held.
                    if (sWakeLock != null && sWakeLock.IsHeld)
                    {
                        sWakeLock.Release();
                    }
                }
            }
        }

        public static void RunIntentInService(Context context, Intent intent)
        {
            lock (locker)
            {
                // The wake lock is created once and reused. Android wake locks count acquisitions
                // by default, so each Acquire below needs its matching release in OnHandleIntent.
                if (sWakeLock == null)
                {
                    sWakeLock = PowerManager.FromContext(context).NewWakeLock(WakeLockFlags.Partial, "My WakeLock Tag");
                }
            }
            sWakeLock.Acquire();
            intent.SetClass(context, typeof(RegistrationIntentService));
            context.StartService(intent);
        }

        void Subscribe(string token)
        {
            var pubSub = Android.Gms.Gcm.GcmPubSub.GetInstance(this);
            pubSub.Subscribe(token, "/topics/global", null);
        }
    }
}
