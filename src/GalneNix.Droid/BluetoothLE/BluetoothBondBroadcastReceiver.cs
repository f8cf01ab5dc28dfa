using System.Globalization;
using System.Threading.Tasks;
using Android.Content;

namespace BluetoothLE.Droid.DataLayer
{
    /// <summary>
    /// Ends one bonding attempt (AndroidPairingManager registers it for ACTION_BOND_STATE_CHANGED while it bonds a
    /// device): true when the device became bonded, false when bonding fell back to not bonded. "Bonding" in between is
    /// not an end.
    /// </summary>
    public class BluetoothBondBroadcastReceiver : BroadcastReceiver
    {
        public const string ActionBondStateChanged = "android.bluetooth.device.action.BOND_STATE_CHANGED";
        public const string ExtraBondState = "android.bluetooth.device.extra.BOND_STATE";
        public const string ExtraPreviousBondState = "android.bluetooth.device.extra.PREVIOUS_BOND_STATE";

        /// <summary>
        /// BluetoothDevice.BOND_NONE, BOND_BONDING, BOND_BONDED.
        /// </summary>
        public const int BondNone = 10;
        public const int BondBonding = 11;
        public const int BondBonded = 12;

        private readonly TaskCompletionSource<bool> _bondingCompletionSource;

        public BluetoothBondBroadcastReceiver(TaskCompletionSource<bool> bondingCompletionSource)
        {
            _bondingCompletionSource = bondingCompletionSource;
        }

        public override void OnReceive(Context context, Intent intent)
        {
            if (intent == null || intent.Action != ActionBondStateChanged)
            {
                return;
            }

            var bondState = ReadInt(intent, ExtraBondState);
            if (bondState == BondBonded)
            {
                _bondingCompletionSource.TrySetResult(true);
            }
            else if (bondState == BondNone)
            {
                _bondingCompletionSource.TrySetResult(false);
            }
        }

        private static int ReadInt(Intent intent, string name)
        {
            var value = intent.Extras?.Get(name);
            int result;
            return value != null && int.TryParse(value.ToString(), NumberStyles.Integer, CultureInfo.InvariantCulture, out result) ? result : -1;
        }
    }
}
