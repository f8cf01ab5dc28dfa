/*
 * Extends the rounded entry with keyboard handling for a WebCodeEntry. The editor action always
 * hides the soft keyboard, and while connecting is enabled it first runs the entry's
 * ConnectNowTapped command. Whether connecting is enabled is set by "EnableKeyboardConnectButton"
 * messages.
 */
using System;
using Android.Views.InputMethods;
using Telravio.Core.Logging;
using GalneNix.Widgets;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using EditorActionEventArgs = Android.Widget.TextView.EditorActionEventArgs;

namespace GalneNix.Droid.Widgets
{
    public class WebCodeEntryRenderer : RoundedEntryRenderer
    {
        /// <summary>
        /// Starts as Done; only the messaging subscription switches it between Go and Done.
        /// </summary>
        private ImeAction _imeAction = ImeAction.Done;

        protected override void OnElementChanged( ElementChangedEventArgs<Entry> e )
        {
            base.OnElementChanged( e );

            if ( Control == null )
            {
                return;
            }

            try
            {
                // This cast throws for any other Entry type; the exception is caught and logged
                // below.
                var webCodeEntry = ( WebCodeEntry ) e.NewElement;
                if ( webCodeEntry == null )
                {
                    return;
                }

                Control.EditorAction += ( sender, args ) =>
                {
                    if ( this._imeAction == ImeAction.Go )
                    {
                        var command = webCodeEntry.ConnectNowTapped;
                        if ( command != null && command.CanExecute( null ) )
                        {
                            command.Execute( null );
                        }
                    }

                    // "input_method" is the system service name for the input method manager.
                    var inputMethodManager = ( InputMethodManager ) this.Context.GetSystemService( "input_method" );
                    inputMethodManager.HideSoftInputFromWindow( this.Control.WindowToken, 0 );
                };

                // Any WebCodeEntry can send this message, and it changes this renderer's action
                // whichever entry sent it.
                MessagingCenter.Subscribe<WebCodeEntry, bool>( this, "EnableKeyboardConnectButton", ( sender, isEnabled ) =>
                {
                    if ( isEnabled )
                    {
                        this._imeAction = ImeAction.Go;
                    }
                    else
                    {
                        this._imeAction = ImeAction.Done;
                    }
                } );
            }
            catch ( Exception exception )
            {
                Log.Exception( exception );
            }
        }
    }
}
