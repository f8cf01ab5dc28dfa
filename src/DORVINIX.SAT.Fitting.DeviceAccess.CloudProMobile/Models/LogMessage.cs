/*
 * Defines log severity levels, message codes and the LogMessage event arguments passed to logger
 * calls and to the OnCloudProgrammerEvent event. The text constructors chain down to the first
 * one, which sets the message, the level and a UTC timestamp. The duration constructor builds a
 * statistics entry with no text. MessageCode stays Unknown unless a constructor sets it, and
 * Duration is zero for text messages.
 */
using System;

namespace DORVINIX.SAT.Fitting.DeviceAccess.CloudProMobile.Models
{
    public enum LogMessageType
    {
        Debug = 0, Information = 1, Error = 2, Statistics = 3
    };

    public enum MessageCode
    {
        HiNotFound = 0,
        FittingStart = 1,
        FittingEnd = 2,
        HiConnectedStatistics = 3,
        HiInitializedStatistics = 4,
        Unknown = 5
    }

    public class LogMessage : EventArgs
    {
        /// <summary>
        /// Key for the exception type name in analytics property dictionaries, as used by
        /// HearingAid.Init.
        /// </summary>
        public const string ExceptionKey = "Handled Exception type";

        public LogMessage(string message, LogMessageType logLevel = LogMessageType.Information)
        {
            Message = message;
            Loglevel = logLevel;
            TimeStamp = DateTime.UtcNow;
        }

        public LogMessage(string message, string detail, LogMessageType logLevel) : this(message, logLevel)
        {
            Detail = detail;

        }
        public LogMessage(string message, string detail, LogMessageType logLevel, MessageCode messageCode) : this(message, detail, logLevel)
        {
            MessageCode = messageCode;
        }

        /// <summary>
        /// Detail becomes an empty string here, whereas the one-text constructor leaves it null.
        /// </summary>
        public LogMessage(string message, LogMessageType logLevel, MessageCode messageCode) : this(message, string.Empty, logLevel, messageCode)
        { }

        /// <summary>
        /// Message and Detail stay null and the level defaults to Statistics, so new
        /// LogMessage(TimeSpan.FromSeconds(2), MessageCode.FittingEnd) records a two-second fitting
        /// end.
        /// </summary>
        public LogMessage(TimeSpan duration, MessageCode action, LogMessageType logLevel = LogMessageType.Statistics)
        {
            TimeStamp = DateTime.UtcNow;
            Duration = duration;
            Loglevel = logLevel;
            MessageCode = action;
        }

        public TimeSpan Duration { get; }
        public MessageCode MessageCode { get; } = MessageCode.Unknown;
        public LogMessageType Loglevel { get; set; }
        public string Message { get; set; }
        public DateTime TimeStamp { get; set; }
        public string Detail { get; set; }

        /// <summary>
        /// The timestamp is formatted with the current culture, and a null Message or Detail prints
        /// as empty.
        /// </summary>
        public override string ToString()
        {
            return $"Message: {Message}, " +
                   $"Detail: {Detail}, " +
                   $"MessageCode: {MessageCode}, " +
                   $"LogLevel: {Loglevel}, " +
                   $"TimeStamp: {TimeStamp}, " +
                   $"Duration: {Duration}";
        }
    }
}
