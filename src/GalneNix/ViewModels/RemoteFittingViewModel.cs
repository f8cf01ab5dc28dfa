/*
 * Backs a developer page that shows log lines read from the logger's file log.
 * GetRemoteFittingLogs splits the whole log text on newline characters and wraps each non-empty
 * line in a RemoteMessages item, keeping file order. The two command properties are plain settable
 * slots for the view, and the navigation callbacks do nothing.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Foundation.Core.BusinessLayer.Logger;
using GalneNix.Builder;
using GalneNix.Resources;
using GalneNix.Services;
using Telravio.Core.Logging;
using Telravio.Core.MVVM;
using Telravio.Core.MVVM.Services;
using Telravio.Core.Navigation;
using GalneNix.Enums;
using static GalneNix.Constants;
using Xamarin.Forms;

namespace GalneNix.ViewModels
{
    /// <summary>
    /// DEV ONLY
    /// </summary>
    class RemoteFittingViewModel : ViewWithTitleViewModel, INavigateable
    {
        public readonly ILogger Logger;

        public System.Windows.Input.ICommand ClearDeveloperLogsCommand { get; set; }

        public System.Windows.Input.ICommand ReloadDeveloperLogsCommand { get; set; }

        public RemoteFittingViewModel(ILogger logger)
        {
            Logger = logger;
        
            Title = AppResources.DeveloperLogsPageTitle;
        }

        /// <summary>
        /// Wraps one log line so the view can bind to its Message property.
        /// </summary>
        public class RemoteMessages
        {           
            public string Message { get; set; }
        }

        public List<RemoteMessages> GetRemoteFittingLogs()
        {
            var remoteLog = Logger.FileLog.GetFileLogs();
            // Splits only on "\n", so a "\r" before it stays at the end of each line. For example,
            // "a\n\nb\n" gives "a", "", "b" and "", and the loop below drops the empty entries.
            var remoteLogs = Regex.Split(remoteLog, "\n");
            var list = new List<RemoteMessages>();

            foreach (var message in remoteLogs)
            {
                if (message.Length != 0)
                {
                    list.Add(new RemoteMessages() { Message = message});
                }                    
            }
            return list;
        }

        public void NavigatedTo(BaseNavigationArgs arg)
        {
        }

        public void NavigateFrom(BaseNavigationArgs arg)
        {
        }
    }
}
