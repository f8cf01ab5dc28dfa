// Stand-in for the video SDK's logging (IceLink 3's Log, LogProvider, LogLevel and Unhandled, in the
// FM.IceLink namespace). Log writes to the registered providers; with none registered
// nothing is written. TelecareLogProvider derives LogProvider; ConsoleLogProvider is the plain one.
using System;
using System.Collections.Generic;

namespace FM.IceLink
{
    /// <summary>Log levels, least severe first: a provider writes its Level and every level after it.</summary>
    public enum LogLevel
    {
        Verbose = 0,
        Debug = 1,
        Info = 2,
        Warn = 3,
        Error = 4,
        Fatal = 5,
        None = 6
    }

    /// <summary>Base of a log sink. Level filters what reaches DoLog.</summary>
    public abstract class LogProvider
    {
        protected LogProvider()
        {
            Level = LogLevel.Info;
        }

        protected LogProvider(LogLevel level)
        {
            Level = level;
        }

        /// <summary>The least severe level written.</summary>
        public LogLevel Level { get; set; }

        /// <summary>Whether a message at this level reaches DoLog.</summary>
        public bool IsEnabled(LogLevel level)
        {
            return level != LogLevel.None && level >= Level;
        }

        /// <summary>Writes the message when its level is enabled.</summary>
        public void Write(LogLevel level, string tag, string message, Exception ex)
        {
            if (IsEnabled(level))
            {
                DoLog(DateTime.Now, level, tag, message, ex);
            }
        }

        protected abstract void DoLog(DateTime timestamp, LogLevel level, string tag, string message, Exception ex);
    }

    /// <summary>Writes each enabled message as one line to standard error.</summary>
    public class ConsoleLogProvider : LogProvider
    {
        public ConsoleLogProvider()
        {
        }

        public ConsoleLogProvider(LogLevel level)
            : base(level)
        {
        }

        protected override void DoLog(DateTime timestamp, LogLevel level, string tag, string message, Exception ex)
        {
            var line = string.Format("{0:HH:mm:ss.fff} [{1}] {2}: {3}", timestamp, level, tag, message);
            if (ex != null)
            {
                line += " " + ex;
            }
            Console.Error.WriteLine(line);
        }
    }

    /// <summary>The SDK's static log: every message goes to every registered provider.</summary>
    public static class Log
    {
        /// <summary>Tag given to the SDK's own messages.</summary>
        public const string Tag = "IceLink";

        private static readonly object _Lock = new object();
        private static LogProvider[] _Providers = new LogProvider[0];

        /// <summary>The first registered provider; setting it replaces every registered provider (null removes all).</summary>
        public static LogProvider Provider
        {
            get
            {
                var providers = _Providers;
                return providers.Length == 0 ? null : providers[0];
            }
            set
            {
                lock (_Lock)
                {
                    _Providers = value == null ? new LogProvider[0] : new[] { value };
                }
            }
        }

        public static LogProvider[] Providers
        {
            get { return _Providers; }
        }

        public static void RegisterProvider(LogProvider provider)
        {
            if (provider == null)
            {
                return;
            }
            lock (_Lock)
            {
                var list = new List<LogProvider>(_Providers);
                if (!list.Contains(provider))
                {
                    list.Add(provider);
                }
                _Providers = list.ToArray();
            }
        }

        public static bool RemoveProvider(LogProvider provider)
        {
            lock (_Lock)
            {
                var list = new List<LogProvider>(_Providers);
                var removed = list.Remove(provider);
                _Providers = list.ToArray();
                return removed;
            }
        }

        private static bool IsEnabled(LogLevel level)
        {
            foreach (var provider in _Providers)
            {
                if (provider.IsEnabled(level))
                {
                    return true;
                }
            }
            return false;
        }

        public static bool IsVerboseEnabled { get { return IsEnabled(LogLevel.Verbose); } }
        public static bool IsDebugEnabled { get { return IsEnabled(LogLevel.Debug); } }
        public static bool IsInfoEnabled { get { return IsEnabled(LogLevel.Info); } }
        public static bool IsWarnEnabled { get { return IsEnabled(LogLevel.Warn); } }
        public static bool IsErrorEnabled { get { return IsEnabled(LogLevel.Error); } }
        public static bool IsFatalEnabled { get { return IsEnabled(LogLevel.Fatal); } }

        public static void Write(LogLevel level, string message, Exception ex)
        {
            foreach (var provider in _Providers)
            {
                try
                {
                    provider.Write(level, Tag, message, ex);
                }
                catch
                {
                    // A failing sink must not break the caller.
                }
            }
        }

        public static void Verbose(string message) { Write(LogLevel.Verbose, message, null); }
        public static void Verbose(string message, Exception ex) { Write(LogLevel.Verbose, message, ex); }
        public static void Debug(string message) { Write(LogLevel.Debug, message, null); }
        public static void Debug(string message, Exception ex) { Write(LogLevel.Debug, message, ex); }
        public static void Info(string message) { Write(LogLevel.Info, message, null); }
        public static void Info(string message, Exception ex) { Write(LogLevel.Info, message, ex); }
        public static void Warn(string message) { Write(LogLevel.Warn, message, null); }
        public static void Warn(string message, Exception ex) { Write(LogLevel.Warn, message, ex); }
        public static void Error(string message) { Write(LogLevel.Error, message, null); }
        public static void Error(string message, Exception ex) { Write(LogLevel.Error, message, ex); }
        public static void Fatal(string message) { Write(LogLevel.Fatal, message, null); }
        public static void Fatal(string message, Exception ex) { Write(LogLevel.Fatal, message, ex); }
    }

    /// <summary>Reports exceptions thrown by application callbacks that the SDK caught.</summary>
    public static class Unhandled
    {
        /// <summary>Raised for each exception passed to LogException, after it is logged.</summary>
        public static event Action<Exception, string> OnException;

        public static void LogException(Exception exception, string location)
        {
            Log.Error(string.Format("Unhandled exception in {0}.", location), exception);
            var handler = OnException;
            if (handler != null)
            {
                handler(exception, location);
            }
        }
    }
}
