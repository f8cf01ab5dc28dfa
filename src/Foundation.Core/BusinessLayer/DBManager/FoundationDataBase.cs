/*
 * A key-value store on SQLite: each value is serialized to JSON and kept in one row of the
 * FoundationEntry table, keyed by a string. Get, Set and Remove take one shared lock, so calls
 * from different threads run one at a time on the single connection.
 */
using System;
using System.IO;
using Foundation.Core.BusinessLayer.Configuration;
using Newtonsoft.Json;
using SQLite;

namespace Foundation.Core.BusinessLayer.DBManager
{
    /// <summary>
    /// The foundation layer's own store: one table of keys and JSON values in the database file at AppData.DbPath.
    /// </summary>
    public class FoundationDataBase
    {
        private readonly object _lock = new object();
        private SQLiteConnection _connection;

        public class FoundationEntry
        {
            [PrimaryKey]
            public string Key { get; set; }

            public string Value { get; set; }
        }

        private SQLiteConnection Connection
        {
            get
            {
                // The path is read only on first use, so AppData.DbPath must be set before any
                // store call, and later changes to it are not seen. The table is created if it is
                // missing.
                if (_connection == null)
                {
                    var path = AppData.DbPath ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "foundation.db");
                    _connection = new SQLiteConnection(path);
                    _connection.CreateTable<FoundationEntry>();
                }
                return _connection;
            }
        }

        public T Get<T>(string key, T defaultValue = default(T))
        {
            lock (_lock)
            {
                var entry = Connection.Find<FoundationEntry>(key);
                // A missing key gives defaultValue; a stored JSON null deserializes to null.
                return entry == null ? defaultValue : JsonConvert.DeserializeObject<T>(entry.Value);
            }
        }

        public void Set<T>(string key, T value)
        {
            lock (_lock)
            {
                // Replaces any row with the same key, so the last write wins.
                Connection.InsertOrReplace(new FoundationEntry { Key = key, Value = JsonConvert.SerializeObject(value) });
            }
        }

        public void Remove(string key)
        {
            lock (_lock)
            {
                // Deletes by primary key; an absent key deletes nothing.
                Connection.Delete<FoundationEntry>(key);
            }
        }
    }
}
