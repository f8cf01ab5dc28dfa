/*
 * Outcome of an Fb4H calculation, with Success explicitly 0 and Failure 1.
 */
namespace BluetoothLE.Core.BusinessLayer.Fb4H
{
    public enum EnumFb4HCalculationStatus
    {
        Success = 0,
        Failure = 1
    }
}
