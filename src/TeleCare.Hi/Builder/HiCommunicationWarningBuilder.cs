/*
 * Fluent builder for a HiCommunicationWarning that combines the communication type, the warning
 * kind and an optional callback. Each setter overwrites one field and returns the same builder for
 * chaining. Unset enums default to None, their first member.
 */
using System;
using TeleCare.Hi.Models;
using TeleCare.Hi.Types;

namespace TeleCare.Hi.Builder
{
    public class HiCommunicationWarningBuilder
    {
        private HiCommunicationType _hiCommunicationType;
        private HiCommunicationWarningType _hiCommunicationWarningType;
        /// <summary>
        /// This field is stored as given and is null unless WithCallbackToExecute was called. Build
        /// hands it to the warning without invoking it, so any null handling belongs to whoever
        /// later runs it.
        /// </summary>
        private Action _callbackToExecute;

        public HiCommunicationWarning Build()
        {
            return new HiCommunicationWarning(_hiCommunicationType, _hiCommunicationWarningType, _callbackToExecute);
        }

        public HiCommunicationWarningBuilder WithType(HiCommunicationType type)
        {
            _hiCommunicationType = type;
            return this;
        }

        public HiCommunicationWarningBuilder WithWarningType(HiCommunicationWarningType warningType)
        {
            _hiCommunicationWarningType = warningType;
            return this;
        }

        public HiCommunicationWarningBuilder WithCallbackToExecute(Action callbackToExecute)
        {
            _callbackToExecute = callbackToExecute;
            return this;
        }
    }
}
