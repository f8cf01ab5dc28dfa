// Stand-in for SQLite.Net-PCL's SQLite.Net.Async.AsyncTableQuery<T>: a query over one table,
// translated to SQL by sqlite-net-pcl's TableQuery<T> and run through the async connection.
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Threading.Tasks;

namespace SQLite.Net.Async
{
    public class AsyncTableQuery<T> where T : class
    {
        private readonly SQLiteAsyncConnection _owner;
        private readonly Func<SQLiteConnectionWithLock, global::SQLite.TableQuery<T>> _query;

        internal AsyncTableQuery(SQLiteAsyncConnection owner, Func<SQLiteConnectionWithLock, global::SQLite.TableQuery<T>> query)
        {
            _owner = owner;
            _query = query;
        }

        public AsyncTableQuery<T> Where(Expression<Func<T, bool>> predicate)
        {
            return new AsyncTableQuery<T>(_owner, connection => _query(connection).Where(predicate));
        }

        public AsyncTableQuery<T> OrderByDescending<TValue>(Expression<Func<T, TValue>> orderExpression)
        {
            return new AsyncTableQuery<T>(_owner, connection => _query(connection).OrderByDescending(orderExpression));
        }

        public Task<List<T>> ToListAsync()
        {
            return _owner.RunAsync(connection => new List<T>(_query(connection)));
        }

        /// <summary>The first row, or null when the query matches none.</summary>
        public Task<T> FirstOrDefaultAsync()
        {
            return _owner.RunAsync(connection => _query(connection).FirstOrDefault());
        }
    }
}
