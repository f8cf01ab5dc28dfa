/*
 * Stores LogMessage entries asynchronously and reads them all back. It also synchronously clears
 * the entries an implementation considers old.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Telravio.Core.Logging
{
    public interface ILogRepository
    {
        Task StoreEntry(LogMessage logMessage);
        void ClearOldEntries();
        Task<IEnumerable<LogMessage>> GetAllEntries();
    }
}
