/*
 * Fluent builder pairing a command with a title for a ButtonSelectionPadItem; Build passes the
 * command first and the title second to the constructor, and either stays null if never set.
 */
using System.Windows.Input;
using GalneNix.Models;

namespace GalneNix.Builder
{
    public class ButtonSelectionPadItemBuilder
    {
        private string _title;
        private ICommand _buttonAction;

        public ButtonSelectionPadItemBuilder WithAction(ICommand buttonAction)
        {
            _buttonAction = buttonAction;
            return this;
        }

        public ButtonSelectionPadItemBuilder WithTitle(string title)
        {
            _title = title;
            return this;
        }

        public ButtonSelectionPadItem Build()
        {
            return new ButtonSelectionPadItem(_buttonAction, _title);
        }
    }
}
