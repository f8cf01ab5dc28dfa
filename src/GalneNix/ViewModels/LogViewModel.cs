/*
 * Shows every log entry on a debug page, newest first.
 */
using System;
using System.Collections.Generic;
using Telravio.Core;
using Telravio.Core.Navigation;
using GalneNix.Models;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Telravio.Core.Logging;

namespace GalneNix.ViewModels
{
    public class LogViewModel : ViewWithTitleViewModel, INavigateable
    {
        private ObservableCollection<LogEntry> _entries;
        public ObservableCollection<LogEntry> Entries
        {
            get { return _entries; }
            set { SetValue(ref _entries, value); }
        }

        public LogViewModel()
        {
            Title = "Log";
            // An empty collection is set first so bindings have a list while the asynchronous load
            // runs.
            Entries = new ObservableCollection<LogEntry>();
            LoadEntries();
        }

        /// <summary>
        /// Async void, started from the constructor. Entries are read and wrapped on a background
        /// task, then Entries is replaced once after the await, giving one change notification
        /// instead of one per item.
        /// </summary>
        private async void LoadEntries()
        {
            // The HashSet keeps only one of any entries that LogEntry's equality treats as equal.
            var listOfLogEntries = new HashSet<LogEntry>();

            await Task.Run(async () =>
            {
                var logMessages = (await Log.Instance.GetAllEntries()).OrderByDescending(e => e.Timestamp);
                foreach (var logMessage in logMessages)
                {
                    listOfLogEntries.Add(new LogEntry(logMessage));
                }
            });

            Entries = new ObservableCollection<LogEntry>(listOfLogEntries);
        }

        public void NavigatedTo(BaseNavigationArgs arg)
        {
            
        }

        public void NavigateFrom(BaseNavigationArgs arg)
        {

        }
    }
}
