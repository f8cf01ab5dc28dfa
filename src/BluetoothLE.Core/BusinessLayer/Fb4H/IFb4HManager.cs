/*
 * Contract that starts the Fb4H operations and returns a task to await.
 */
using System.Threading.Tasks;

namespace BluetoothLE.Core.BusinessLayer.Fb4H
{
    public interface IFb4HManager
    {
        Task StartFb4HOperations();
    }
}
