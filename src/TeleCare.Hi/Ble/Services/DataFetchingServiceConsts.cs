namespace TeleCare.Hi.Ble.Services
{
    /// <summary>
    /// These values are names, not UUIDs. They repeat the TaltalinTioService values, so all copies
    /// must be kept the same.
    /// </summary>
    public static class DataFetchingServiceConsts
    {
        /// <summary>
        /// Configuration file that holds information about the supported feature list and OBLE protocol supported.
        /// </summary>
        public const string ConfigFile = "CONFIGURATION-FILE";

        /// <summary>
        /// Information about the operation times and level overflow count for each of the unique classes, ambient time.
        /// </summary>
        public const string FitBit4Hearing = "FIT-BIT-FOR-HEARING";
    }
}
