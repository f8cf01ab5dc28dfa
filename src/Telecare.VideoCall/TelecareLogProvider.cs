/*
 * Forwards IceLink log entries to the Telravio Log API, starting at the Info level, prefixing each
 * entry with "VC:" and its tag, and choosing Warning, Error or Message by level.
 */
using Telravio.Core.Logging;
using System;

namespace Telecare.VideoCall
{
    public class TelecareLogProvider : FM.IceLink.LogProvider
    {
        public TelecareLogProvider()
        {
            Level = FM.IceLink.LogLevel.Info;
        }

        protected override void DoLog(DateTime timestamp, FM.IceLink.LogLevel level, string tag, string message, Exception ex)
        {
            string logMessage = string.Format("VC: {0}: {1}", tag, message);
            if (ex != null)
            {
                // Exception text is appended after a carriage return, so the message and stack
                // trace go out as one string.
                logMessage += string.Format("\r{0}", ex.ToString());
            }

            switch (level)
            {
                case FM.IceLink.LogLevel.Debug:
                    Log.Message(logMessage);
                    Log.Message(logMessage);
                    break;
                case FM.IceLink.LogLevel.Warn:
                    Log.Warning(logMessage);
                    break;
                // Fatal has no separate sink and is logged as an error.
                case FM.IceLink.LogLevel.Error:
                case FM.IceLink.LogLevel.Fatal:
                    Log.Error(logMessage);
                    break;
                // Info and any level not matched above go to Log.Message.
                default:
                    Log.Message(logMessage);
                    break;
            }
        }
    }
}
