/*
 * Processes each command by handing it to the injected BLE command queue instead of sending it
 * directly. Because Process only enqueues, ordering and delivery follow that queue.
 */
using TeleCare.Hi.Core.Services;
using TeleCare.Hi.Core.Models;

namespace TeleCare.Hi.Services
{
    public class CommandProcessor : ICommandProcessor
    {
        private readonly CommandQueueForBleCommands _commandQueueForBleCommands;


//< Constructors >


        public CommandProcessor(CommandQueueForBleCommands commandQueueForBleCommands)
        {
            _commandQueueForBleCommands = commandQueueForBleCommands;
        }





//< Methods >




        public void Process(ICommand command)
        {
            _commandQueueForBleCommands.Enqueue(command);
        }

    }
}
