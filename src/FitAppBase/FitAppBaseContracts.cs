namespace DORVINIX.SAT.FittingApps.FitAppBaseContracts
{
    /// <summary>
    /// The side of a hearing aid as the fitting cloud names it.
    /// </summary>
    public enum Side
    {
        Left,
        Right
    }

    public enum ConfirmationResult
    {
        Undefined,
        Confirmed,
        Cancel
    }

    /// <summary>
    /// What went wrong on the phone while the fitting cloud programmed the hearing aids; sent back in every answer.
    /// Init is the state a connection starts in and keeps when nothing goes wrong.
    /// </summary>
    public enum CloudProErrorCode
    {
        NoError,
        Init = NoError,
        Unknown,
        Internal,
        NoConnection,
        BluetoothNotActive,
        BluetoothUnavailable,
        HearingAidConnect,
        IncompatibleDeviceFW5,
        DeviceNotThere,
        NotThereIncompatible,
        HaBleCommandGattNotDefined,
        HiCommunication,
        HiNotConnected,
        DtoNotSupported,
        CouldNotReestablishBleConnection,
        NotInDataStore,
        AndroidVersionNeedsToBeUpdated
    }
}
