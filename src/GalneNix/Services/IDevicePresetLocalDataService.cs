/*
 * Local cache of Presets: initialize it, read the current item, and store a new one.
 */
using System.Threading.Tasks;
using GalneNix.Models.Backend;

namespace GalneNix.Services
{
    public interface IDevicePresetLocalDataService
    {
        Presets DataItem { get; }
        Task Initialize();
        Task StoreDataItemAsync(Presets presets);
    }
}
