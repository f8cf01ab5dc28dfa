/*
 * Contract for displaying an alert described by InputAlertCreationArgs.
 */
using Telravio.Platform.Models;

namespace Telravio.Platform.Services
{
    public interface IAlertService
    {
        void ShowInputAlert(InputAlertCreationArgs inputAlertCreationArgs);
    }
}
