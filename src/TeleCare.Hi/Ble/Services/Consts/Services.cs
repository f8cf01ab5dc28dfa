namespace TeleCare.Hi.Ble.Services.Consts
{
  /// <summary>
  /// This class contains the UUIDs for generic services
  /// </summary>
  public static class Services
  {
    /// <summary>
    /// TALTALIN Hearing Instrument services
    /// </summary>
    public const string TaltalinHi = "8B821572-0F0C-40BB-B422-3770FA72A864";

    /// <summary>
    /// TALTALIN Bonding services. This service is used to request pairing.
    /// </summary>
    public const string TaltalinBonding = "0A23AE62-C4C2-43D1-87B1-E8C83839A063";

    /// <summary>
    /// MFi service identifier.
    /// </summary>
    public const string Mfi = "7D74F4BD-C74A-4431-862C-CCE884371592";
    public const string MfiAuthentication = "8341F2B4-C013-4F04-8197-C4CDB42E26DC";

    public const string TaltalinTerminalIo = "8B82105D-0F0C-40BB-B422-3770FA72A864";

    /// <summary>
    /// Standard Device Information service identifier.
    /// </summary>
    public const string DeviceInformation = "0000180A-0000-1000-8000-00805F9B34FB";

    /// <summary>
    /// Standard Battery service identifier.
    /// </summary>
    public const string BatteryService = "0000180F-0000-1000-8000-00805F9B34FB";
  }
}
