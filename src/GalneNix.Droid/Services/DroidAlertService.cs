/*
 * Shows a text-input dialog built from the args' title, message and cancel label, and hands the
 * typed text to the args' close callback.
 */
using Android.App;
using Android.Content;
using Android.Widget;
using GalneNix.Models;
using GalneNix.Services;
using Xamarin.Forms;
using Android.Views.InputMethods;

namespace GalneNix.Droid.Services
{
    public class DroidAlertService : IAlertService
    {
        public void ShowInputAlert(InputAlertCreationArgs inputAlertCreationArgs)
        {
            var context = Forms.Context;
            var builder = new AlertDialog.Builder(context);
            builder.SetTitle(inputAlertCreationArgs.Title);
            builder.SetMessage(inputAlertCreationArgs.Message);
            // The dialog text is read back from this EditText on dismiss.
            var inputEditText = new EditText(context) { Text = "" };
            builder.SetView(inputEditText);
            // The handler is empty. Pressing the button only closes the dialog, which raises
            // DismissEvent below.
            builder.SetNeutralButton(inputAlertCreationArgs.CancelButtonTitle, delegate
            {

            });
            var alertDialog = builder.Create();

            // DismissEvent fires however the dialog closes, so the callback always gets the
            // field's current text, which may be empty.
            alertDialog.DismissEvent += (sender, args) =>
            {
                TextView editText = inputEditText;

                inputAlertCreationArgs.CallbackOnCloseAlert(editText.Text);
            };

            alertDialog.Show();
        }
    }
}
