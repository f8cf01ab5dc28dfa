/*
 * Converts between a backend program type and DeviceProgram; only the direction toward the app
 * model is asynchronous.
 */
using System.Threading.Tasks;

namespace GalneNix.Factories
{
    public interface IDeviceProgramFactory<TBackendProgram>
    {
        Task<Models.DeviceProgram> GetFromAsync(TBackendProgram backendProgram);
        TBackendProgram GetFrom(Models.DeviceProgram deviceProgram);
    }
}
