/*
 * Builds LogMessage entries from a text and a LogMessageType. Each entry is stamped with the local
 * time at the moment Build runs, not when the text was set.
 */
using System;
using Telravio.Core.Logging;

namespace Telravio.Core.Builder
{
    public class LogMessageBuilder
    {
        private string _message;
        private LogMessageType _type;

        /// <summary>
        /// Without WithType the type is None, the enum's zero value.
        /// </summary>
        public LogMessage Build()
        {
            return new LogMessage
            {
                Timestamp = DateTime.Now,
                Content = _message,
                Type = _type
            };
        }

        public LogMessageBuilder WithMessage(string message)
        {
            _message = message;
            return this;

        }

        public LogMessageBuilder WithType(LogMessageType type)
        {
            _type = type;
            return this;
        }

    }
}
