// Stand-in for SQLite.Net-PCL's synchronous connection types in namespace SQLite.Net
// (SQLiteConnection, SQLiteConnectionWithLock, SQLiteConnectionString), built on the served
// sqlite-net-pcl SQLite.SQLiteConnection, which does the real work on a real database file.
using SQLite.Net.Interop;

namespace SQLite.Net
{
    /// <summary>Path of the database file and how DateTime values are stored.</summary>
    public class SQLiteConnectionString
    {
        public SQLiteConnectionString(string databasePath, bool storeDateTimeAsTicks)
        {
            DatabasePath = databasePath;
            StoreDateTimeAsTicks = storeDateTimeAsTicks;
        }

        public string DatabasePath { get; private set; }

        public bool StoreDateTimeAsTicks { get; private set; }
    }

    /// <summary>
    /// A synchronous connection on one database file. The platform argument is accepted and
    /// ignored (it may be null): sqlite-net-pcl does not need it.
    /// </summary>
    public class SQLiteConnection : global::SQLite.SQLiteConnection
    {
        public SQLiteConnection(ISQLitePlatform sqlitePlatform, string databasePath, bool storeDateTimeAsTicks = true)
            : base(databasePath, storeDateTimeAsTicks)
        {
        }
    }

    /// <summary>
    /// A connection whose users serialize their access through <see cref="Lock"/>; the async
    /// connection takes the lock around every call.
    /// </summary>
    public class SQLiteConnectionWithLock : SQLiteConnection
    {
        private readonly object _gate = new object();

        public SQLiteConnectionWithLock(ISQLitePlatform sqlitePlatform, SQLiteConnectionString connectionString)
            : base(sqlitePlatform, connectionString.DatabasePath, connectionString.StoreDateTimeAsTicks)
        {
        }

        /// <summary>Holds the connection's lock until the returned object is disposed.</summary>
        public System.IDisposable Lock()
        {
            System.Threading.Monitor.Enter(_gate);
            return new Releaser(_gate);
        }

        private sealed class Releaser : System.IDisposable
        {
            private object _gate;

            public Releaser(object gate)
            {
                _gate = gate;
            }

            public void Dispose()
            {
                var gate = System.Threading.Interlocked.Exchange(ref _gate, null);
                if (gate != null)
                    System.Threading.Monitor.Exit(gate);
            }
        }
    }
}
