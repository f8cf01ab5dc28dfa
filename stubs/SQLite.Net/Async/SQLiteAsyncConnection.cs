// Stand-in for SQLite.Net-PCL's SQLite.Net.Async.SQLiteAsyncConnection: the async calls the app
// makes, each run on a worker thread on one SQLiteConnectionWithLock (over sqlite-net-pcl) while
// holding that connection's lock.
using System;
using System.Collections;
using System.Threading.Tasks;

namespace SQLite.Net.Async
{
    public class SQLiteAsyncConnection
    {
        private readonly Lazy<SQLiteConnectionWithLock> _connection;

        /// <summary>
        /// The factory is called once, when the first call needs the connection; that connection
        /// then serves every later call.
        /// </summary>
        public SQLiteAsyncConnection(Func<SQLiteConnectionWithLock> sqliteConnectionFunc)
        {
            if (sqliteConnectionFunc == null)
                throw new ArgumentNullException(nameof(sqliteConnectionFunc));
            _connection = new Lazy<SQLiteConnectionWithLock>(sqliteConnectionFunc, true);
        }

        public Task CreateTableAsync<T>() where T : class
        {
            return RunAsync(connection => connection.CreateTable<T>());
        }

        public AsyncTableQuery<T> Table<T>() where T : class
        {
            return new AsyncTableQuery<T>(this, connection => new global::SQLite.TableQuery<T>(connection));
        }

        public Task<int> InsertAsync(object item)
        {
            return RunAsync(connection => connection.Insert(item));
        }

        public Task<int> InsertOrReplaceAsync(object item)
        {
            return RunAsync(connection => connection.InsertOrReplace(item));
        }

        public Task<int> InsertAllAsync(IEnumerable items)
        {
            return RunAsync(connection => connection.InsertAll(items));
        }

        /// <summary>Inserts every item in one transaction, replacing rows with the same primary key.</summary>
        public Task<int> InsertOrReplaceAllAsync(IEnumerable items)
        {
            return RunAsync(connection => connection.InsertAll(items, "OR REPLACE"));
        }

        public Task<int> UpdateAllAsync(IEnumerable items)
        {
            return RunAsync(connection => connection.UpdateAll(items));
        }

        /// <summary>Deletes the row whose primary key equals the item's.</summary>
        public Task<int> DeleteAsync(object item)
        {
            return RunAsync(connection => connection.Delete(item));
        }

        public Task<int> DeleteAllAsync<T>()
        {
            return RunAsync(connection => connection.DeleteAll<T>());
        }

        internal Task<TResult> RunAsync<TResult>(Func<SQLiteConnectionWithLock, TResult> work)
        {
            return Task.Run(() =>
            {
                var connection = _connection.Value;
                using (connection.Lock())
                {
                    return work(connection);
                }
            });
        }
    }
}
