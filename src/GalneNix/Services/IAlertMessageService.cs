/*
 * Declares an alert-display contract in which confirmation alerts report the user's choice through
 * an Action<bool>, action alerts report a chosen index, and info alerts take text with an optional
 * title or image.
 */
using System;
using System.Collections.Generic;

namespace GalneNix.Services
{
    public interface IAlertMessageService
    {
        void ShowCommandConfirmationAlert(string commandText, Action<bool> confirmationCallback);

        /// <summary>
        /// image is optional and defaults to null.
        /// </summary>
        void ShowConfirmationAlert(string title, string text, string positiveButtonText, string negativeButtonText, Action<bool> confirmationCallback, string image = null);

        void ShowInfoAlert(string infoText);

        void ShowInfoAlert(string title, string infoText);

        void ShowInfoAlertWithImage(string title, string infoText, string image);

        /// <summary>
        /// The callback receives the index of the chosen action.
        /// </summary>
        void ShowActionAlert(List<string> actions, Action<int> callback);

        /// <summary>
        /// Only the title, text and positive button text are required; the other parameters default
        /// to null.
        /// </summary>
        void ShowCustomInfoAlertWithImage(string title, string infoText, string positiveButtonText, string negativeButtonText = null, Action<bool> confirmationCallback = null, string image = null);

        /// <summary>
        /// This is the interface's only hide member.
        /// </summary>
        void HideCustomInfoAlertWithIamge();
    }
}
