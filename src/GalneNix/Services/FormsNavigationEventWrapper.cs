/*
 * Forwards a NavigationPage's push and pop events to two plain EventHandler properties, passing
 * itself as sender and dropping the Forms event arguments. SetupFromNavigationPage subscribes to
 * Pushed, Popped and PoppedToRoot, so a pop to root raises NavigationPopped just as a single pop
 * does.
 */
using System;
using Telravio.Core.Logging;
using Telravio.Core.Navigation;
using Xamarin.Forms;

namespace GalneNix.Services
{
    public class FormsNavigationEventWrapper : IFormsNavigationEventWrapper, IPlatformNavigationEventProvider
    {
        public EventHandler NavigationPushed { get; set; }
        public EventHandler NavigationPopped { get; set; }

        public virtual void OnNavigationPushed(object sender, NavigationEventArgs pushedEventArgs)
        {
            if (NavigationPushed == null)
            {
                return;
            }

            NavigationPushed(this, EventArgs.Empty);
        }

        public virtual void OnNavigationPopped(object sender, NavigationEventArgs pushedEventArgs)
        {
            if (NavigationPopped == null)
            {
                return;
            }

            NavigationPopped(this, EventArgs.Empty);
        }

        /// <summary>
        /// Each call attaches the handlers again, so setting up twice with one page raises each
        /// event twice.
        /// </summary>
        public void SetupFromNavigationPage(NavigationPage navigationPage)
        {
            if (navigationPage == null)
            {
                Log.Error("Cannot setup; navigation page is invalid");
                return;
            }

            navigationPage.Pushed += OnNavigationPushed;
            navigationPage.Popped += OnNavigationPopped;
            navigationPage.PoppedToRoot += OnNavigationPopped;
        }
    }
}
