namespace TeleCare.Hi.Ble.Services.Consts
{
    /// <summary>
    /// A same-named copy in a separate namespace. Both copies must hold the same value.
    /// </summary>
    public static class BatteryService
    {
        /// <summary>
        /// Battery service for Read, Write and Notify options.
        /// </summary>
        public const string BatteryLevel = "00002A19-0000-1000-8000-00805F9B34FB";
    }
}
