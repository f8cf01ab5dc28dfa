/*
 * Runs BLE commands one at a time on a background worker. Enqueue adds commands to a linked list
 * and starts the worker if the list was empty and no worker is running; the worker then drains the
 * list one command at a time. A new command overwrites a queued command with the same CommandType
 * and HiSide instead of being appended, so repeated settings collapse into the latest one. Callers
 * and the worker share the list and the worker reference, and both are touched only under
 * _lockObject. Dequeue clears the worker reference when it finds the list empty, which lets the
 * next Enqueue start a fresh worker.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Telravio.Core.Logging;
using Telravio.Core.MVVM;
using TeleCare.Hi.Ble.Models;
using TeleCare.Hi.Ble.Services;
using TeleCare.Hi.Core.Models;
using Plugin.BLE.Abstractions.Contracts;

namespace TeleCare.Hi.Services
{
    public class CommandQueueForBleCommands
    {
        private const string LogTag = "CommandQueue";

        private readonly LinkedList<ICommand> _commandQueue = new LinkedList<ICommand>();
        private readonly object _lockObject = new object();
        private readonly IBleCommandManager _bleCommandManager;
        private Task _commandProcessorTask;
        private readonly ILocator _locator;

        /// <summary>
        /// The locator is used to resolve IBleCommandManager anew for every command executed.
        /// </summary>
        public CommandQueueForBleCommands(ILocator locator)
        {
            _locator = locator;
        }

        /// <summary>
        /// Enqueue the Command in the CommandQueue.
        /// </summary>
        /// <param name="command">Command.</param>
        public void Enqueue(ICommand command)
        {
            // Null commands are dropped silently.
            if (command == null)
            {
                return;
            }

            lock (_lockObject)
            {
                // A worker may still be running while it executes the last dequeued command; in
                // that case no new task is started, and that worker picks this command up on its
                // next Dequeue.
                if (_commandQueue.Count == 0)
                {
                    _commandQueue.AddFirst(command);

                    if (_commandProcessorTask == null || _commandProcessorTask.IsCompleted)
                    {
                        try
                        {
                            _commandProcessorTask = Task.Factory.StartNew(ProcessQueue);
                        }
                        catch (ArgumentNullException)
                        {
                            Log.Message("ArgumentNullException while Enqueue()");
                        }
                    }
                }
                else
                {
                    // The command currently executing has already left the list, so it is never
                    // replaced; only commands still waiting can be overwritten.
                    if (!ReplaceCommand(_commandQueue.First, command))
                    {
                        _commandQueue.AddLast(command);
                    }
                }
            }
        }

        /// <summary>
        /// Dequeue the Command from the CommandQueue.
        /// </summary>
        private ICommand Dequeue()
        {
            // Returns null when the list is empty. Clearing _commandProcessorTask under the same
            // lock means an Enqueue racing with the worker's exit sees either a queued command or
            // a null task, and starts a new worker.
            ICommand command = null;

            lock (_lockObject)
            {
                if (_commandQueue.Count > 0)
                {
                    var firstNode = _commandQueue.First;
                    try
                    {
                        _commandQueue.RemoveFirst();
                    }
                    catch (InvalidOperationException)
                    {
                        Log.Message("InvalidOperationException while Dequeue()");
                    }

                    if (firstNode != null)
                    {
                        command = firstNode.Value;
                    }
                }
                else
                {
                    _commandProcessorTask = null;
                }
            }

            return command;
        }

        /// <summary>
        /// Executes the commands in queue.
        /// </summary>
        private void ProcessQueue()
        {
            // Loops until Dequeue returns null; that null both ends the worker and resets its task
            // reference.
            var command = Dequeue();
            while (command != null)
            {
                // A failing command is logged and the loop moves on, so one error does not stop
                // the rest of the queue.
                try
                {
                    var forceCommandMode = ((Command) command).ForceCommandMode;

                    // Waited on so that only one command is sent to the aids at a time.
                    _locator.Resolve<IBleCommandManager>().ExecuteCommand(command, null).GetAwaiter().GetResult();
                }
                catch (Exception)
                {
                    Log.Message("Exception while executing command in ProcessQueue()");
                }

                try
                {
                    // The worker waits on its own task with a 500 ms timeout, which acts as a
                    // pause before the next command is taken.
                    _commandProcessorTask.Wait(500);
                }
                catch (Exception)
                {
                    Log.Message("Exception in ProcessQueue()");
                }

                command = Dequeue();
            }
        }

        /// <summary>
        /// Walks from the head to the tail and overwrites the first Command whose CommandType and
        /// HiSide both match, keeping that queue position. For example, with [Volume/Left,
        /// Program/Left] queued, a new Volume/Left takes slot one, while Volume/Right matches
        /// nothing and is appended.
        /// </summary>
        private bool ReplaceCommand(LinkedListNode<ICommand> head, ICommand command)
        {
            var commandReplaced = false;

            while (head != null)
            {
                var exisiting = head.Value as Command;
                var replacement = command as Command;
                if (exisiting != null && replacement != null)
                {
                    if (exisiting.CommandType == replacement.CommandType && exisiting.HiSide == replacement.HiSide)
                    {
                        head.Value = command;
                        commandReplaced = true;
                        break;
                    }
                }

                head = head.Next;
            }

            return commandReplaced;
        }
    }
}
