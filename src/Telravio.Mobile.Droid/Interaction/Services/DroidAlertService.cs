/*
 * Shows a native Android dialog with the given title and message, an empty text box and one
 * neutral button. However the dialog closes, the text then in the box goes to the caller's close
 * callback.
 */
using Android.App;
using Android.Content;
using Android.Widget;

using Telravio.Platform.Models;
using Telravio.Platform.Services;
using Xamarin.Forms;

namespace Telravio.Mobile.Droid.Interaction.Services
{
    public class DroidAlertService : IAlertService
    {
        public void ShowInputAlert(InputAlertCreationArgs inputAlertCreationArgs)
        {
            var context = Forms.Context;
            var dialog = new AlertDialog.Builder(context);
            dialog.SetTitle(inputAlertCreationArgs.Title);
            dialog.SetMessage(inputAlertCreationArgs.Message);
            var editText = new EditText(context)
            {
                Text = ""
            };
            dialog.SetView(editText);
            // The button's handler does nothing itself, but pressing it dismisses the dialog, so
            // the dismiss handler below still reports the current text.
            dialog.SetNeutralButton(inputAlertCreationArgs.CancelButtonTitle, (sender, eventArgs) => { });
           var alertDialog = dialog.Create();
            // Attached before Show, so any way of closing is caught.
            alertDialog.DismissEvent+= (sender, args) =>
            {
                // The text is read from the edit box when the dialog closes.
                var editTextResult = editText;
                inputAlertCreationArgs.CallbackOnCloseAlert(editTextResult.Text);
            };
            alertDialog.Show();
        }
    }
}
