/*
 * Contract that sends a command and reports through its task whether execution succeeded.
 */
using System.Threading.Tasks;
using Foundation.Core.BusinessLayer.Commands;

namespace BluetoothLE.Core.BusinessLayer.Communication
{
    public interface IBleCommandManager
    {
        Task<bool> ExecuteCommand(ICommand command);
    }
}
