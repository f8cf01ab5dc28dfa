/*
 * Lists location states as an enum whose members are numbered upward from 0.
 */
namespace BluetoothLE.Droid.ApplicationLayer.Uitilities
{
    public enum LocationStatus
    {
        /// <summary>
        /// Value 0, so an unassigned field holds Unknown.
        /// </summary>
        Unknown,
        On,
        Off,
        LocationSettingsStatusSuccess,
        LocationSettingsStatusResolutionRequired,
        LocationSettingsStatusInadequate
    }
}
