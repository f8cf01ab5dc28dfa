/*
 * Reports whether app data is currently being updated.
 */
namespace GalneNix.Services
{
    public interface IAppDataMonitorService
    {
        bool IsAppDataUpdating { get; }
    }
}
