/*
 * Keeps log messages in a SQLite table of LogEntryDao rows and reads them back. Each database call
 * is wrapped in a command keyed by ServiceThreadId.Database and handed to the command execution
 * service. Creation, inserts and deletes are queued without awaiting, while GetAllEntries awaits
 * its queued read.
 */
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Telravio.Core.Builder;
using Telravio.Core.Logging;
using Telravio.Core.Models;
using Telravio.Core.Services;
using GalneNix.Dao;
using GalneNix.Enums;
using SQLite.Net.Async;

namespace GalneNix.Repositories
{
	public class LogRepository : ILogRepository
	{
		private const int DaysToStore = 7;
		private readonly SQLiteAsyncConnection _db;
		private readonly ICommandExecutionService _commandExecutionService;

        private static readonly string LogRepoCommandKey = nameof(LogRepository);

        AsyncTableQuery<LogEntryDao> Table
		{
			get
			{
				return _db.Table<LogEntryDao>();
			}
		}

		public LogRepository(SQLiteAsyncConnection database, ICommandExecutionService commandExecutionService)
		{
			_commandExecutionService = commandExecutionService;
			_db = database;

			// The creation is only queued, so the constructor returns before the table may exist.
			CreateLogEntryTable();
		}

		void CreateLogEntryTable()
		{
			var command = new EnqueableCommandBuilder().WithKey(ServiceThreadId.Database.ToString()).WithBody(() => _db.CreateTableAsync<LogEntryDao>().Wait()).Build();
			_commandExecutionService.EnqueueAsync(command);
		}
        
		/// <summary>
		/// Completes once the insert command is queued; the insert runs later, so the row is not
		/// guaranteed to be stored when this returns.
		/// </summary>
		public async Task StoreEntry (LogMessage logMessage)
		{
			// The log type is stored by its enum name, and LogMessageTypeFromString turns it back
			// on read.
			var dao = new LogEntryDao
				{
					Timestamp = logMessage.Timestamp,
					Type = logMessage.Type.ToString(),
					Content = logMessage.Content
				};

			var commandKey = new EnqueableCommandKeyBuilder().WithValue(ServiceThreadId.Database.ToString()).Build();
			var commandBody = new EnqueableCommandBodyBuilder().WithActionToExecute(async () => await InsertLogMessage(dao)).Build();
			var command = new EnqueableCommandBuilder().WithKey(commandKey).WithBody(commandBody).Build();

			_commandExecutionService.EnqueueAsync(command);
		}

		private async Task InsertLogMessage (LogEntryDao dao)
		{
			// Insert failures are logged and swallowed, so the caller never learns of them.
			try{
				_db.InsertAsync (dao).Wait();
			} catch (Exception ex) {
				Log.Exception (ex);
			}
		}

		public void ClearOldEntries()
		{
			var command = new EnqueableCommandBuilder().WithKey(ServiceThreadId.Database.ToString()).WithBody(DeleteOldEntriesCommandBody).Build();
			_commandExecutionService.EnqueueAsync(command);
		}

		private void DeleteOldEntriesCommandBody()
		{
			try{
				// Local time now minus seven days: a run at noon deletes rows stamped before noon
				// seven days earlier.
				var timeThreshold = DateTime.Now.AddDays(-DaysToStore);
				var oldEntries = Table.Where(dao => dao.Timestamp < timeThreshold).ToListAsync().Result;

				// Rows are deleted one at a time; an exception partway stops the loop, leaves the
				// remaining rows in place and is logged.
				foreach (var oldEntry in oldEntries)
				{
					_db.DeleteAsync(oldEntry).Wait();
				}
			} catch (Exception e) {
				Log.Exception (e);
			}
		}

		public async Task<System.Collections.Generic.IEnumerable<LogMessage>> GetAllEntries()
		{
			var commandWithResult = new EnqueableCommandWithResultBuilder<System.Collections.Generic.IEnumerable<LogEntryDao>>().WithKey(ServiceThreadId.Database.ToString())
				.WithBodyWithResult(() => Table.ToListAsync().Result).Build();

			// The mapping to LogMessage is lazy and runs each time the result is enumerated.
			return (await _commandExecutionService.EnqueueWithResultAsync(commandWithResult)).Select(dao => new LogMessage
				{
					Timestamp = dao.Timestamp,
					Content = dao.Content,
					Type = LogMessage.LogMessageTypeFromString(dao.Type),
				});
		}
	}
}
