using System.Windows.Input;
using Telravio.Core.MVVM;

namespace GalneNix.ViewModels
{
    /// <summary>
    /// Bindable toolbar of a modal view: a left button, a right button (with a command parameter)
    /// and a title in the centre. Parts that are not set stay null.
    /// </summary>
    public class ModalViewToolbarViewModel : PropertyChangedHandlerBase
    {
        private string _leftButtonText;
        private ICommand _leftButtonCommand;
        private string _rightButtonText;
        private ICommand _rightButtonCommand;
        private object _rightButtonCommandParameter;
        private string _textInCenter;

        public string LeftButtonText
        {
            get { return _leftButtonText; }
            set { SetValue(ref _leftButtonText, value); }
        }

        public ICommand LeftButtonCommand
        {
            get { return _leftButtonCommand; }
            set { SetValue(ref _leftButtonCommand, value); }
        }

        public string RightButtonText
        {
            get { return _rightButtonText; }
            set { SetValue(ref _rightButtonText, value); }
        }

        public ICommand RightButtonCommand
        {
            get { return _rightButtonCommand; }
            set { SetValue(ref _rightButtonCommand, value); }
        }

        public object RightButtonCommandParameter
        {
            get { return _rightButtonCommandParameter; }
            set { SetValue(ref _rightButtonCommandParameter, value); }
        }

        public string TextInCenter
        {
            get { return _textInCenter; }
            set { SetValue(ref _textInCenter, value); }
        }
    }
}
