namespace TeleCare.Hi.Ble.Services
{
    /// <summary>
    /// Duplicates BatteryService.BatteryLevel, the standard Battery Level characteristic.
    /// </summary>
    public static class BatteryServiceConsts
    {
        /// <summary>
        /// Battery service for Read, Write and Notify options.
        /// </summary>
        public const string BatteryLevel = "00002A19-0000-1000-8000-00805F9B34FB";
    }
}
