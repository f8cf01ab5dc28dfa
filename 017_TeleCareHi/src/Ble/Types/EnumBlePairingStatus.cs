namespace TeleCare.Hi.Ble.Types
{
    /// <summary>
    /// The order of members fixes their integer values starting at 0, so inserting a member shifts
    /// every later value. Success and failure statuses sit next to each other in pairs.
    /// </summary>
    public enum EnumBlePairingStatus
    {
        None,
        FlightModeOn,
        BluetoothOff,
        HiDiscoveySuccess,
        HiDiscoveyFailed,
        HiDiscoveryCountExceded,
        HiConnectFailed,
        HiConnectSuccess,
        SameEarSideConnected,
        InvalidHiPairConnected,
        HiValidationFailed,
        HiValidationSuccess,
        ConfigFileIsValid,
        ConfigFileIsInValid,
        CrcAuthenticationFailed,
        CrcAuthenticationSuccess,
        BrandAuthenticationFailed,
        BrandAuthenticationSuccess,
        AcousticPairingFailed,
        AcousticPairingSuccess,
        TemplateVersionMajorMismatch,
        ConfigRegisterCountMismatch,
        BrandCodeMismatch,
        NeutralBrandFlagMismatch,
        SmartPairingMismatch,
        BinauralFittingMismatch,
        BoostRequestMismatch,
        PlatformMismatch,
        NoProgramsFound,
        ProgramCountMismatch,
        ProgramActiveMismatch,
        ConfigMergeFailed,
        ConfigMergeSuccess,
        ActiveProgramInfoReadFailed,
        NotificationRegistrationFailed,
        PairingTimeOut,
        PairingCancelled,
        PairingFailed,
        PairingSuccess,
        PairingAlreadyGoingOn
    }
}
