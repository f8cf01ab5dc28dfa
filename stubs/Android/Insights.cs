// Stand-in for Xamarin Insights (Xamarin.Insights): crash and error reporting. Nothing is sent; a report is written
// as one line to standard error. There is never a pending crash report.
using System;
using System.Threading.Tasks;
using Android.Content;

namespace Xamarin
{
    public static class Insights
    {
        public static event EventHandler<bool> HasPendingCrashReport
        {
            add { }
            remove { }
        }

        public static void Initialize(string apiKey, Context appContext, bool ensureStartupCrashReporting)
        {
        }

        public static Task PurgePendingCrashReports() => Task.CompletedTask;

        // As InsightsLog calls it: the exception and who the user is (InsightsHelper.UserIdentifier()); the real SDK
        // takes an IDictionary of extra data here.
        public static void Report(Exception exception, string userIdentifier, Severity warningLevel = Severity.Warning)
        {
            Console.Error.WriteLine("Insights " + warningLevel + " (" + userIdentifier + "): " + exception?.GetType().Name + ": " + exception?.Message);
        }

        public enum Severity
        {
            Warning,
            Error,
            Critical,
        }
    }
}
