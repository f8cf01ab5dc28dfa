namespace BluetoothLE.Core.BusinessLayer.Configuration
{
    /// <summary>
    /// Holds the connected device's firmware version and the Hi service identifiers that depend on
    /// it. These are mutable statics shared by every caller.
    /// </summary>
    public static class HiInformation
    {
        public static string FirmwareVersion = "5.0";

        public static string TaltalinHiServiceV5 = "8B821572-0F0C-40BB-B422-3770FA72A864";
        public static string TaltalinHiServiceV6 = "C8F7D5AD-21B2-45B8-87F8-BD49A13EFF49";
        public const string DeviceInfoService = Services.DeviceInformation, FirmwareCharacteristicsUuid = "00002A26-0000-1000-8000-00805F9B34FB", EarCharacteristicsUuid = TaltalinHiService.Ear, HiIdCharacteristicsUuid = TaltalinHiService.HiId, PartnerHiIdCharacteristicsUuid = TaltalinHiService.PartnerHiId;
    }

    ///<summary>
    /// Contains the descriptions about the device services
    ///</summary>
    public static class Services
    {
        //
        // Taltalin Bonding Service
        //
        public const string TaltalinBonding = "0A23AE62-C4C2-43D1-87B1-E8C83839A063";

        //
        // Apple Mfi Service
        //

        // R: Authentication, RW: Authorisation
        public const string Mfi = "7D74F4BD-C74A-4431-862C-CCE884371592";

        public const string MfiAuthentication = "8341F2B4-C013-4F04-8197-C4CDB42E26DC";

        //
        // Taltalin Terminal IO Service
        //
        public const string TaltalinTerminalIo = "8B82105D-0F0C-40BB-B422-3770FA72A864";

        //
        // Universal Service Type Assigned Numbers Services
        //
        
        // Device information
        public const string DeviceInformation = "0000180A-0000-1000-8000-00805F9B34FB";
        // Battery Level
        public const string BatteryService = "0000180F-0000-1000-8000-00805F9B34FB";

        // Programming Service
        public const string TaltalinProgrammingService = "C8F7A831-21B2-45B8-87F8-BD49A13EFF49";

        /// <summary>
        /// Firmware whose version starts with "6." or "7." uses the V6 service. Every other
        /// version, including "5.0", uses V5.
        /// </summary>
        public static string TaltalinHi
        {
            get
            {
                // Plain prefix checks, so "60.1" would not match but "6.x" and "7.x" always do.
                if (HiInformation.FirmwareVersion.StartsWith("6.") || HiInformation.FirmwareVersion.StartsWith("7."))
                {
                    return HiInformation.TaltalinHiServiceV6;
                }
                else
                {
                    return HiInformation.TaltalinHiServiceV5;
                }
            }
            
        }

    }

    ///<summary>
    /// Contains the descriptions about the device characteristics
    ///</summary>
    public static class TaltalinHiService
    {
        //
        // Taltalin Hi Service
        //

        // Ear
        public const string Ear = "8B8246C8-0F0C-40BB-B422-3770FA72A864";

        // The names the pairing manager reads them by
        public const string Crc = ConfigurationCheck, WearSide = Ear, UniqueHiId = HiId;

        // Hi ID  
        public const string HiId = "8B82F55D-0F0C-40BB-B422-3770FA72A864";

        // Partner Hi ID  
        public const string PartnerHiId = "8B820369-0F0C-40BB-B422-3770FA72A864";

        // Configuration Check  
        public const string ConfigurationCheck = "8B823656-0F0C-40BB-B422-3770FA72A864";

        // BCC  
        public const string BasicControlCommand = "8B8276E8-0F0C-40BB-B422-3770FA72A864";

        // OBLE Volume  
        public const string ObleVolume = "8B820C6D-0F0C-40BB-B422-3770FA72A864";

        // active program info
        // Notify the active program, volume, hearing program on/off state which can be changed here and other places
        public static string ActiveProgramInfo
        {
            // Chooses the characteristic by the same 6.x/7.x prefix rule as the Hi service.
            get
            {
                if (HiInformation.FirmwareVersion.StartsWith("6.") || HiInformation.FirmwareVersion.StartsWith("7."))
                {
                    return ActiveProgramInfoV6;
                }
                else
                {
                    return ActiveProgramInfoV5;
                }
            }
        }

        public const string ActiveProgramInfoV6 = "C8F7FAC0-21B2-45B8-87F8-BD49A13EFF49";
        public const string ActiveProgramInfoV5 = "8B8225E0-0F0C-40BB-B422-3770FA72A864";
        
        // advanced control command character
        // extend the BCC service with tinnitus, communication bar and heari sense
        public static string AdvancedControlCommand
        {
            // 6.1 and later, and all 7.x, use the v61 characteristic. 6.0 and every other major
            // use v60.
            get
            {
                if (IsHigherFirwareVersion(HiInformation.FirmwareVersion, 1))
                {
                    return AdvancedControlCommandv61;
                }
                else
                {
                    return AdvancedControlCommandv60;
                }
            }
        }

        public const string AdvancedControlCommandv60 = "C8F76C2C-21B2-45B8-87F8-BD49A13EFF49";
        public const string AdvancedControlCommandv61 = "C8F74FFB-21B2-45B8-87F8-BD49A13EFF49";

        // audio indicator
        public const string AudioIndicator = "C8F7EA2F-21B2-45B8-87F8-BD49A13EFF49";

        // configuration file
        // extend the programing service with configuration file provisioning from a mobile accessory (“configuration file mode”)
        public const string ConfigurationFile = "C8F76C20-21B2-45B8-87F8-BD49A13EFF49";

        // fb4h data
        public const string Fb4HData = "C8F73C59-21B2-45B8-87F8-BD49A13EFF49";

        /// <summary>
        /// Expects a single-digit major followed by '.', e.g. "6.1". The substring lengths use the
        /// dot index, so for "6.1" both lengths are 1 and give 6 and 1. A version without a dot
        /// makes the start index -2 and throws.
        /// </summary>
        public static bool IsHigherFirwareVersion(string firmwareVersion, int supportedLowerMinorVersion)
        {
            int versionDotIndex = firmwareVersion.IndexOf(".", System.StringComparison.OrdinalIgnoreCase);
            int majorVersion = System.Convert.ToInt32(firmwareVersion.Substring(versionDotIndex - 1, versionDotIndex));
            int minorVersion = System.Convert.ToInt32(firmwareVersion.Substring(versionDotIndex + 1, versionDotIndex));

            // Only majors 6 and 7 can qualify. Major 7 qualifies at any minor.
            if ((majorVersion == 6 && minorVersion >= supportedLowerMinorVersion) || (majorVersion == 7 && minorVersion >= 0))
            {
                return true;
            }
            return false;
        }
    }
}
