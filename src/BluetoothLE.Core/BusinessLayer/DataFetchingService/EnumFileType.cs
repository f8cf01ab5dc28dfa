/*
 * Distinguishes the configuration file from Fb4H data; the values are 0 and 1.
 */
namespace BluetoothLE.Core.BusinessLayer.DataFetchingService
{
    public enum EnumFileType
    {
        ConfigFile,
        Fb4H
    }
}
