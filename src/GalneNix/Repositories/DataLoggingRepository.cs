/*
 * Keeps hearing-device log data in local SQLite tables: fit-bit packages and active-program
 * records, each tagged with a side string, plus a set of aggregated data. Every read and write is
 * wrapped as a command and handed to the command execution service. Writes are enqueued without
 * being awaited. Reads await the command's result and then filter the loaded rows in memory. Side
 * matching compares against the upper-cased enum name, such as "LEFT".
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Telravio.Core.Builder;
using Telravio.Core.Logging;
using Telravio.Core.Models;
using Telravio.Core.Services;
using Foundation.Core.BusinessLayer.Configuration;
using GalneNix.Dao;
using GalneNix.Enums;
using SQLite.Net.Async;
using GalneNix.Models.DataLogging;
using GalneNix.Models;

namespace GalneNix.Repositories
{
	public class DataLoggingRepository : Repository, IDataLoggingRepository
	{
		private readonly SQLiteAsyncConnection _db;
		private readonly ICommandExecutionService _commandExecutionService;

		public DataLoggingRepository(SQLiteAsyncConnection database, ICommandExecutionService commandExecutionService) : base(database, commandExecutionService)
		{
			_commandExecutionService = commandExecutionService;
			_db = database;

			// Tables for all three DAO types are set up during construction, before any method can
			// enqueue a command that uses them.
			CreateTables();
		}

		private void CreateTables()
		{
			CreateTable<FitBitDao>();
			CreateTable<ActiveProgramDao>();
			CreateTable<AggregatedDataDao>();
		}

		public void StoreFitBitDataPackage(FitBitData package)
		{
			// The enqueue call is not awaited, so this method does not wait for the insert; Wait
			// inside the body keeps the command running until SQLite finishes the insert.
			var commandWithoutResult = CreateCommand(() => _db.InsertAsync(new FitBitDao(package)).Wait());
			_commandExecutionService.EnqueueAsync(commandWithoutResult);
		}

		public void StoreFitBitDataPackageCollection(IEnumerable<FitBitData> packages)
		{
			// packages is enumerated only when the command runs, so a lazy sequence or a list
			// changed later is read at that time; the HashSet keeps one copy of entries that
			// FitBitDao's equality counts as equal, and then all are inserted in one call.
			var commandWithoutResult = CreateCommand(() =>
			{
				var collection = new HashSet<FitBitDao>();
				foreach (var data in packages) collection.Add(new FitBitDao(data));
				_db.InsertAllAsync(collection).Wait();
			});
			_commandExecutionService.EnqueueAsync(commandWithoutResult);
		}

		public void StoreActiveProgramInfo(ActiveProgramData activeProgramData)
		{
			var commandWithoutResult = CreateCommand(() => _db.InsertAsync(new ActiveProgramDao(activeProgramData)).Wait());
			_commandExecutionService.EnqueueAsync(commandWithoutResult);
		}

		public async Task<IEnumerable<FitBitData>> GetAllFitBitDataExceptFirst()
		{
			// The read runs as a command keyed with the database thread id and the method awaits
			// its result, so the whole table is loaded into memory before filtering.
			var commandWithResult = new EnqueableCommandWithResultBuilder<IEnumerable<FitBitDao>>()
				.WithKey(ServiceThreadId.Database.ToString())
				.WithBodyWithResult(() => _db.Table<FitBitDao>().ToListAsync().Result).Build();

			var DataPackages = await _commandExecutionService.EnqueueWithResultAsync<IEnumerable<FitBitDao>>(commandWithResult);

			// FirstOrDefault picks the earliest LEFT and RIGHT rows in the order the table query
			// returns them, since no ordering is applied; with no row for a side the match is null
			// and nothing is dropped for that side.
			var lastLeftSide = DataPackages.FirstOrDefault(dao => Equals(dao.HearingDeviceSide, EnumEarSide.Left.ToString().ToUpperInvariant()));
			var lastRightSide = DataPackages.FirstOrDefault(dao => Equals(dao.HearingDeviceSide, EnumEarSide.Right.ToString().ToUpperInvariant()));
			
			// Example: rows L1, R1, L2, R2 give L2, R2. The comparison uses Equals, so any other
			// row equal to a picked one is dropped as well, while rows with another side value are
			// kept. Where and Select are lazy and run when the caller enumerates.
			var daosWithoutFirst = DataPackages.Where(dao => !Equals(dao, lastLeftSide) && !Equals(dao, lastRightSide));

			return daosWithoutFirst.Select(dao => dao.ToModel());
		}

		public async Task<IEnumerable<ActiveProgramData>> GetAllAciveProgramInfoExceptFirst()
		{
			var commandWithResult = new EnqueableCommandWithResultBuilder<IEnumerable<ActiveProgramDao>>()
			   .WithKey(ServiceThreadId.Database.ToString())
			   .WithBodyWithResult(() => _db.Table<ActiveProgramDao>().ToListAsync().Result).Build();

			var activePorgramInfoDaos = await _commandExecutionService.EnqueueWithResultAsync<IEnumerable<ActiveProgramDao>>(commandWithResult);

			// Same rule as the fit-bit reader: the first LEFT row and the first RIGHT row are left
			// out.
			var lastLeftSide = activePorgramInfoDaos.FirstOrDefault(dao => Equals(dao.HearingDeviceSide, EnumEarSide.Left.ToString().ToUpperInvariant()));
			var lastRightSide = activePorgramInfoDaos.FirstOrDefault(dao => Equals(dao.HearingDeviceSide, EnumEarSide.Right.ToString().ToUpperInvariant()));
			var daosWithoutFirst = activePorgramInfoDaos.Where(dao => !Equals(dao, lastLeftSide) && !Equals(dao, lastRightSide));

			return daosWithoutFirst.Select(dao => dao.ToModel());
		}

		public void RemoveAllFitBitDataExceptLast()
		{
			var commandWithoutResult = CreateCommand(() =>
			{
				// Keeps only the newest row per side. It finds the last LEFT and RIGHT rows,
				// empties the table, and inserts those two back, left before right. Example: L1,
				// R1, L2 leaves L2 then R1; an empty table stays empty.
				var allDatapackages = _db.Table<FitBitDao>().ToListAsync().Result;
				var lastLeft = allDatapackages.LastOrDefault(dao => Equals(dao.HearingDeviceSide, EnumEarSide.Left.ToString().ToUpperInvariant()));
				var lastRight = allDatapackages.LastOrDefault(dao => Equals(dao.HearingDeviceSide, EnumEarSide.Right.ToString().ToUpperInvariant()));

				// The picked rows are still held in memory from the read above, which is why they
				// can be inserted again after the delete.
				_db.DeleteAllAsync<FitBitDao>().Wait();

				if (lastLeft != null) _db.InsertAsync(lastLeft).Wait();
				if (lastRight != null) _db.InsertAsync(lastRight).Wait();
			});
			_commandExecutionService.EnqueueAsync(commandWithoutResult);
		}

		public void RemoveAllActiveProgramINfoExceptLast()
		{
			var commandWithoutResult = CreateCommand(() =>
			{
				var allDatapackages = _db.Table<ActiveProgramDao>().ToListAsync().Result;
				var lastLeft = allDatapackages.LastOrDefault(dao => Equals(dao.HearingDeviceSide, EnumEarSide.Left.ToString().ToUpperInvariant()));
				var lastRight = allDatapackages.LastOrDefault(dao => Equals(dao.HearingDeviceSide, EnumEarSide.Right.ToString().ToUpperInvariant()));

				// Same delete-then-reinsert sequence as for fit-bit data, applied to the
				// active-program table.
				_db.DeleteAllAsync<ActiveProgramDao>().Wait();

				if (lastLeft != null) _db.InsertAsync(lastLeft).Wait();
				if (lastRight != null) _db.InsertAsync(lastRight).Wait();
			});
			_commandExecutionService.EnqueueAsync(commandWithoutResult);
		}

		public async Task<string> GetLastActiveProgramInfoId(EnumEarSide hearingDeviceSide)
		{
			var commandWithResult = new EnqueableCommandWithResultBuilder<IEnumerable<ActiveProgramDao>>()
			   .WithKey(ServiceThreadId.Database.ToString())
			   .WithBodyWithResult(() => _db.Table<ActiveProgramDao>().ToListAsync().Result).Build();

			var activePorgramInfoDaos = await _commandExecutionService.EnqueueWithResultAsync<IEnumerable<ActiveProgramDao>>(commandWithResult);
			// The side is matched by its upper-cased name; for example, EnumEarSide.Right becomes
			// "RIGHT".
			Func<ActiveProgramDao, bool> wherePredicate = dao => Equals(dao.HearingDeviceSide, hearingDeviceSide.ToString().ToUpperInvariant());
			// Any runs first so that Last, which throws when nothing matches, is reached only when
			// a matching row exists; with no match the id is null.
			if (!activePorgramInfoDaos.Any(wherePredicate)) return null;
			var lastActiveProgramInfo = activePorgramInfoDaos.Last(wherePredicate);

			return lastActiveProgramInfo == null ? null : lastActiveProgramInfo.Id;
		}

		public async Task<string> GetLastFitBitDataId(EnumEarSide hearingDeviceSide)
		{
			var commandWithResult = new EnqueableCommandWithResultBuilder<IEnumerable<FitBitDao>>()
			   .WithKey(ServiceThreadId.Database.ToString())
			   .WithBodyWithResult(() => _db.Table<FitBitDao>().ToListAsync().Result).Build();

			var fitBitDaos = await _commandExecutionService.EnqueueWithResultAsync<IEnumerable<FitBitDao>>(commandWithResult);
			// Same lookup as GetLastActiveProgramInfoId, applied to fit-bit rows.
			Func<FitBitDao, bool> wherePredicate = dao => Equals(dao.HearingDeviceSide, hearingDeviceSide.ToString().ToUpperInvariant());
			if (!fitBitDaos.Any(wherePredicate)) return null;
			var lastFitBitDao = fitBitDaos.Last(wherePredicate);

			return lastFitBitDao == null ? null : lastFitBitDao.Id;
		}

		public void StoreAggregatedData(List<AggregatedData> data)
		{
			var commandWithoutResult = CreateCommand(() =>
			{
				// Replaces the stored set rather than adding to it. The table is emptied and each
				// item is then inserted one at a time, so an empty list leaves the table empty.
				// data is read when the command runs, not when this method is called.
				_db.DeleteAllAsync<AggregatedDataDao>().Wait();

				foreach (var aggregatedData in data)
				{
					var dao = new AggregatedDataDao(aggregatedData);
					_db.InsertAsync(dao).Wait();
				}
			});
			_commandExecutionService.EnqueueAsync(commandWithoutResult);
		}

		public async Task<IEnumerable<AggregatedData>> GetAggregatedData()
		{
			try
			{
				var commandWithResult = new EnqueableCommandWithResultBuilder<IEnumerable<AggregatedDataDao>>()
					.WithKey(ServiceThreadId.Database.ToString())
					.WithBodyWithResult(() => _db.Table<AggregatedDataDao>().ToListAsync().Result).Build();

				var aggregatedDataDaos = await _commandExecutionService.EnqueueWithResultAsync<IEnumerable<AggregatedDataDao>>(commandWithResult);

				// Conversion to models is deferred until the caller enumerates, so it runs after
				// this method has returned and outside the try block.
				return aggregatedDataDaos.Select(dao => dao.ToModel());
			}
			catch (Exception exception)
			{
				// A failure while loading is logged and turned into an empty list, so callers
				// never receive the exception.
				Log.Exception(exception);
				return new List<AggregatedData>();
			}
		}
	}
}
