/*
 * Starts a timer with an interval and callback, then restarts, stops or queries it.
 */
using System;

namespace TeleCare.Hi.Services
{
    public interface ITimer
    {
        void StartTimer(long interval, Action callback);
        void RestartTimer(long interval);
        void StopTimer();
        bool IsTimerRunning();
    }
}
