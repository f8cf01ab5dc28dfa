namespace BluetoothLE.Core.BusinessLayer.DataStructures
{
    /// <summary>
    /// A day's listening effort, from Level1 (least) to Level6 (most).
    /// </summary>
    public enum EnumListeningEffortLevel
    {
        Level1,
        Level2,
        Level3,
        Level4,
        Level5,
        Level6
    }
}
