/*
 * Carries the settings for one navigation request: the navigation mode, an untyped payload,
 * whether the platform started it, a feature value and toolbar arguments.
 */
using System;

namespace Telravio.Core.Navigation
{
    public class BaseNavigationArgs
    {
        public NavigationMode NavigationMode { get; set; }
        public Object Payload { get; set; }
        public Boolean IsInvokedByPlatform { get; set; }
        public NavigationFeature NavigationFeature { get; set; }
        public ToolbarArgs ToolbarItem { get; set; }

        /// <summary>
        /// Returns true only when NavigationMode equals Modal; any other mode gives false.
        /// </summary>
        public bool IsNavigationModeModal()
        {
            return NavigationMode.Equals(NavigationMode.Modal);
        }
    }
}
