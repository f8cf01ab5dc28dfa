/*
 * Base class for SQLite repositories that route every database call through the command execution
 * service under the ServiceThreadId.Database key. Subclasses create their tables with CreateTable,
 * build write commands with CreateCommand and read whole tables with GetAllFromDatabase.
 */
using Telravio.Core.Builder;
using Telravio.Core.Models;
using Telravio.Core.Services;
using GalneNix.Enums;
using SQLite.Net.Async;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace GalneNix.Repositories
{
	public abstract class Repository
	{
		protected readonly SQLiteAsyncConnection Database;
		protected readonly ICommandExecutionService CommandExecutionService;

		public Repository(SQLiteAsyncConnection database, ICommandExecutionService commandExecutionService)
		{
			Database = database;
			CommandExecutionService = commandExecutionService;
		}

		protected void CreateTable<TDao>() where TDao : class
		{
			// Queued without awaiting: the method returns before the table is created, and a
			// creation error is not reported here.
			var command = new EnqueableCommandBuilder().WithKey(ServiceThreadId.Database.ToString()).WithBody(() => Database.CreateTableAsync<TDao>().Wait()).Build();
			CommandExecutionService.EnqueueAsync(command);
		}

		/// <summary>
		/// Only builds the command; the caller must pass it to CommandExecutionService for it to
		/// run.
		/// </summary>
		protected static IEnqueableCommand CreateCommand(Action methodToBeExecuted)
		{
			var commandKey = new EnqueableCommandKeyBuilder().WithValue(ServiceThreadId.Database.ToString()).Build();
			var commandBody = new EnqueableCommandBodyBuilder().WithActionToExecute(methodToBeExecuted).Build();

			return new EnqueableCommandBuilder().WithKey(commandKey).WithBody(commandBody).Build();
		}

		/// <summary>
		/// This method queues the request usually the database works sequential and cannot run queries in parallel, therefore this method is useful when it is not necessary to perform the results
		/// immediately
		/// </summary>
		protected async Task<IEnumerable<TResult>> GetAllFromDatabase<TResult>() where TResult : class
		{
			// Loads every row of TResult's table; the await resumes once the queued read has run.
			var commandWithResult = new EnqueableCommandWithResultBuilder<IEnumerable<TResult>>().WithKey(ServiceThreadId.Database.ToString())
				.WithBodyWithResult(() => Database.Table<TResult>().ToListAsync().Result).Build();
			return await CommandExecutionService.EnqueueWithResultAsync(commandWithResult);
		}
	}
}
