/*
 * Builds the view model for a popup footer button from a text, a text color, a background color
 * and an ICommand. Each value is stored by its own chained With method, and Build copies them into
 * a new PopupFooterButtonViewModel.
 */
using System.Windows.Input;
using Telravio.Core.Notifications.ViewModels;

namespace Telravio.Core.Builder
{
    public class PopupFooterButtonViewModelBuilder
    {
        private string _text;
        /// <summary>
        /// Colors are kept as plain strings and passed on unchanged; nothing here parses or checks
        /// them.
        /// </summary>
        private string _textColor;
        private string _backgroundColor;
        private ICommand _command;

        /// <summary>
        /// Any value never set goes through as null.
        /// </summary>
        public PopupFooterButtonViewModel Build()
        {
            return new PopupFooterButtonViewModel
            {
                Text = _text,
                TextColor = _textColor,
                Command = _command,
                BackgroundColor = _backgroundColor
            };
        }

        public PopupFooterButtonViewModelBuilder WithText(string text)
        {
            _text = text;
            return this;
        }

        public PopupFooterButtonViewModelBuilder WithTextColor(string textColor)
        {
            _textColor = textColor;
            return this;
        }

        public PopupFooterButtonViewModelBuilder WithBackgroundColor(string bgColor)
        {
            _backgroundColor = bgColor;
            return this;
        }

        public PopupFooterButtonViewModelBuilder WithCommand(ICommand command)
        {
            _command = command;
            return this;
        }
    }
}
