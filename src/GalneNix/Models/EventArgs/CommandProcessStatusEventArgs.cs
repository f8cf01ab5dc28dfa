/*
 * Event arguments carrying a command processing status and an Action callback as public mutable
 * fields; the callback can be null, so handlers need to check it before invoking.
 */
using Foundation.Core.BusinessLayer.CommandProcessor;
using System;

namespace GalneNix.Models.EventArgs {
    public class CommandProcessStatusEventArgs : System.EventArgs
    {
        public CommandProcessingStatus CommandProcessorStatus;

        public Action CallBack;

        public CommandProcessStatusEventArgs(CommandProcessingStatus commandProcessorStatus, Action callBack)
        {
            CommandProcessorStatus = commandProcessorStatus;
            CallBack = callBack;
        }
    }
}
