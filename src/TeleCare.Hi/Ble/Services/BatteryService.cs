namespace TeleCare.Hi.Ble.Services
{
    /// <summary>
    /// <para>
    /// The Battery Service exposes the state of a device's battery.
    /// </para>
    /// <para>
    /// The Battery Service is instantiated as a Primary Service.
    /// </para>
    /// </summary>
    public static class BatteryService
    {
        /// <summary>
        /// Battery service for Read, Write and Notify options.
        /// </summary>
        public const string BatteryLevel = "00002A19-0000-1000-8000-00805F9B34FB";

    }
}
