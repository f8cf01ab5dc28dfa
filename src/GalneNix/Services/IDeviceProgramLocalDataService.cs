/*
 * Local cache of Programs: initialize it, read the current item, and store a new one.
 */
using System.Threading.Tasks;
using GalneNix.Models.Backend;

namespace GalneNix.Services
{
    public interface IDeviceProgramLocalDataService
    {
        Programs DataItem { get; }

        Task Initialize();

        Task StoreDataItemAsync(Programs programs);
    }
}
