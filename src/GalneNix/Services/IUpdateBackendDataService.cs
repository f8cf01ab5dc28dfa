/*
 * Offers one awaitable call that updates backend data.
 */
using System.Threading.Tasks;

namespace GalneNix.Services
{
    public interface IUpdateBackendDataService
    {
        Task UpdateBackendData();
    }
}
