/*
 * Gets backend-typed programs asynchronously and returns the selected program synchronously.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace GalneNix.Services
{
    public interface IDeviceProgramDataService<TBackendProgram>
    {
        Task<IEnumerable<TBackendProgram>> GetProgramsAsync();

        TBackendProgram GetSelectedProgram();
    }
}
