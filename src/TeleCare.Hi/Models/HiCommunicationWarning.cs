/*
 * Carries a communication type, a warning type and a callback to run for the warning. The struct
 * only stores the callback and never invokes it, so the receiver decides when to run it.
 */
using System;
using TeleCare.Hi.Types;

namespace TeleCare.Hi.Models
{
    public struct HiCommunicationWarning
    {
        public HiCommunicationType CommunicationType { get; private set; }
        public HiCommunicationWarningType WarningType { get; private set; }
        public Action CallbackToExecute { get; private set; }
        
        public HiCommunicationWarning(HiCommunicationType communicationType, HiCommunicationWarningType warningType, Action callbackToExecute) : this()
        {
            CommunicationType = communicationType;
            WarningType = warningType;
            CallbackToExecute = callbackToExecute;
        }
    }
}
