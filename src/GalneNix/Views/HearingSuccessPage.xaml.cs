/*
 * Hearing success page that asks its bound view model to open the daily satisfaction modal on
 * appearing, suppressed while appearances keep arriving within three seconds of each other.
 */
using System;
using GalneNix.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GalneNix.Views 
{
    public partial class HearingSuccessPage
    {
      /// <summary>
      /// Read from the binding context on each access, so it is null if the context is not a
      /// HearingSuccessViewModel.
      /// </summary>
      private HearingSuccessViewModel ViewModel
        {
            get { return BindingContext as HearingSuccessViewModel; }
        }
      
        public HearingSuccessPage()
        {
            InitializeComponent();
            ApperanceHandle.SetAppearing(this, true);
        }

        // throttle OnAppearing because it's getting hit excessively when
        // interacting with animated widgets.
        const int OnAppearingThrottleInSeconds = 3;
        private DateTime _lastOnAppearingHit;

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // The timestamp starts at DateTime's default, so the first appearance always passes.
            // If it reappears 2 seconds later, 2 > 3 fails and the modal check is skipped.
            if ((DateTime.Now - _lastOnAppearingHit).TotalSeconds > OnAppearingThrottleInSeconds)
            {
                ViewModel.OpenDailySatisfactionModalIfNecessary();
            }

            // Updated on every hit, skipped or not, so a steady stream of appearances less than
            // three seconds apart keeps suppressing the check.
            _lastOnAppearingHit = DateTime.Now;
        }
    }
}
