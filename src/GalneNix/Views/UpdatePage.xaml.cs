/*
 * A Xamarin.Forms page whose skip button passes navigation to the app's first page.
 */
using System;
using Xamarin.Forms;

namespace GalneNix.Views
{
    public partial class UpdatePage : ContentPage
    {
        private readonly bool _isLogged;

        public UpdatePage(bool isLogged)
        {
            _isLogged = isLogged;
            InitializeComponent();
        }
        
        private async void OnSkipButton(object sender, EventArgs e)
        {
            // The page hands control to the shared App.Instance and passes false for both
            // arguments.
            await App.Instance.ShowFirstPage(false, false);
        }

        protected override bool OnBackButtonPressed()
        {
            // Returning false lets the platform's default back handling proceed.
            return false;
        }
    }
}
