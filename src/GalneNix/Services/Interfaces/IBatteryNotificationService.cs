namespace GalneNix.Services.Interfaces
{
    using System;

    /// <summary>
    /// Handles battery notifications for the applictation
    /// </summary>
    public interface IBatteryNotificationService
    {
        /// <summary>
        /// Gets or sets the threshold when the device will notify if the battery is low
        /// </summary>
        int LowBatteryThreshold { get; set; }

        /// <summary>
        /// Gets or sets the current state of the battery of the device
        /// </summary>
        int CurrentBatteryState { get; set; }

        /// <summary>
        /// Is called when the battery is low
        /// </summary>
        event EventHandler<int> BatteryLow;

        /// <summary>
        /// Register to the battery state change service of the platform
        /// </summary>
        void Register();

        /// <summary>
        /// Unregister the battery state change service of the platform
        /// </summary>
        void UnRegister();
    }
}
