/*
 * Success flag plus message, set once by the constructor; as a class, variables of this type can
 * be null.
 */
namespace GalneNix.Models.Bluetooth
{
    public class WriteDeviceTypeResult
    {
        public bool Success { get; private set; }

        public string Message { get; private set; }

        public WriteDeviceTypeResult(bool success, string message)
        {
            Success = success;
            Message = message;
        }
    }
}
