/*
 * Stores configuration in SQLite as an append-only history. Each change reads the newest row,
 * alters one field, stamps CreatedOn and inserts the result as a new row; the newest is the row
 * with the largest Id. All database work runs as commands under the Database key through the
 * command execution service. The constructor enqueues table creation, whose body sets _initiated,
 * and reads poll that flag for a bounded time before querying. When no row exists, a default
 * configuration is returned and also stored.
 */
using System;
using System.Threading.Tasks;
using Telravio.Core.Builder;
using Telravio.Core.Logging;
using Telravio.Core.Models;
using Telravio.Core.Services;
using GalneNix.Dao;
using GalneNix.Enums;
using GalneNix.Models;
using SQLite.Net.Async;

namespace GalneNix.Repositories
{
    public class ConfigurationRepository : IConfigurationRepository
    {
        private readonly SQLiteAsyncConnection _db;
        private readonly ICommandExecutionService _commandExecutionService;
        
        /// <summary>
        /// Set only from the queued table-creation body; WaitForInitiated polls it.
        /// </summary>
        private bool _initiated = false;

        public ConfigurationRepository(SQLiteAsyncConnection database, ICommandExecutionService commandExecutionService)
        {
            _db = database;
            _commandExecutionService = commandExecutionService;
            CreateConfigurationTable();
        }

        private void CreateConfigurationTable()
        {
            IEnqueableCommand command = new EnqueableCommandBuilder()
                .WithKey(ServiceThreadId.Database.ToString())
                .WithBody(() =>
                {
                    _db.CreateTableAsync<ConfigurationDao>().Wait();
                    _initiated = true;
                })
                .Build();
            _commandExecutionService.EnqueueAsync(command);
        }

        public async Task SetTrackingState(AdobeTrackingState state)
        {
            // Passing true lets a read failure propagate instead of writing a change on top of a
            // fallback default.
            var latestConfig = await GetLatestConfiguration(true);
            latestConfig.CreatedOn = DateTime.UtcNow;
            latestConfig.TrackingState = state;
            StoreConfiguration(latestConfig);
        }

        public async Task SetDataLoggingState(BluetoothDataLoggingState state)
        {
            var latestConfig = await GetLatestConfiguration(true);
            latestConfig.CreatedOn = DateTime.UtcNow;
            latestConfig.DataLoggingState = state;
            StoreConfiguration(latestConfig);
        }

        public async Task SetHearingSuccessState(HearingSuccessState state)
        {
            var latestConfig = await GetLatestConfiguration(true);
            latestConfig.CreatedOn = DateTime.UtcNow;
            latestConfig.HearingSuccessState = state;
            StoreConfiguration(latestConfig);
        }

        public async Task SetMotionSensorState(MotionSensorState state)
        {
            var latestConfig = await GetLatestConfiguration(true);
            latestConfig.CreatedOn = DateTime.UtcNow;
            latestConfig.MotionSensorState = state;
            StoreConfiguration(latestConfig);
        }

        public void StoreConfiguration(Configuration configuration)
        {
            IEnqueableCommand command = new EnqueableCommandBuilder()
                .WithKey(ServiceThreadId.Database.ToString())
                .WithBody(() =>
                {
                    // The DAO is built when the command runs, so it reflects the configuration
                    // object's state at that time, not at enqueue time.
                    var dao = new ConfigurationDao(configuration);
                    _db.InsertAsync(dao).Wait();
                })
                .Build();
            _commandExecutionService.EnqueueAsync(command);
        }

        public async Task<Configuration> GetLatestConfiguration()
        {
            return await GetLatestConfiguration(false);
        }

        private async Task<Configuration> GetLatestConfiguration(bool rethrow)
        {
            await WaitForInitiated();
            try
            {
                IEnqueableCommandWithResult<ConfigurationDao> configurationGetter = new EnqueableCommandWithResultBuilder<ConfigurationDao>()
                    .WithKey(ServiceThreadId.Database.ToString())
                    .WithBodyWithResult(() => _db.Table<ConfigurationDao>().OrderByDescending(dao => dao.Id).FirstOrDefaultAsync().Result)
                    .Build();
                var configuration = await _commandExecutionService.EnqueueWithResultAsync(configurationGetter);
                if (configuration == null)
                {
                    var defaultConfig = Configuration.Default();
                    // The default is enqueued for storage without awaiting, and the same object is
                    // returned, so later reads can find it as the newest row.
                    StoreConfiguration(defaultConfig);
                    return defaultConfig;
                }
                return configuration.ToModel();
            }
            catch (Exception e)
            {
                Log.Exception(e);
                if (rethrow)
                {
                    throw;
                }
            }
            // Reached only when an exception was caught and rethrow is false; this default is not
            // stored.
            return Configuration.Default();
        }

        private async Task WaitForInitiated()
        {
            var numberOfTries = 0;
            // Polls at most 15 times, 100 ms apart, for about 1.5 seconds. After that the method
            // returns even if the table was never created, and the query proceeds anyway.
            while (numberOfTries < 15)
            {
                if (_initiated)
                {
                    break;
                }
                await Task.Delay(100);
                numberOfTries++;
            }
        }

    }

}
