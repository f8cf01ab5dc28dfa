/*
 * Immutable arguments passed when a pairing-process page is navigated to: the title and the
 * command for its left button.
 */
namespace GalneNix.Models
{
    using System.Windows.Input;

    public struct PairingProcessOnNavigatedToArgs
    {
        public string LeftButtonTitle
        {
            get;
            private set;
        }

        public ICommand LeftButtonCommand
        {
            get;
            private set;
        }

        public PairingProcessOnNavigatedToArgs(string leftButtonTitle, ICommand leftButtonCommand) : this()
        {
            this.LeftButtonTitle = leftButtonTitle;
            this.LeftButtonCommand = leftButtonCommand;
        }
    }
}
