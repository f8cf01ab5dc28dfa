/*
 * Logs in with username and password, or with a web code while storing credentials.
 */
using System.Threading.Tasks;

namespace GalneNix.Services
{
    public interface IAuthBackendService
    {
        Task Login(string username, string password);

        Task LoginWithWebCodeAndStoreCredentials(string webCode);
    }
}
