/*
 * Page for the pairing process that forwards the view model's permission request to its own
 * OnRequestPermission event, so code holding the page can respond.
 */
using GalneNix.ViewModels;
using System;
using Xamarin.Forms;

namespace GalneNix.Views
{
	public partial class PairingProcessPage : ContentPage
	{
        private PairingProcessViewModel _bindingContext;

        public event EventHandler OnRequestPermission;

        public PairingProcessPage ()
		{
			InitializeComponent ();
            ApperanceHandle.SetAppearing(this, true);
        }

   

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            _bindingContext = this.BindingContext as PairingProcessViewModel;

            // The original sender and arguments are passed through unchanged; a new handler is
            // attached on each binding-context change.
            _bindingContext.OnRequestPermission += (sender, e) =>
            {
                this.OnRequestPermission?.Invoke(sender, e);
            };
        }

    }
}
