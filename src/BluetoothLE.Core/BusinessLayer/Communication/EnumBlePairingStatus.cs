/*
 * Lists the outcome codes of pairing, from discovery and connection through validation,
 * authentication and config merge to the overall result, followed by alias names for some of them.
 */
namespace BluetoothLE.Core.BusinessLayer.Communication
{
    public enum EnumBlePairingStatus
    {
        /// <summary>
        /// Values run implicitly from 0 in declaration order, so inserting a member changes every
        /// later number that may be stored or compared elsewhere.
        /// </summary>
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
        PairingAlreadyGoingOn,
        FirmwareValidationFailed,
        FirmwareValidationSuccess,
        BONDING_FAILED,
        NO_DEVICES_SCANNED,
        PARTNER_DEVICE_NOT_PELAIRED,
        // The app's own names for the outcomes the pairing manager returns.
        Succeeded = PairingSuccess,
        /// <summary>
        /// Each alias shares its target's number, so Succeeded, Paired and PairedToAnyDevice all
        /// equal PairingSuccess; a switch cannot list two names of one value, and ToString returns
        /// only one of them.
        /// </summary>
        Paired = PairingSuccess,
        PairedToAnyDevice = PairingSuccess,
        ValidationOfFirmwareVersionFailed = FirmwareValidationFailed,
        /// <summary>
        /// FirmwareUpdated equals FirmwareValidationFailed, so testing for either matches the same
        /// value.
        /// </summary>
        FirmwareUpdated = FirmwareValidationFailed,
        // A firmware update that succeeded: the aids no longer match the stored firmware version.
        BLEStatus_Successful = FirmwareValidationFailed,
        NoSuccessBecauseNoDeviceFound = HiDiscoveyFailed,
        PoweredOffHi = HiConnectFailed,
        PairingInProgress = PairingAlreadyGoingOn
    }
}
