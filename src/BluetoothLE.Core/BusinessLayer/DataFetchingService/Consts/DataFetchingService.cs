namespace BluetoothLE.Core.BusinessLayer.DataFetchingService.Consts
{
    /// <summary>
    /// Repeats the file names in ConfigFile and FitBit4Hearing. A change here must also be made in
    /// every other copy.
    /// </summary>
    public static class DataFetchingService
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
