/*
 * Settings for ServiceThread: which thread type to start, the action each loop round runs, the
 * interval between rounds in milliseconds (100 by default), and the infrastructure handed to that
 * action.
 */
using System;
using Telravio.Core.Types;

namespace Telravio.Core.Models
{
	public struct ServiceThreadCreationArgs
	{
		public ServiceThreadType ThreadType { get; private set; }
		public Action<DedicatedServiceThreadInfrastructure> ToBeExecutedInThread { get; private set; }
		public int ThreadLoopInterval { get; private set; }

		/// <summary>
		/// Unlike the other properties, this one has a public setter, so it can be replaced after
		/// construction.
		/// </summary>
		public DedicatedServiceThreadInfrastructure DedicatedServiceThreadInfrastructure { get; set; }

		public ServiceThreadCreationArgs(ServiceThreadType threadType, Action<DedicatedServiceThreadInfrastructure> toBeExecutedInThread, DedicatedServiceThreadInfrastructure dedicatedServiceThreadInfrastructure, int threadLoopInterval = 100) : this()
		{
			ThreadType = threadType;
			ToBeExecutedInThread = toBeExecutedInThread;
			ThreadLoopInterval = threadLoopInterval;
			DedicatedServiceThreadInfrastructure = dedicatedServiceThreadInfrastructure;
		}
		
		public override string ToString()
		{
			// Only the thread type and the interval are printed; the action and the infrastructure
			// are left out.
			return string.Format("{0}: {1}, {2}: {3}", "ThreadType", ThreadType, "ThreadLoopInterval", ThreadLoopInterval);
		}
	}
}
