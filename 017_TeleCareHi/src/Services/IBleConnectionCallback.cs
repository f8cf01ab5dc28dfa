using TeleCare.Hi.Types;

namespace TeleCare.Hi.Services
{
    public interface IBleConnectionCallback
    {
        void ConnectionChanged(EnumBleConnectionState connectionState);
        /// <summary>
        /// Reports the loss of a single instrument, apart from overall state changes.
        /// </summary>
        void OneHiDisconnected();
    }
}
