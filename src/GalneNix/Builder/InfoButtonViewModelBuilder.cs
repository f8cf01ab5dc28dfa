/*
 * Builds one InfoButtonViewModel from a title, an image, a command with its parameter, right-hand
 * label text, a tint, a button type, and enabled, visible and switch states. Each setter stores a
 * value and returns this builder; IsEnabled and IsSwitchOn follow the same pattern despite their
 * names. Unset values fall back to the field defaults: enabled, theme-colored tint, Simple type,
 * hidden and switched off.
 */
using System.Windows.Input;
using GalneNix.Enums;
using GalneNix.ViewModels;
using GalneNix.Views;
using Xamarin.Forms;

namespace GalneNix.Builder
{
    public class InfoButtonViewModelBuilder
    {
        #region Fields

        private string _title;
        private string _imageSource;
        private ICommand _command;
        /// <summary>
        /// Passed to the view model by Build along with the command.
        /// </summary>
        private object _commandParameter;
        /// <summary>
        /// False by default, so a button stays invisible until WithVisibility(true) is called.
        /// </summary>
        private bool _visibility;
        private string _textToBeAppliedToRightLabel;
        private bool _isEnabled = true;
        /// <summary>
        /// Read once per builder, when the builder is created; WithIconTint overrides it.
        /// </summary>
        private Color _iconTint = Constants.WhiteLabel.ThemeColor();
        private InfoButtonType _infoButtonType = InfoButtonType.Simple;
        private bool _switchOn;
        #endregion

        #region Public Methods

        public InfoButtonViewModelBuilder WithTitle(string title)
        {
            _title = title;
            return this;
        }

        public InfoButtonViewModelBuilder WithImageSource(string imageSource)
        {
            _imageSource = imageSource;
            return this;
        }

        public InfoButtonViewModelBuilder WithCommand(ICommand command)
        {
            _command = command;
            return this;
        }

        public InfoButtonViewModelBuilder WithCommandParameter(object commandParameter)
        {
            _commandParameter = commandParameter;
            return this;
        }

        public InfoButtonViewModelBuilder WithIconTint(Color iconTint)
        {
            _iconTint = iconTint;
            return this;
        }

        public InfoButtonViewModelBuilder WithInfoButtonType(InfoButtonType infoButtonType)
        {
            _infoButtonType = infoButtonType;
            return this;
        }

        public InfoButtonViewModel Build()
        {
            // Some names differ between builder fields and view model properties: _visibility maps
            // to IsVisible, _textToBeAppliedToRightLabel to RightLabelText, and _switchOn to
            // IsSwitchOn.
            return new InfoButtonViewModel
            {
                Title = _title,
                ImageSource = _imageSource,
                Command = _command,
                CommandParameter = _commandParameter,
                IsVisible = _visibility,
                RightLabelText = _textToBeAppliedToRightLabel,
                IsEnabled = _isEnabled,
                IconTint = _iconTint,
                InfoButtonType = _infoButtonType,
                IsSwitchOn = _switchOn
            };
        }

        public InfoButtonViewModelBuilder WithRightLabelText(string textToBeAppliedToRightLabel)
        {
            _textToBeAppliedToRightLabel = textToBeAppliedToRightLabel;
            return this;
        }

        public InfoButtonViewModelBuilder WithVisibility(bool visibility)
        {
            _visibility = visibility;
            return this;
        }

        /// <summary>
        /// True is already the default, so this call is only needed to disable the button.
        /// </summary>
        public InfoButtonViewModelBuilder IsEnabled(bool isEnabled)
        {
            _isEnabled = isEnabled;
            return this;
        }

        /// <summary>
        /// Sets the value handed to IsSwitchOn, which is false by default.
        /// </summary>
        public InfoButtonViewModelBuilder IsSwitchOn(bool switchOn)
        {
            _switchOn = switchOn;
            return this;
        }
        #endregion
    }
}
