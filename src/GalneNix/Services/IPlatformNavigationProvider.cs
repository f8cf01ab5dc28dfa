namespace GalneNix.Services
{
    using System;
    using Xamarin.Forms;

    /// <summary>
    /// Keeps track of the current Xamarin.Forms navigation page and notifies subscribers when it is
    /// replaced.
    /// </summary>
    public interface IPlatformNavigationProvider
    {
        /// <summary>
        /// This method is to be called every time a navigation page is created. 
        /// </summary>
        /// <param name="navigationPage">Navigation page to be set as root</param>
        void SetCurrentNavigation(NavigationPage navigationPage);

        /// <summary>
        /// This method is to be called every time a navigation page is needed to be set.
        /// </summary>
        /// <param name="pageToBeWrappedByNavigationPage">Navigation page to be set as root</param>
        void SetCurrentNavigation(Page pageToBeWrappedByNavigationPage);

        /// <summary>
        /// Obtains the current navigation page.
        /// </summary>
        /// <returns>Current navigation page</returns>
        NavigationPage GetCurrentNavigationPage();

        /// <summary>
        /// This event is triggered every time a navigation page is set
        /// </summary>
        event EventHandler<Page> NavigationPageChanged;
    }
}
