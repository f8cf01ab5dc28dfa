/*
 * Builds PairingProcessOnNavigatedToArgs, which carry a left button title and the command run for
 * that button, by passing both to its constructor in Build. Either value is null when its setter
 * was not called.
 */
using System.Windows.Input;

using GalneNix.Models;

namespace GalneNix.Builder
{
    public class PairingProcessOnNavigatedToArgsBuilder
    {
        private string _leftButtonTitle;
        private ICommand _leftButtonCommand;

        public PairingProcessOnNavigatedToArgs Build()
        {
            return new PairingProcessOnNavigatedToArgs(_leftButtonTitle, _leftButtonCommand);
        }

        public PairingProcessOnNavigatedToArgsBuilder WithLeftButtonTitle(string leftButtonTitle)
        {
            _leftButtonTitle = leftButtonTitle;
            return this;
        }

        public PairingProcessOnNavigatedToArgsBuilder WithLeftButtonCommand(ICommand leftButtonCommand)
        {
            _leftButtonCommand = leftButtonCommand;
            return this;
        }
    }
}
