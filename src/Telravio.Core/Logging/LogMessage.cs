/*
 * Value type for a single log entry holding text, type and time, with factory helpers and an
 * implicit string conversion that all set only the text.
 */
using System;
using System.Text;
using Telravio.Core.Logging;

namespace Telravio.Core.Logging
{
	public struct LogMessage
	{

		public string Content { get; set; }

		public LogMessageType Type { get; set; }

		public DateTime Timestamp { get; set; }

		public static LogMessage FromString(string message)
		{
			return CreateLogMessage(message);
		}

		private static LogMessage CreateLogMessage(string message)
		{
			// Type and Timestamp are left at their default values for entries made from strings or
			// bytes.
			return new LogMessage { Content = message };
		}

		public static LogMessage FromBytes(byte[] bytes)
		{
			// Decodes the whole array as UTF-8; a null array throws before any entry is created.
			return CreateLogMessage(Encoding.UTF8.GetString(bytes, 0, bytes.Length));
		}

		public static implicit operator LogMessage(string message)
		{
			return CreateLogMessage(message);
		}

		public override string ToString()
		{
			return string.Format("[{0}] [{1}] - {2} ", Timestamp, Type, Content);
		}

		public static LogMessageType LogMessageTypeFromString(string type)
		{
			// Parsing is by member name and is case sensitive. For example, "Warning" parses,
			// while "warning", an unknown name or null is logged as an exception and yields None.
			try
			{
				return (LogMessageType)Enum.Parse(typeof(LogMessageType), type);
			}
			catch (Exception ex)
			{
				Log.Exception(ex);
			}

			return LogMessageType.None;
		}
	}
}
