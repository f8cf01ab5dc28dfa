using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using Foundation.Core.BusinessLayer.Configuration;
using Foundation.Core.BusinessLayer.DBManager;

namespace Foundation.Core.BusinessLayer.Logger
{
    public interface ILogger
    {
        FileLog FileLog { get; }

        /// <summary>
        /// Writes to the debug output only.
        /// </summary>
        void Log(string tag, string message);

        /// <summary>
        /// Writes to the debug output and to the log file.
        /// </summary>
        void File(string tag, string message);
    }

    public class Logger : ILogger
    {
        public Logger(FileLog fileLog)
        {
            FileLog = fileLog;
        }

        public FileLog FileLog { get; private set; }

        public void Log(string tag, string message)
        {
            Debug.WriteLine("{0}: {1}", tag, message);
        }

        public void File(string tag, string message)
        {
            Log(tag, message);
            FileLog.Log(tag, message);
        }
    }

    /// <summary>
    /// The log file at AppData.LogFilePath, one time-stamped line an entry.
    /// </summary>
    public class FileLog
    {
        private readonly object _lock = new object();

        private static string FilePath
        {
            get { return AppData.LogFilePath ?? Path.Combine(Path.GetTempPath(), "foundation.log"); }
        }

        public void Log(string tag, string message)
        {
            lock (_lock)
            {
                System.IO.File.AppendAllText(FilePath, string.Format("{0:yyyy-MM-dd HH:mm:ss.fff} {1}: {2}\n", DateTime.Now, tag, message));
            }
        }

        public string GetFileLogs()
        {
            lock (_lock)
            {
                return System.IO.File.Exists(FilePath) ? System.IO.File.ReadAllText(FilePath) : string.Empty;
            }
        }

        public bool ClearFileLogs()
        {
            lock (_lock)
            {
                try
                {
                    System.IO.File.Delete(FilePath);
                    return true;
                }
                catch (IOException)
                {
                    return false;
                }
            }
        }
    }

    public interface IAppCenterTracker
    {
        void TrackEvents(Exception exception);
    }

    /// <summary>
    /// Reports exceptions of the Bluetooth LE stack as analytics events.
    /// </summary>
    public class AppCenterTracker : IAppCenterTracker
    {
        public void TrackEvents(Exception exception)
        {
            Microsoft.AppCenter.Analytics.Analytics.TrackEvent(exception.GetType().Name,
                new Dictionary<string, string> { { "Message", exception.Message } });
        }
    }

    public enum LogLevel
    {
        Info,
        Warning,
        Error
    }

    /// <summary>
    /// Crash reporting of the platform.
    /// </summary>
    public interface IInsightsLog
    {
        void InitializeInsights(dynamic context);
        void Log(LogLevel reportSeverity, Exception exception);
    }

    /// <summary>
    /// What crash reports are filed under: this installation's id, kept in the foundation store, and the
    /// reporting service's key, of which this build has none.
    /// </summary>
    public class InsightsHelper
    {
        private readonly FoundationDataBase _dataBase;

        public InsightsHelper(FoundationDataBase dataBase)
        {
            _dataBase = dataBase;
        }

        public string UserIdentifier()
        {
            var id = _dataBase.Get<string>("InstallationId");
            if (id == null)
            {
                id = Guid.NewGuid().ToString();
                _dataBase.Set("InstallationId", id);
            }
            return id;
        }

        public string GetInsightsApiKey()
        {
            return string.Empty;
        }
    }
}
