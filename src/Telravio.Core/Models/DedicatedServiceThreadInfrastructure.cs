/*
 * Bundles a lock object, a queue of IEnqueableCommand and a ServiceThread so that they can be
 * passed together to a service thread's loop action.
 */
using System.Collections.Generic;

namespace Telravio.Core.Models
{
	public class DedicatedServiceThreadInfrastructure
	{
		public object LockObject { get; private set; }
		public ServiceThread ServiceThread { get; set; }

		public Queue<IEnqueableCommand> Queue { get; private set; }


		public DedicatedServiceThreadInfrastructure(object lockObject, Queue<IEnqueableCommand> queue)
		{
			LockObject = lockObject;
			Queue = queue;
		}
	}
}
