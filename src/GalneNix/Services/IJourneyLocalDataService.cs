/*
 * Exposes a settable Journey item, with async initialization and async storing of a journey.
 */
namespace GalneNix.Services
{
    using System.Threading.Tasks;
    using Models;

    public interface IJourneyLocalDataService
    {
        Journey DataItem { get; set; }

        Task Initialize();

        Task StoreDataItemAsync(Journey journey);
    }
}
