namespace TeleCare.Hi.Ble.Types
{
    /// <summary>
    /// Selects which file to fetch.
    /// </summary>
    public enum EnumFileType
    {
        ConfigFile,
        Fb4H
    }
}
