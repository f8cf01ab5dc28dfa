/*
 * Bindable state for one pop-up footer button: its label, text and background colour strings, and
 * the command run on press, each assigned through SetValue.
 */
using System.Windows.Input;
using Telravio.Core.MVVM;

namespace Telravio.Core.Notifications.ViewModels
{
    public class PopupFooterButtonViewModel : PropertyChangedHandlerBase
    {
        string _text;
        string _textColor;
        string _backgroundColor;
        ICommand _command;

        public string Text { get { return _text; } set { SetValue(ref _text, value); } }
        public string TextColor { get { return _textColor; } set { SetValue(ref _textColor, value); } }
        public string BackgroundColor { get { return _backgroundColor; } set { SetValue(ref _backgroundColor, value); } }
        /// <summary>
        /// CenteredNotificationViewModel replaces this when a close callback is assigned, with a
        /// wrapper that first runs the previous command.
        /// </summary>
        public ICommand Command { get { return _command; } set { SetValue(ref _command, value); } }

        public PopupFooterButtonViewModel()
        {
        }
    }
}
