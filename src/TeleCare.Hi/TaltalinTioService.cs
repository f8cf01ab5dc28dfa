/// <summary>
/// Shares its characteristic identifiers with the same-named class under Services.Consts, which is
/// declared in a namespace, while this one sits in the global namespace. A changed identifier must
/// be changed in both places. ConfigFile and FitBit4Hearing are plain names, not UUIDs.
/// </summary>
public static class TaltalinTioService
{
    ///<summary>Generic Attribute Profile (GATT) service for TIO Connection Scheduling Protocol used to transport credit-based (L2CAP) connection information.
    /// </summary>
    public const string ProtocolChoice = "8B82CD2D-0F0C-40BB-B422-3770FA72A864";

    ///<summary>
    /// Credit Characteristic of the Generic Attribute Profile (GATT) service TIO Connection Scheduling Protocol.
    /// </summary>
    public const string CreditsTx = "8B82A76F-0F0C-40BB-B422-3770FA72A864";

    ///<summary>
    /// Credit Characteristic of the Generic Attribute Profile (GATT) service TIO Connection Scheduling Protocol.
    /// </summary>
    public const string CreditsRx = "8B82F3B9-0F0C-40BB-B422-3770FA72A864";

    ///<summary>
    /// Data Characteristic of the Generic Attribute Profile (GATT) service TIO Connection Scheduling Protocol.
    /// </summary>
    public const string DataTx = "8B82B999-0F0C-40BB-B422-3770FA72A864";

    ///<summary>
    /// Data Characteristic of the Generic Attribute Profile (GATT) service TIO Connection Scheduling Protocol.
    /// </summary>
    public const string DataRx = "8B822409-0F0C-40BB-B422-3770FA72A864";

    /// <summary>
    /// Configuration file that holds information about the supported feature list and OBLE protocol supported.
    /// </summary>
    public const string ConfigFile = "CONFIGURATION-FILE";

    /// <summary>
    /// Information about the operation times and level overflow count for each of the unique classes, ambient time.
    /// </summary>
    public const string FitBit4Hearing = "FIT-BIT-FOR-HEARING";
}
