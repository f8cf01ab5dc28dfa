namespace GalneNix.Services
{
    using System;

    /// <summary>
    /// Provides access to the UIThread for all platforms.
    /// </summary>
    public interface IUiThreadProviderService
    {
        /// <summary>
        /// Executes the given action to be run on the UiThread of the current platform.
        /// </summary>
        /// <param name="toExecute">The action to execute on the UiThread</param>
        void ExecuteOnUiThread(Action toExecute);

        /// <summary>
        /// Executes the given action on the UiThread and invokes the callback after the action has been executed.
        /// </summary>
        /// <param name="toExecute">The action to execute on the UIThread.</param>
        /// <param name="callbackOnExecuted">The callback to invoke after the given action has been executed.</param>
        void ExecuteOnUiThreadWithCallback(Action toExecute, Action callbackOnExecuted);
    }
}
