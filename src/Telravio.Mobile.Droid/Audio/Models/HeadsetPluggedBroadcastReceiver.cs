using System;
using Android.Content;
using Telravio.Mobile.Droid.Audio.Utils;

namespace Telravio.Mobile.Droid.Audio.Models
{
    internal class HeadsetPluggedBroadcastReceiver : BroadcastReceiver
    {
        public Action<bool> CallbackHeadsetConnected { get; set; }

        /// <summary>
        /// Ignores the intent extras and re-reads the state from the audio manager, so the reported
        /// value matches IsHeadsetConnected.
        /// </summary>
        public override void OnReceive(Context context, Intent intent)
        {
            var headsetConnected = IsHeadsetConnected();

            CallbackHeadsetConnected?.Invoke(headsetConnected);
        }

        /// <summary>
        /// Returns false whenever Bluetooth A2DP is on, even with a wired headset plugged in.
        /// </summary>
        public static bool IsHeadsetConnected()
        {
            var audioManager = AudioManager.Instance;
            
            // Interesting functionality I found about bluetooth works with Android atm:
            // If you connect a bluetooth speaker that would normally prevent the wired headset flag from going off,
            // it will get connected but it just stays in the sound card as "sco" eventhough "a2dp" should be enabled.
            // If we wait some time. It changes to the normal "a2dp" sound card.
            // Therefore with the line below, I defined that wired headset is connected only if the bluetooth is off.
            
            return !audioManager.BluetoothA2dpOn && audioManager.WiredHeadsetOn;
        }
    }
}
