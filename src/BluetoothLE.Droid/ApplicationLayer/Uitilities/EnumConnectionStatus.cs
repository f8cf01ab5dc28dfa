/*
 * Names connection states as integer-backed enum values.
 */
namespace BluetoothLE.Droid.ApplicationLayer.Uitilities
{
    public enum EnumConnectionStatus
    {
        DiscoveryFailed = 0,
        Bonded = 1,
        UnBonded = 2,
        /// <summary>
        /// Implicitly gets value 3, following UnBonded.
        /// </summary>
        Connected
    }
}
