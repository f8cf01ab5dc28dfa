/*
 * Computes today's 19:00 trigger time from the device clock. It also tells whether that time has
 * passed and whether today's day of month is even.
 */
using System;

namespace GalneNix.Services
{
    public class SatisfactionTriggerHourService
    {
        public const int RepeatCount = 8;
        public const int IntervalDays = 2;

        public int TriggerHour => 19;
        public DateTime Now => DateTime.Now;

        public virtual DateTime Today => new DateTime(Now.Year, Now.Month, Now.Day, 0, 0, 0);
        public virtual DateTime TodayAtTriggerHour => new DateTime(Now.Year, Now.Month, Now.Day, TriggerHour, 0, 0);

        public virtual bool IsAfterTriggerHour
        {
            get
            {
                // Strictly later: at exactly 19:00:00 this is still false.
                return Now > TodayAtTriggerHour;
            }
        }

        public virtual bool IsTodayEven
        {
            // Uses the day of the month, so the 31st and the following 1st are both odd.
            get { return IsEven(TodayAtTriggerHour.Day); }
        }

        private static bool IsEven(int number)
        {
            return (number % 2) == 0;
        }
    }
}
