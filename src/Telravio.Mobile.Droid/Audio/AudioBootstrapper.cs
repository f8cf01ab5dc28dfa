/*
 * Connects Android headset-plug broadcasts to the speaker service. Init gets the shared service
 * instance and registers a receiver whose callback reports each plug change to it.
 */
using Android.Content;
using Android.App;
using Telravio.Mobile.Audio.Services;
using Telravio.Mobile.Droid.Audio.Models;
using Telravio.Mobile.Droid.Audio.Services;

namespace Telravio.Mobile.Droid.Audio
{
    internal static class AudioBootstrapper
    {
        public static void Init(Context mainActivityContext)
        {
            var currentInstance = AndroidSpeakerService.SingletonInstance;
            if (currentInstance == null) {
                // The constructor assigns itself to SingletonInstance, so later Init calls find
                // this one.
                currentInstance = new AndroidSpeakerService();
            }

            mainActivityContext.RegisterReceiver(
                new HeadsetPluggedBroadcastReceiver()
                {
                    CallbackHeadsetConnected = currentInstance.OnHeadsetPluggedChangedCallback
                },
                new IntentFilter("android.intent.action.HEADSET_PLUG"));
        }
    }
}
