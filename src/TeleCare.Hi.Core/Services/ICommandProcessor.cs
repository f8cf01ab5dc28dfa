/*
 * Single-method contract for handling an ICommand built from id, classifier and side.
 */
using TeleCare.Hi.Core.Models;

namespace TeleCare.Hi.Core.Services
{
    public interface ICommandProcessor
    {
        void Process(ICommand command);
    }
}
