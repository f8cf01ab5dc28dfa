/*
 * Severity categories for a LogMessage. None is the zero value and therefore the default.
 */
namespace Telravio.Core.Logging
{
    public enum LogMessageType
    {
        None,
        Log,
        Warning,
        Error,
        Exception,
        CriticalError
    }
}
