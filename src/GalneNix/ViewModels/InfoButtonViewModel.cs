/*
 * Holds the bindable state of one info button: its command and parameter, title, image source,
 * icon tint, button type, right-hand label text, visibility, enabled state and switch state. Every
 * setter passes its backing field by reference to the base class's SetValue, so all ten properties
 * change through the same path defined in BaseViewModel.
 */
using System.Windows.Input;
using GalneNix.Enums;

using Xamarin.Forms;

namespace GalneNix.ViewModels
{
    public class InfoButtonViewModel: BaseViewModel
    {
        private ICommand _command;
        private object _commandParameter;
        private string _title;
        private string _imageSource;
        /// <summary>
        /// The tint starts as the theme colour from the white-label constants rather than the Color
        /// default.
        /// </summary>
        private Color _iconTint = Constants.WhiteLabel.ThemeColor();
        private InfoButtonType _infoButtonType;
        private string _rightLabelText;
        private bool _isVisible;
        /// <summary>
        /// Enabled defaults to true, while IsVisible and IsSwitchOn keep the bool default of false
        /// until set.
        /// </summary>
        private bool _isEnabled = true;
        private bool _isSwitchOn;

        public ICommand Command
        {
            get { return _command; }
            set { SetValue(ref _command, value); }
        }

        public object CommandParameter
        {
            get { return _commandParameter; }
            set { SetValue(ref _commandParameter, value); }
        }

        public string Title
        {
            get { return _title; }
            set { SetValue(ref _title, value); }
        }

        public string ImageSource
        {
            get { return _imageSource; }
            set { SetValue(ref _imageSource, value); } 
        }

        public Color IconTint
        {
            get { return _iconTint; }
            set{  SetValue(ref _iconTint, value); }
        }

        public InfoButtonType InfoButtonType
        {
            get { return _infoButtonType; }
            set { SetValue(ref _infoButtonType, value); }
        }

        public string RightLabelText
        {
            get { return _rightLabelText; }
            set { SetValue(ref _rightLabelText, value); }
        }

        public bool IsVisible
        {
            get { return _isVisible; }
            set { SetValue(ref _isVisible, value); }
        }

        public bool IsEnabled
        {
            get { return _isEnabled; }
            set { SetValue(ref _isEnabled, value); }
        }

        public bool IsSwitchOn
        {
            get { return _isSwitchOn; }
            set { SetValue(ref _isSwitchOn, value); }
        } 
    }
}
