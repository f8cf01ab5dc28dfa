/*
 * Initializes app configuration and reports whether an update is needed or required.
 */
using System.Threading.Tasks;

namespace GalneNix.Services
{
    public interface IAppConfigurationService
    {
        bool NeedsUpdate();

        bool MustUpdate();

        Task Initialize();
    }
}
