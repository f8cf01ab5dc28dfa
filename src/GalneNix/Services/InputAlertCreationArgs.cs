/*
 * Bundles what is needed to show an alert that takes input: the title, the message, the cancel
 * button text, and the callback that receives a string when the alert closes.
 */
using System;

namespace GalneNix.Services
{
    public struct InputAlertCreationArgs
    {
        #region Constructors

        public InputAlertCreationArgs(string title, string message, string cancelButtonTitle,
            Action<string> callbackOnCloseAlert) : this()
        {
            this = new InputAlertCreationArgs();
            Title = title;
            Message = message;
            CancelButtonTitle = cancelButtonTitle;
            CallbackOnCloseAlert = callbackOnCloseAlert;
        }

        #endregion Constructors

        /// <summary>
        /// The setters are private, so the constructor fixes all values.
        /// default(InputAlertCreationArgs) leaves all four properties null.
        /// </summary>
        public string Title { get; private set; }

        public string Message { get; private set; }

        public string CancelButtonTitle { get; private set; }

        public Action<string> CallbackOnCloseAlert { get; private set; }
    }
}
