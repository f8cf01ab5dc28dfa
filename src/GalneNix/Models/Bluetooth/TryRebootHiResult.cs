/*
 * Success flag plus message; default(TryRebootHiResult) reads as unsuccessful with a null message.
 */
namespace GalneNix.Models.Bluetooth
{
    public struct TryRebootHiResult
    {
        public bool Success { get; private set; }

        public string Message { get; private set; }

        public TryRebootHiResult(bool success, string message) : this()
        {
            Success = success;
            Message = message;
        }
    }
}
