/*
 * Activity kinds an IAadManager reports, plus None and Invalid markers.
 */
namespace BluetoothLE.Core.BusinessLayer.Manager
{
    public enum EnumActivityType
    {
        None,
        NotMoving,
        Moving,
        Car,
        Bike,
        Invalid
    }
}
