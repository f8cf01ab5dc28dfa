using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using GalneNix.Resources;
using GalneNix.Services;
using Telravio.Core.Logging;
using Xamarin.Forms;
using FormsApplication = Xamarin.Forms.Application;
using FormsDevice = Xamarin.Forms.Device;

namespace GalneNix.Droid.Services
{
    /// <summary>
    /// Alerts on the page on screen, on the main thread: text alerts and the action list are the Forms platform's
    /// dialogs (DisplayAlert, DisplayActionSheet); an alert with an image is a modal page (title, image, text, one or
    /// two buttons), which HideCustomInfoAlertWithIamge takes away again when it is still open. Each callback runs once,
    /// on the main thread, with the button the user chose (true for the positive one).
    /// </summary>
    public class AlertMessageService : IAlertMessageService
    {
        /// <summary>
        /// The image alert on screen. Static: the service is made per dependency, the screen is one.
        /// </summary>
        private static AlertPage _shownAlertPage;

        public void ShowCommandConfirmationAlert(string commandText, Action<bool> confirmationCallback)
        {
            Confirm(null, commandText, AppResources.AnswerYes, AppResources.AnswerNo, confirmationCallback);
        }

        public void ShowConfirmationAlert(string title, string text, string positiveButtonText, string negativeButtonText, Action<bool> confirmationCallback, string image = null)
        {
            if (image != null)
            {
                ShowAlertPage(title, text, positiveButtonText, negativeButtonText, confirmationCallback, image);
                return;
            }
            Confirm(title, text, positiveButtonText, negativeButtonText, confirmationCallback);
        }

        public void ShowInfoAlert(string infoText)
        {
            ShowInfoAlert(null, infoText);
        }

        public void ShowInfoAlert(string title, string infoText)
        {
            OnMainThread(page => page.DisplayAlert(title, infoText, AppResources.CaptionOk));
        }

        public void ShowInfoAlertWithImage(string title, string infoText, string image)
        {
            ShowAlertPage(title, infoText, AppResources.CaptionOk, null, null, image);
        }

        public void ShowActionAlert(List<string> actions, Action<int> callback)
        {
            OnMainThread(async page =>
            {
                var chosen = await page.DisplayActionSheet(null, AppResources.CaptionCancel, null, actions.ToArray());
                var index = chosen == null ? -1 : actions.IndexOf(chosen);
                // Cancel (or the back key) chooses nothing.
                if (index >= 0)
                {
                    callback?.Invoke(index);
                }
            });
        }

        public void ShowCustomInfoAlertWithImage(string title, string infoText, string positiveButtonText, string negativeButtonText, Action<bool> confirmationCallback, string image)
        {
            ShowAlertPage(title, infoText, positiveButtonText, negativeButtonText, confirmationCallback, image);
        }

        public void HideCustomInfoAlertWithIamge()
        {
            OnMainThread(page =>
            {
                var alertPage = _shownAlertPage;
                _shownAlertPage = null;
                return alertPage == null ? Task.CompletedTask : alertPage.CloseAsync();
            });
        }

        private static void Confirm(string title, string text, string positiveButtonText, string negativeButtonText, Action<bool> confirmationCallback)
        {
            OnMainThread(async page =>
            {
                bool confirmed;
                if (negativeButtonText == null)
                {
                    await page.DisplayAlert(title, text, positiveButtonText);
                    confirmed = true;
                }
                else
                {
                    confirmed = await page.DisplayAlert(title, text, positiveButtonText, negativeButtonText);
                }
                confirmationCallback?.Invoke(confirmed);
            });
        }

        private static void ShowAlertPage(string title, string text, string positiveButtonText, string negativeButtonText, Action<bool> confirmationCallback, string image)
        {
            OnMainThread(async page =>
            {
                var alertPage = new AlertPage(title, text, positiveButtonText, negativeButtonText, image, confirmed =>
                {
                    _shownAlertPage = null;
                    confirmationCallback?.Invoke(confirmed);
                });
                _shownAlertPage = alertPage;
                await page.Navigation.PushModalAsync(alertPage, false);
            });
        }

        /// <summary>
        /// Runs the alert on the main thread against the page on top (the last modal page, else MainPage); without a
        /// page on screen there is nothing to show it on, and the alert is dropped (logged).
        /// </summary>
        private static void OnMainThread(Func<Page, Task> show)
        {
            FormsDevice.BeginInvokeOnMainThread(async () =>
            {
                try
                {
                    var mainPage = FormsApplication.Current?.MainPage;
                    if (mainPage == null)
                    {
                        Log.Warning("Alert dropped: no page on screen");
                        return;
                    }
                    var modals = mainPage.Navigation.ModalStack;
                    var page = modals.Count > 0 ? modals[modals.Count - 1] : mainPage;
                    await show(page);
                }
                catch (Exception exception)
                {
                    Log.Exception(exception);
                }
            });
        }

        /// <summary>
        /// The image alert: its title, image and text, and a button for each given button text. A button closes the
        /// page and answers; the back key answers like the negative button when there is one, and is ignored otherwise.
        /// </summary>
        private sealed class AlertPage : ContentPage
        {
            private readonly Action<bool> _answer;
            private readonly bool _hasNegativeButton;
            private bool _answered;

            public AlertPage(string title, string text, string positiveButtonText, string negativeButtonText, string image, Action<bool> answer)
            {
                _answer = answer;
                _hasNegativeButton = negativeButtonText != null;

                var layout = new StackLayout { Padding = new Thickness(24), Spacing = 12, VerticalOptions = LayoutOptions.Center };
                if (!string.IsNullOrWhiteSpace(title))
                {
                    Title = title;
                    layout.Children.Add(new Label { Text = title, FontAttributes = FontAttributes.Bold, HorizontalTextAlignment = TextAlignment.Center });
                }
                if (!string.IsNullOrEmpty(image))
                {
                    layout.Children.Add(new Image { Source = ToImageSource(image), HorizontalOptions = LayoutOptions.Center });
                }
                layout.Children.Add(new Label { Text = text, HorizontalTextAlignment = TextAlignment.Center });
                layout.Children.Add(CreateButton(positiveButtonText ?? AppResources.CaptionOk, true));
                if (_hasNegativeButton)
                {
                    layout.Children.Add(CreateButton(negativeButtonText, false));
                }
                Content = layout;
            }

            public async Task CloseAsync()
            {
                var modals = Navigation.ModalStack;
                if (modals.Count > 0 && modals[modals.Count - 1] == this)
                {
                    await Navigation.PopModalAsync(false);
                }
            }

            protected override bool OnBackButtonPressed()
            {
                if (_hasNegativeButton)
                {
                    Answer(false);
                }
                return true;
            }

            private Button CreateButton(string text, bool confirmed)
            {
                var button = new Button { Text = text };
                button.Clicked += (sender, args) => Answer(confirmed);
                return button;
            }

            private async void Answer(bool confirmed)
            {
                if (_answered)
                {
                    return;
                }
                _answered = true;
                try
                {
                    await CloseAsync();
                }
                catch (Exception exception)
                {
                    Log.Exception(exception);
                }
                _answer(confirmed);
            }

            private static ImageSource ToImageSource(string image)
            {
                if (Uri.TryCreate(image, UriKind.Absolute, out var uri) && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps))
                {
                    return ImageSource.FromUri(uri);
                }
                return ImageSource.FromFile(image);
            }
        }
    }
}
