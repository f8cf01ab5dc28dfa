using Foundation.Core.BusinessLayer.Commands;

namespace Foundation.Core.BusinessLayer.CommandProcessor
{
    public enum CommandProcessingStatus
    {
        ProcessSucessfull,
        ProcessingOk,
        AllCommandsProcessed,
        ArcConnected,
        MaximumVolumeReached,
        MinimumVolumeReached,
        QueueCommandFailed,
        // The name DeviceAccess reads an acoustic step's success under.
        Accepted = ProcessSucessfull
    }

    /// <summary>
    /// Told of each command once the hearing aids have processed it.
    /// </summary>
    public interface ICommandProcessorCallback
    {
        void CommandProcessed(CommandProcessingStatus status, ICommand command);
    }
}
