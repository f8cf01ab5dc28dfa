namespace GalneNix.Services
{
    using System;

    /// <summary>
    /// The timer service interface.
    /// </summary>
    public interface ITimerService
    {
        /// <summary>
        /// Start timer for the specified interval.
        /// A lambda function will be executed on each interval completion.
        /// </summary>
        /// <param name="interval">
        /// The interval.
        /// </param>
        /// <param name="onTimerElapsed">
        /// The function to be executed after the interval is completed.
        /// </param>
        void StartTimer(TimeSpan interval, Func<bool> onTimerElapsed);
    }
}
