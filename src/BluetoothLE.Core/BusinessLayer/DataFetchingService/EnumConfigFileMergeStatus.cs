namespace BluetoothLE.Core.BusinessLayer.DataFetchingService
{
    /// <summary>
    /// Outcome of ConfigFileProcessor.MergeConfigFiles. Only Success gives a merged file.
    /// </summary>
    public enum EnumConfigFileMergeStatus
    {
        Success,
        NoConfigFile,
        BrandMismatch,
        BinauralFittingMismatch,
        ProgramMismatch
    }
}
