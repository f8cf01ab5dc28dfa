using System.Threading.Tasks;

namespace TeleCare.Hi.Ble.Services
{
    public interface IFb4HManager
    {
        /// <summary>
        /// Returns a Task with no result, so callers can only await completion or failure.
        /// </summary>
        Task StartFb4HOperations();
    }
}
