/*
 * Xamarin.Forms page that exposes its call buttons as public fields and raises BackButtonPressed
 * before the default back handling.
 */
using System;
using Xamarin.Forms;

namespace Telecare.VideoCall
{
	public class VideoCallPage : ContentPage
	{
        public Button muteButton;
        public Button muteVideo;
        public Button disconnectButton;

        
        public event EventHandler BackButtonPressed; 
        /// <summary>
        /// These lifecycle overrides only call the base and add no behavior.
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();
        }

        protected override void OnChildAdded(Element child)
        {
            base.OnChildAdded(child);
        }

        protected override void OnParentSet()
        {
            base.OnParentSet();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
        }

        protected override bool OnBackButtonPressed()
        {
            // Handlers run first; the base result then decides whether the back press is consumed.
            if (BackButtonPressed != null) BackButtonPressed(this, EventArgs.Empty);

            return base.OnBackButtonPressed();
        } 
	}
}
