/*
 * Starts an endless background loop for a service when asked to. The constructor maps each
 * ServiceThreadType to an initializer: None does nothing, while Infinite queues ThreadMain on the
 * thread pool. ThreadMain repeatedly calls the given action with the shared infrastructure, then
 * waits the configured interval before the next round.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Telravio.Core.Logging;
using Telravio.Core.Types;

namespace Telravio.Core.Models
{
	public class ServiceThread
	{
		private readonly Dictionary<ServiceThreadType, Action<ServiceThreadCreationArgs>> _initForThreadType;

		public ServiceThread(ServiceThreadCreationArgs creationArgs)
		{
			_initForThreadType = new Dictionary<ServiceThreadType, Action<ServiceThreadCreationArgs>>
			{
				{ServiceThreadType.None, OnNoThreadTypeToInitialize},
				{ServiceThreadType.Infinite, OnInfiniteTypeToInitialize}
			};

			var threadType = creationArgs.ThreadType;
			// Thread types missing from the table are ignored, so the object is created without
			// any loop.
			if (!_initForThreadType.ContainsKey(threadType))
			{
				return;
			}

			_initForThreadType[threadType](creationArgs);
		}

		private void OnNoThreadTypeToInitialize(ServiceThreadCreationArgs args)
		{

		}

		private void OnInfiniteTypeToInitialize(ServiceThreadCreationArgs args)
		{
			// Task.Run returns at once, so this log line is written as soon as the loop is queued,
			// not after it has started.
			Task.Run(() => ThreadMain(args));
			Log.Message(string.Format("Service thread created for: {0}", args));
		}

		private static void ThreadMain(ServiceThreadCreationArgs creationArgs)
		{
			var interval = creationArgs.ThreadLoopInterval;
			var toBeExecuted = creationArgs.ToBeExecutedInThread;
			var dedicatedServiceThreadInfrastructure = creationArgs.DedicatedServiceThreadInfrastructure;

			if (toBeExecuted == null)
			{
				return;
			}

			// Never exits; a round that throws is logged and still waits out its interval.
			while (true)
			{
				try
				{
					toBeExecuted(dedicatedServiceThreadInfrastructure);
				}
				catch (Exception ex)
				{
					Log.Exception(ex);
				}
				// Blocks the pool thread for the interval in milliseconds; with the default of
				// 100, the action runs at most about ten times a second.
				Task.Delay(interval).Wait();
			}
		}
	}
}
