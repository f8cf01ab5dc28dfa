/*
 * Starts a Xamarin.Forms Device timer; the callback keeps the timer repeating for as long as it
 * returns true.
 */
using System;

using Xamarin.Forms;

namespace GalneNix.Services
{
    public class TimerService : ITimerService
    {
        public void StartTimer(TimeSpan interval, Func<bool> onTimerElapsed)
        {
            Xamarin.Forms.Device.StartTimer(interval, onTimerElapsed);
        }
    }
}
