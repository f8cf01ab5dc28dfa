/*
 * Runs commands one at a time per EnqueableCommandKey, and each key gets its own queue, lock
 * object and ServiceThread on first use. EnqueueAsync chains every enqueue onto one shared task on
 * the thread pool. Enqueue then appends the command to its key's queue under that key's lock.
 * ProcessQueue is handed to the key's ServiceThread; each call takes at most one command and runs
 * it while still holding the lock. Commands that carry a TaskCompletionSource get their return
 * value or exception passed back through it, which is how EnqueueWithResultAsync hands the caller
 * a Task.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Telravio.Core.Builder;
using Telravio.Core.Logging;
using Telravio.Core.Models;
using Telravio.Core.Types;

namespace Telravio.Core.Services
{
    /// <summary>
    /// To carry out commands sequentially
    /// Holds a private background worker "Thread" for each type of command
    /// </summary>
    public class CommandExecutionService : ICommandExecutionService
    {
        #region Member variables

        /// <summary>
        /// Wait limit for a key's lock in ProcessQueue: 64*1024 = 65536 ms, about 65.5 seconds.
        /// </summary>
        public static readonly int TimeoutInMilliseconds = 64*1024;

        /// <summary>
        /// Holds one entry per key. A lock on this dictionary guards both the entries and
        /// _enqueuing.
        /// </summary>
        private readonly Dictionary<EnqueableCommandKey, DedicatedServiceThreadInfrastructure> _dedicatedForCommandKey;

        /// <summary>
        /// The last enqueue started by EnqueueAsync; the next one follows it, so commands keep the order of the calls.
        /// </summary>
        private Task _enqueuing = Task.CompletedTask;

        #endregion
        #region Constructors

        public CommandExecutionService()
        {
            _dedicatedForCommandKey =
                new Dictionary<EnqueableCommandKey, DedicatedServiceThreadInfrastructure>();
        }

        #endregion
        #region ICommandExecutionService implementation

        /// <summary>
        /// Returns at once; the enqueue itself runs on the thread pool, after the ones called before it. The token
        /// only stops the task from starting if it is still waiting after 60 seconds.
        /// </summary>
        public void EnqueueAsync(IEnqueableCommand enqueableCommand)
        {
            var cancellationTokenSource = new CancellationTokenSource();
            cancellationTokenSource.CancelAfter(TimeSpan.FromSeconds(60));
            lock (_dedicatedForCommandKey)
            {
                // Chaining under the lock stops two callers from continuing from the same previous
                // task. TaskContinuationOptions.None lets the next link run even if this one ends
                // cancelled or faulted.
                _enqueuing = _enqueuing.ContinueWith(previous => Enqueue(enqueableCommand), cancellationTokenSource.Token, TaskContinuationOptions.None, TaskScheduler.Default);
            }
        }

        public void Enqueue(IEnqueableCommand enqueableCommand)
        {
            var key = enqueableCommand.Key;

            DedicatedServiceThreadInfrastructure infrastructure;
            // The check and the creation happen under one lock, so two first commands with the
            // same key cannot create two threads.
            lock (_dedicatedForCommandKey)
            {
                if (!_dedicatedForCommandKey.ContainsKey(key))
                {
                    HandleDedicatedServiceThreadCreation(key);
                }

                infrastructure = _dedicatedForCommandKey[key];
            }

            // ProcessQueue holds this same per-key lock while a command runs, so this call can
            // wait until a running command of this key finishes.
            Monitor.Enter(infrastructure.LockObject);
            try
            {
                infrastructure.Queue.Enqueue(enqueableCommand);
            }
            catch (Exception ex)
            {
                // A failure while queuing is logged and not rethrown, and the command is dropped.
                Log.Exception(ex);
            }
            finally
            {
                Monitor.Exit(infrastructure.LockObject);
            }
        }

        public Task<TReturned> EnqueueWithResultAsync<TReturned>(
            IEnqueableCommandWithResult<TReturned> enqueableCommandWithResult)
        {
            var tcs = new TaskCompletionSource<TReturned>();
            // HandleCommandWithResult completes this source after the command runs, with either
            // the returned value or the thrown exception.
            enqueableCommandWithResult.TaskCompletionSource = tcs;
            EnqueueAsync(enqueableCommandWithResult);
            return tcs.Task;
        }

        #endregion
        #region Private methods

        private void HandleDedicatedServiceThreadCreation(EnqueableCommandKey enqueableCommandKey)
        {
            // The entry is stored before the thread is built, so the thread and later Enqueue
            // calls share the same infrastructure instance.
            _dedicatedForCommandKey[enqueableCommandKey] = new DedicatedServiceThreadInfrastructure(
                new object(), new Queue<IEnqueableCommand>());

            var dedicatedServiceThreadInfrastructure = _dedicatedForCommandKey[enqueableCommandKey];

            var serviceThreadCreationArgs = new ServiceThreadCreationArgsBuilder()
                .WithThreadType(ServiceThreadType.Infinite)
                .WithMethodToBeExecuted(ProcessQueue)
                .WithInfrastructure(dedicatedServiceThreadInfrastructure)
                .WithLoopInterval(25)
                .Build();

            dedicatedServiceThreadInfrastructure.ServiceThread = new ServiceThread(serviceThreadCreationArgs);
        }

        private static void ProcessQueue(
            DedicatedServiceThreadInfrastructure dedicatedInfrastructure)
        {
            IEnqueableCommand enqueableCommand = null;

            // If the lock is not free within TimeoutInMilliseconds, this call does nothing and
            // leaves the queue as it is.
            if (!Monitor.TryEnter(dedicatedInfrastructure.LockObject, TimeoutInMilliseconds))
            {
                return;
            }
            try
            {
                var queue = dedicatedInfrastructure.Queue;
                if (!queue.Any()) return;

                enqueableCommand = queue.Dequeue();
                // A null entry is removed from the queue and skipped.
                if (enqueableCommand == null) return;

                var commandWithResult = enqueableCommand as IEnqueableCommandWithResult;
                if (commandWithResult != null)
                {
                    HandleCommandWithResult(commandWithResult);
                    return;
                }

                // process EnqueueableCommand
                var body = enqueableCommand.Body;
                var methodToBeInvoked = body.MethodToBeInvoked;
                if (methodToBeInvoked == null) return;
                try
                {
                    // This runs while the key's lock is held, so no other command of this key runs
                    // meanwhile. Its exceptions are logged so they do not escape ProcessQueue.
                    methodToBeInvoked.Invoke();
                }
                catch (Exception ex)
                {
                    Log.Exception(ex);
                }
            }
            catch (Exception ex)
            {
                Log.Exception(ex);
            }
            finally 
            {
                Monitor.Exit(dedicatedInfrastructure.LockObject);   
            }
        }

        private static void HandleCommandWithResult(IEnqueableCommandWithResult commandWithResult)
        {
            // The non-generic interface exposes neither the typed body nor the
            // TaskCompletionSource, so these members are bound by name at run time.
            dynamic dynamicCommandWithResult = commandWithResult;

            try
            {
                dynamic commandsBodyDynamic = dynamicCommandWithResult.BodydWithResult;
                dynamic executableBody = commandsBodyDynamic.MethodWithResult;

                dynamic returnedAsDynamic = executableBody();
                dynamicCommandWithResult.TaskCompletionSource.TrySetResult(returnedAsDynamic);
            }
            catch (Exception ex)
            {
                Log.Exception(ex);
                // The caller's task faults with the same exception instead of never completing.
                dynamicCommandWithResult.TaskCompletionSource.TrySetException(ex);
            }
        }

        #endregion
        #region Public methods

        public int Count(EnqueableCommandKey key)
        {
            // Returns 0 for a key never enqueued. Otherwise it counts the commands still waiting,
            // not one already dequeued and running.
            if (!_dedicatedForCommandKey.ContainsKey(key)) return 0;
            return _dedicatedForCommandKey[key].Queue.Count;
        }

        public int NumberOfCurrentlyUsedServiceThreads()
        {
            // Nothing in this class removes entries, so this is the number of distinct keys
            // enqueued so far, each with one ServiceThread.
            return _dedicatedForCommandKey.Count;
        }

        #endregion
    }
}
