using System.Threading.Tasks;
using TeleCare.Hi.Ble.Models;
using Plugin.BLE.Abstractions.Contracts;
using TeleCare.Hi.Core.Models;
using TeleCare.Hi.Models;
namespace TeleCare.Hi.Ble.Services
{
    public interface IBleCommandManager
    {
        /// <summary>
        /// Leaving hiDevice null leaves the choice of device to the implementation.
        /// </summary>
        Task<bool> ExecuteCommand(ICommand command, IDevice hiDevice = null);
    }
}
