/*
 * Result of an ear-side lookup: success flag, message and EnumEarSide value; a default instance
 * reads as failed, with a null message.
 */
using Foundation.Core.BusinessLayer.Configuration;

namespace GalneNix.Models.Bluetooth
{
    public struct GetEarSideResult
    {
        public bool Success { get; private set; }

        public string Message { get; private set; }

        public EnumEarSide EarSide { get; private set; }

        public GetEarSideResult(bool success, string message, EnumEarSide earSide) : this()
        {
            Success = success;
            Message = message;
            EarSide = earSide;
        }
    }
}
