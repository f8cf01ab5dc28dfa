/*
 * Contract for a queued unit of work: its key, its body, and whether it asks for a dedicated
 * thread.
 */
namespace Telravio.Core.Models
{
    public interface IEnqueableCommand
    {
        EnqueableCommandKey Key { get; set; }
        EnqueableCommandBody Body { get; set; }
        bool DedicatedThread { get; set; }

    }
}
