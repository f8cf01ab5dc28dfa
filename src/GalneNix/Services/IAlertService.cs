/*
 * Shows an alert that asks for input, configured by its creation args.
 */
namespace GalneNix.Services
{
    public interface IAlertService
    {
        void ShowInputAlert(InputAlertCreationArgs inputAlertCreationArgs);
    }
}
