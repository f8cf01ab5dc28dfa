/*
 * Sends exceptions and startup crash reports to Xamarin Insights on Android, tagging each report
 * with the user identifier from InsightsHelper. InitializeInsights subscribes the pending-crash
 * handler before initializing Insights with the helper's API key.
 */
using Foundation.Core.BusinessLayer.Logger;

namespace Foundation.Droid.ApplicationLayer.Logger
{
    public class InsightsLog : IInsightsLog
    {
        private readonly InsightsHelper _insightsHelper;

        public InsightsLog(InsightsHelper insightsHelper)
        {
            _insightsHelper = insightsHelper;
        }

        public void InitializeInsights(dynamic context)
        {
            StartUpCrashReport();
            StartTracking(context);
        }

        public void Log(LogLevel reportSeverity, System.Exception exception)
        {
            // Severity is raised one step: Warning is reported as Error and Error as Critical,
            // while any other level uses Insights' default severity.
            if (reportSeverity == LogLevel.Warning)
                Xamarin.Insights.Report(exception, _insightsHelper.UserIdentifier(), Xamarin.Insights.Severity.Error);
            else if (reportSeverity == LogLevel.Error)
                Xamarin.Insights.Report(exception, _insightsHelper.UserIdentifier(), Xamarin.Insights.Severity.Critical);
            else // Default
                Xamarin.Insights.Report(exception, _insightsHelper.UserIdentifier());
        }

        private void StartUpCrashReport()
        {
            Xamarin.Insights.HasPendingCrashReport += (sender, isStartupCrash) =>
            {
                // Only a startup crash triggers the purge, and Wait blocks the handler until it
                // completes.
                if (isStartupCrash) Xamarin.Insights.PurgePendingCrashReports().Wait();
            };
        }

        private void StartTracking(dynamic context)
        {
            Xamarin.Insights.Initialize(_insightsHelper.GetInsightsApiKey(), context, false);
        }
    }
}
