/*
 * Generic contract for reading programs, fetching all of them asynchronously and the selected one
 * synchronously.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace GalneNix.Device.Services
{
    public interface IDeviceProgramDataService<TBackendProgram>
    {
        Task<IEnumerable<TBackendProgram>> GetProgramsAsync();

        TBackendProgram GetSelectedProgram();
    }
}
