namespace BluetoothLE.Core.BusinessLayer.DataStructures
{
    /// <summary>
    /// The running figures behind one day's Fb4HSummary, one row a day keyed by its date string: the
    /// aids' operation timer readings (minutes) at the first and last read of the day, the gaps to the
    /// neighbouring days, and the minutes spent in each listening situation without and with wind.
    /// </summary>
    public class Fb4HCalculationDetails
    {
        [PrimaryKey]
        public string Date { get; set; }

        public int FirstKnownOpTimer { get; set; }

        public int LastKnownOpTimer { get; set; }

        public int NextDayOpTimerGap { get; set; }

        public int PreviousDayOpTimerGap { get; set; }

        public int WindlessMinutes { get; set; }

        public int WindnoiseMinutes { get; set; }

        public int WindlessQuietMinutes { get; set; }

        public int WindlessSpeechInQuietMinutes { get; set; }

        public int WindlessNoiseMinutes { get; set; }

        public int WindlessSpeechInNoiseMinutes { get; set; }

        public int WindlessCarMinutes { get; set; }

        public int WindlessMusicMinutes { get; set; }

        public int WindnoiseQuietMinutes { get; set; }

        public int WindnoiseSpeechInQuietMinutes { get; set; }

        public int WindnoiseNoiseMinutes { get; set; }

        public int WindnoiseSpeechInNoiseMinutes { get; set; }

        public int WindnoiseCarMinutes { get; set; }

        public int WindnoiseMusicMinutes { get; set; }
    }
}
