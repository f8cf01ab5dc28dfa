/*
 * Base for services that hold one model of type T, persisted to a local file whose name the
 * subclass supplies. Initialize loads the model from that file and then raises the subclass's
 * update message, and StoreDataItemAsync does the same for saves.
 */
using Telravio.Core.Logging;
using System.Threading.Tasks;
using GalneNix.Models;
using Telravio.Core.Patterns;
using Telravio.Core.Patterns.Builder;

namespace GalneNix.Services
{
    public abstract class AbstractDataService<T> where T : SerializableBase
    {
        protected readonly ILocalDataStorageService _localDataStorageService;

        protected abstract void SendUpdatedMessage();

        protected abstract LocalStorageFileName LocalStorageFileName { get; }

        public virtual T DataItem { get; set; }

        public AbstractDataService (ILocalDataStorageService localDataStorageService)
        {
            _localDataStorageService = localDataStorageService;
        }

        public virtual async Task Initialize()
        {

            DataItem = await ReadModelFromFile();
            SendUpdatedMessage();
        }

        public async Task<T> ReadModelFromFile()
        {
            return await _localDataStorageService.ReadModelFromFileAsync<T>(LocalStorageFileName);
        }

        public virtual async Task StoreDataItemAsync (T dataItem)
        {
            // The in-memory item changes before the write, so a failed write is only logged and
            // listeners are still notified of the new value.
            DataItem = dataItem;
            try
            {
                await _localDataStorageService.WriteModelToFileAsync(LocalStorageFileName, dataItem);
            }
            catch(System.Exception e)
            {
                Log.Exception(e);
            }
            SendUpdatedMessage();
        }
    }
}
