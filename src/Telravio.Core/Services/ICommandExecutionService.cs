/*
 * Queues commands for execution. The result variant returns a Task typed with the command's
 * TReturned.
 */
using System.Threading.Tasks;
using Telravio.Core.Models;

namespace Telravio.Core.Services
{
    public interface ICommandExecutionService
    {
        void EnqueueAsync(IEnqueableCommand enqueableCommand);
        Task<TReturned> EnqueueWithResultAsync<TReturned>(IEnqueableCommandWithResult<TReturned> enqueableCommandWithResult);
    }
}
