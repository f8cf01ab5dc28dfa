/*
 * Receives status reports from the command processor and, once it reports that all commands have
 * been processed, calls UpdateHiCommunicationNotifierToIdle on the injected notifier.
 */
using Foundation.Core.BusinessLayer.CommandProcessor;
using Foundation.Core.BusinessLayer.Commands;
using GalneNix.Services;

namespace GalneNix
{
    public class CommandProcessorCallback : ICommandProcessorCallback
    {
        private readonly IHiCommunicationNotifier _communicationNotifier;

        public CommandProcessorCallback(IHiCommunicationNotifier communicationNotifier)
        {
            _communicationNotifier = communicationNotifier;
        }

        public void CommandProcessed(CommandProcessingStatus commandProcessingStatus, ICommand command)
        {
            // Only AllCommandsProcessed resets the notifier; any other status, and the command
            // passed with it, are ignored.
            if (commandProcessingStatus == CommandProcessingStatus.AllCommandsProcessed)
            {
                _communicationNotifier.UpdateHiCommunicationNotifierToIdle();
            }
        }
    }
}
