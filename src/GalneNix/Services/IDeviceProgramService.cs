/*
 * Lists DevicePrograms and returns the selected one, both asynchronously.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using GalneNix.Models;

namespace GalneNix.Services
{
    public interface IDeviceProgramService
    {
        Task<IEnumerable<DeviceProgram>> GetProgramsAsync();

        Task<DeviceProgram> GetSelectedProgram();
    }
}
