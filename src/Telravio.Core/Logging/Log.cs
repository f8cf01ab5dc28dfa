/*
 * Routes log text to an output and to an optional repository. The static Error, Exception, Warning
 * and Message methods forward to the shared Instance. The instance turns the text into a typed
 * LogMessage, writes it to Output and then, if a Repository is set, stores it there. Nothing is
 * written or stored while no Log has been constructed or while Output is null, even when a
 * Repository exists.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using Telravio.Core.Builder;
using Telravio.Core.Models;
using Telravio.Core.Navigation;

namespace Telravio.Core.Logging
{
	public class Log
	{
		public static Log Instance { get; set; }

		public Log()
		{
			// Each constructor call replaces the shared instance, so the most recently created Log
			// receives all static calls.
			Instance = this;
		}

		public virtual IOutput Output { get; set; }

		public virtual ILogRepository Repository { get; set; }

		public async Task<IEnumerable<LogMessage>> GetAllEntries()
		{
			if (Repository == null)
			{
				// The warning goes through the static Instance, which need not be this object, and
				// the caller still gets an empty sequence rather than null.
				Warning("Repository is null");
				return new List<LogMessage>().AsEnumerable();
			}
			return await Repository.GetAllEntries();
		}

		public void ErrorNonStatic(string errorMessage)
		{
			if (Output == null)
			{
				return;
			}

			var log = new LogMessageBuilder()
				.WithMessage(errorMessage)
				.WithType(LogMessageType.Error)
				.Build();

			Output.Write(log);
			if (Repository != null)
			{
				Repository.StoreEntry(log);
			}
		}


		public static void Error(string errorMessage)
		{
			if (Instance == null)
			{
				return;
			}

			Instance.ErrorNonStatic(errorMessage);

			// This runs after the write attempt whenever an instance exists, even if Output was
			// null, so it gives one place to pause under a debugger after every error.
			HoldExecutionIfDebuggerAttatched();
		}

		public static void Exception(Exception exceptionToLog)
		{

			if (Instance == null)
			{
				return;
			}
			Instance.ExceptionNonStatic(exceptionToLog);
		}


		private void ExceptionNonStatic(Exception exceptionToLog)
		{
			// The message text is built before the Output check, so a null exception throws here
			// even when no output is set.
			var log = new LogMessageBuilder()
				.WithType(LogMessageType.Exception)
				.WithMessage(exceptionToLog.ToString())
				.Build();

			if (Output == null)
			{
				return;
			}
			Output.Write(log);

			if (Repository != null)
			{
				Repository.StoreEntry(log);
			}
		}

		public static void HoldExecutionIfDebuggerAttatched()
		{
			if (Debugger.IsAttached)
			{
				// just for break point
			}
		}

		public static void Warning(string warningMessage)
		{
			if (Instance == null)
			{
				return;
			}
			Instance.WarningNonStatic(warningMessage);
		}

		private void WarningNonStatic(string warningMessage)
		{
			if (Output == null)
			{
				return;
			}

			var log = new LogMessageBuilder()
				.WithMessage(warningMessage)
				.WithType(LogMessageType.Warning)
				.Build();

			Output.Write(log);

			if (Repository != null)
			{
				Repository.StoreEntry(log);
			}
		}

		public static void Message(string messageContent)
		{
			if (Instance == null)
			{
				return;
			}
			Instance.MessageNonStatic(messageContent);
		}

		private void MessageNonStatic(string messageContent)
		{

			if (Output == null)
			{
				return;
			}

			var log = new LogMessageBuilder()
				.WithMessage(messageContent)
				.WithType(LogMessageType.Log)
				.Build();

			Output.Write(log);

			if (Repository != null)
			{
				Repository.StoreEntry(log);
			}
		}
	}
}
