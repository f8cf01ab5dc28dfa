/*
 * Returns the HCP record asynchronously through a single method.
 */
using System.Threading.Tasks;
using GalneNix.Models;

namespace GalneNix.Services
{
    public interface IDataService
    {
        Task<HCP> GetHCP();
    }
}
