namespace GalneNix.Services
{
    /// <summary>
    /// Motion Sensor service
    /// </summary>
    public interface IMotionSensorService
    {
        /// <summary>
        /// Is disabled
        /// </summary>
        bool IsDisabled { get; }

        /// <summary>
        /// Disable the motion senso
        /// </summary>
        void Disable();

        /// <summary>
        /// Enable the motion sensor
        /// </summary>
        void Enable();

        /// <summary>
        /// Init the BT handler
        /// </summary>
        void InitBtHandler();
    }
}
