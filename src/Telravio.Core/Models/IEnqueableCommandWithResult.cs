/*
 * Extends the queued command with a body that produces TReturned, plus a TaskCompletionSource
 * through which that result can be handed back. The non-generic interface lets such commands be
 * handled without naming TReturned.
 */
using System.Threading.Tasks;

namespace Telravio.Core.Models
{
    public interface IEnqueableCommandWithResult : IEnqueableCommand { }

    public interface IEnqueableCommandWithResult<TReturned> : IEnqueableCommandWithResult, IEnqueableCommand
    {
        EnqueableCommandBodyWithResult<TReturned> BodydWithResult { get; set; }
        TaskCompletionSource<TReturned> TaskCompletionSource { get; set; }

    }
}
