/*
 * Bundles the title, message, cancel-button text and a string callback for an alert into a struct
 * whose properties are set only by its constructor.
 */
using System;

namespace Telravio.Platform.Models
{
    public struct InputAlertCreationArgs
    {
        public string Title { get; private set; }
        public string Message { get; private set; }
        public string CancelButtonTitle { get; private set; }
        public Action<string> CallbackOnCloseAlert { get; private set; }

        /// <summary>
        /// Chaining to this() zero-initializes every field before the property setters run.
        /// </summary>
        public InputAlertCreationArgs(string title, string message, string cancelButtonTitle, Action<string> callbackOnCloseAlert) : this()
        {
            this.Title = title;
            this.Message = message;
            this.CancelButtonTitle = cancelButtonTitle;
            this.CallbackOnCloseAlert = callbackOnCloseAlert;
        }
    }
}
